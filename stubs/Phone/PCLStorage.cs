// Stand-in for PCLStorage (not served by NuGet here): real files in the app's local folder,
// which is LocalApplicationData/ValroDor on this machine.
using System;
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption { GenerateUniqueName, ReplaceExisting, FailIfExists, OpenIfExists }

    public interface IFile
    {
        Task<string> ReadAllTextAsync();
        Task WriteAllTextAsync(string contents);
    }

    public interface IFolder
    {
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage => new Folder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ValroDor"));

        class Folder : IFolder
        {
            readonly string path;

            public Folder(string path)
            {
                this.path = path;
                Directory.CreateDirectory(path);
            }

            /// <summary>
            /// Only ReplaceExisting is honoured, here and in CreateFileAsync; FailIfExists opens
            /// the existing item, where PCLStorage throws.
            /// </summary>
            public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
            {
                string full = Path.Combine(path, desiredName);
                if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(full))
                    Directory.Delete(full, true);
                return Task.FromResult<IFolder>(new Folder(full));
            }

            public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
            {
                string full = Path.Combine(path, desiredName);
                if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(full))
                    File.WriteAllText(full, "");
                return Task.FromResult<IFile>(new LocalFile(full));
            }
        }

        class LocalFile : IFile
        {
            readonly string path;

            public LocalFile(string path) { this.path = path; }

            public Task<string> ReadAllTextAsync() => Task.FromResult(File.ReadAllText(path));

            public Task WriteAllTextAsync(string contents)
            {
                File.WriteAllText(path, contents);
                return Task.CompletedTask;
            }
        }
    }
}
