// The tests' side of the phone: the app runs on the platform stand-in against the car park
// stand-in, one test at a time, each on a fresh copy of the shipped data and an empty local
// folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CarParkService;
using ValroDor;
using ValroDor.Phone;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValroDor.Tests
{
    public class CarPark : IDisposable
    {
        /// <summary>
        /// Root is a folder for each process under the temp path. Data is the copy of the shipped
        /// data that the car park server reads and writes, and Root/phone holds the app's local
        /// storage.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "valrodor-tests-" + Environment.ProcessId);
        public static string Data => Path.Combine(Root, "data");
        /// <summary>
        /// Platform.Crash may add to this list from any thread, so every access takes its lock.
        /// </summary>
        public static readonly List<Exception> Crashes = new List<Exception>();
        IDisposable server;

        public CarPark()
        {
            // XDG_DATA_HOME sends the app's local data into Root/phone, which LocalFolder mirrors
            // as Root/phone/ValroDor.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "phone"));
            // A fixed 411 by 731 screen size is set before Platform.Init, so layouts are the same
            // on each run.
            App.screenWidth = 411;
            App.screenHeight = 731;
            Platform.Init();
            Platform.Crash = e => { lock (Crashes) Crashes.Add(e); Console.WriteLine("[crash] " + e); };
        }

        /// <summary>
        /// Starting a running server or stopping a stopped one does nothing. This lets tests toggle
        /// the service freely and lets Dispose always call Serve(false).
        /// </summary>
        public void Serve(bool on)
        {
            if (on && server == null)
                server = CarParkServer.Start(Data);
            if (!on && server != null)
            {
                server.Dispose();
                server = null;
            }
        }

        public void Dispose() => Serve(false);
    }

    /// <summary>
    /// Every test class in the phone collection shares one CarPark for the whole run. With
    /// parallelization turned off for the assembly, tests never overlap on the static state.
    /// </summary>
    [CollectionDefinition("phone")]
    public class PhoneCollection : ICollectionFixture<CarPark> { }

    [Collection("phone")]
    public abstract class AppTest : IDisposable
    {
        protected const string User = "501234567", UserName = "Ali Hassan", Admin = "502222222";
        protected readonly CarPark CarPark;

        /// <summary>
        /// The order of these steps matters. Old pages are stopped and the server shut down before
        /// Root is deleted. The server starts again only after the fresh data is copied and every
        /// recording list is emptied, so it serves this test's copy alone.
        /// </summary>
        protected AppTest(CarPark carPark)
        {
            CarPark = carPark;
            StopOldApp();
            Platform.Reset();
            carPark.Serve(false);
            if (Directory.Exists(CarPark.Root))
                Directory.Delete(CarPark.Root, true);
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "data"), CarPark.Data);
            Directory.CreateDirectory(Path.Combine(CarPark.Root, "phone"));
            lock (CarPark.Crashes) CarPark.Crashes.Clear();
            Xamarin.Essentials.Launcher.Opened.Clear();
            Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Played.Clear();
            Plugin.Vibrate.CrossVibrate.Vibrations.Clear();
            Plugin.LocalNotifications.CrossLocalNotifications.Scheduled.Clear();
            carPark.Serve(true);
        }

        /// <summary>
        /// The test fails here if the app reported any crash while it ran, including one caught on
        /// another thread.
        /// </summary>
        public void Dispose()
        {
            lock (CarPark.Crashes) Assert.Empty(CarPark.Crashes);
        }

        // Every QList shown keeps reading until it is stopped, one that another QList replaced too.
        static readonly List<QList> Shown = new List<QList>();

        /// <summary>
        /// On the main thread, sets Stop_Program_Reading on each QList shown and disposes its
        /// timer. This keeps an earlier test's pages from reading the next test's data, and the ?.
        /// skips a page with no timer.
        /// </summary>
        static void StopOldApp() => OnMain(() =>
        {
            foreach (QList old in Shown)
            {
                Set(old, "Stop_Program_Reading", true);
                Get<System.Threading.Timer>(old, "TTimer")?.Dispose();
            }
            Shown.Clear();
        });

        /// <summary>
        /// Copies only the top-level files; subfolders are not copied.
        /// </summary>
        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        protected static string LocalFolder => Path.Combine(CarPark.Root, "phone", "ValroDor");

        protected static void SaveUser(string mobile, string name)
        {
            Directory.CreateDirectory(Path.Combine(LocalFolder, "UserDataFolder"));
            // The mobile number and name are written as one string with no separator between them.
            File.WriteAllText(Path.Combine(LocalFolder, "UserDataFolder", "UserData.txt"), mobile + name);
        }

        protected static void StartApp() => Platform.Start(() =>
        {
            var app = new App();
            // Records each QList that becomes MainPage so that StopOldApp can stop it later.
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage) && app.MainPage is QList page) Shown.Add(page); };
            return app;
        });

        /// <summary>Polls a condition on the main thread until it holds.</summary>
        protected static void WaitFor(Func<bool> condition, int seconds = 20, string what = null)
        {
            // Each check runs on the main thread through Platform.Invoke, once every 100 ms. Past
            // the deadline it throws, naming the label, the current alerts and the pages shown.
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Platform.Invoke(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("waited for " + (what ?? "a condition") + "; alerts: " + string.Join(" | ", Platform.Alerts) + "; pages: " + string.Join(", ", Platform.Pages));
                Thread.Sleep(100);
            }
        }

        protected static T Query<T>(Func<T> read) => Platform.Invoke(read);

        protected static void OnMain(Action action) => Platform.Invoke(() => { action(); return 0; });

        protected static bool Alerted(string text) { lock (Platform.Alerts) return Platform.Alerts.Any(a => a.Contains(text)); }

        /// <summary>
        /// Looks up the field by name on the runtime type, whether public or not and static or
        /// instance. A wrong name makes GetField return null, and the call then throws.
        /// </summary>
        protected static T Get<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        protected static void Set(object owner, string name, object value) =>
            owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value);

        /// <summary>
        /// Fires only the view's last tap recognizer, so on a view with several the wanted one must
        /// be last.
        /// </summary>
        protected static void Tap(View view) => OnMain(() => ((TapGestureRecognizer)view.GestureRecognizers.Last()).SendTapped(view));

        /// <summary>
        /// Goes through IButtonController so the button's Clicked handlers run as they would for a
        /// user's tap.
        /// </summary>
        protected static void Click(Button button) => OnMain(() => ((IButtonController)button).SendClicked());

        /// <summary>Signs the user in from the saved user data and waits for QList's first read,
        /// which offers the order sheet once.</summary>
        protected static QList OpenQList(string mobile = User, string name = UserName)
        {
            SaveUser(mobile, name);
            StartApp();
            WaitFor(() => Platform.App.MainPage is QList, what: "QList");
            WaitFor(() => Alerted("Please Select Order:"), what: "the first read");
            return (QList)Platform.App.MainPage;
        }

        protected static string[] Cells(Grid grid) => Query(() => grid.Children.OfType<Label>().Select(l => l.Text).ToArray());

        protected static string Outbox => Read("outbox.txt");

        protected static string Requests => Read("requests.log");

        /// <summary>
        /// A missing file reads as an empty string, so Contains checks on it fail and
        /// DoesNotContain checks pass.
        /// </summary>
        static string Read(string file) => File.Exists(Path.Combine(CarPark.Data, file)) ? File.ReadAllText(Path.Combine(CarPark.Data, file)) : "";

        /// <summary>
        /// Keeps the table's header line and replaces all data rows with the given ones. For
        /// example, Table("Read_Finish_1", "1\t1") leaves the header plus one row.
        /// </summary>
        protected static void Table(string table, params string[] rows)
        {
            string path = Path.Combine(CarPark.Data, table + ".tsv");
            File.WriteAllLines(path, new[] { File.ReadLines(path).First() }.Concat(rows));
        }

        /// <summary>
        /// A plain text replace over the whole file, so every match of from is changed.
        /// </summary>
        protected static void Edit(string table, string from, string to)
        {
            string path = Path.Combine(CarPark.Data, table + ".tsv");
            File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
        }

        protected static string Rows(string table) => Read(table + ".tsv");

        protected static byte[] Resource(string name)
        {
            var stream = new MemoryStream();
            typeof(App).Assembly.GetManifestResourceStream(name).CopyTo(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Compares by content: the embedded sound's bytes are matched against each byte array the
        /// audio plugin recorded.
        /// </summary>
        protected static bool Played(string sound)
        {
            byte[] bytes = Resource(sound);
            lock (Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Played)
                return Plugin.SimpleAudioPlayer.CrossSimpleAudioPlayer.Played.Any(p => p.SequenceEqual(bytes));
        }
    }
}
