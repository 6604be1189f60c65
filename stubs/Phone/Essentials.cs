// Stand-in for Xamarin.Essentials' VersionTracking and Launcher: the served package throws
// NotImplementedInReferenceAssemblyException off a device. The version is the app's own; the
// launcher records and prints the address it was asked to open.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static Version AppVersion => (Xamarin.Forms.Application.Current?.GetType() ?? typeof(VersionTracking)).Assembly.GetName().Version;

        public static void Track() { }

        public static string CurrentVersion => AppVersion.ToString(2);

        public static string CurrentBuild => AppVersion.Build.ToString();
    }

    public static class Launcher
    {
        public static List<Uri> Opened { get; } = new List<Uri>();

        public static Task OpenAsync(Uri uri)
        {
            lock (Opened) Opened.Add(uri);
            Console.WriteLine("[launcher] open " + uri);
            return Task.CompletedTask;
        }
    }
}
