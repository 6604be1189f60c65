/*
 * Downloads image bytes over HTTP and stores or loads them as files in an Images folder under
 * local application data. Saving and loading join the caller's file name to the same folder path.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValroDor
{
    // Fetches the pictures QList shows while a queue has no data, and keeps them in the app's
    // local folder.
    public static class ImageService
    {
        static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ValroDor", "Images");

        public static async Task<byte[]> DownloadImage(string imageUrl)
        {
            using (var client = new HttpClient())
            {
                return await client.GetByteArrayAsync(imageUrl);
            }
        }

        public static void SaveToDisk(string imageFileName, byte[] imageAsBytes)
        {
            // CreateDirectory does nothing when the folder already exists, so the first save also
            // works.
            Directory.CreateDirectory(Folder);
            // A file with the same name is overwritten.
            File.WriteAllBytes(Path.Combine(Folder, imageFileName), imageAsBytes);
        }

        public static ImageSource GetFromDisk(string imageFileName)
        {
            return ImageSource.FromFile(Path.Combine(Folder, imageFileName));
        }
    }
}
