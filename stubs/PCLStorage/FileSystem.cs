// Stand-in for PCLStorage: folders and files over System.IO.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Maps PCLStorage folders and files straight onto System.IO paths, and every async call
    /// completes at once through Task.FromResult.
    /// </summary>
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public interface IFolder
    {
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);

        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);

        Task<IList<IFile>> GetFilesAsync();
    }

    public interface IFile
    {
        string Name { get; }

        string Path { get; }

        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public Task<IFolder> GetFolderFromPathAsync(string path)
        {
            return Task.FromResult<IFolder>(new FileSystemFolder(path));
        }
    }

    public static class FileExtensions
    {
        public static Task WriteAllTextAsync(this IFile file, string contents)
        {
            return File.WriteAllTextAsync(file.Path, contents);
        }
    }

    class FileSystemFolder : IFolder
    {
        readonly string path;

        public FileSystemFolder(string path)
        {
            this.path = path;
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            // The collision option is ignored and an existing folder is opened as it is, so
            // ReplaceExisting keeps its contents, unlike PCLStorage.
            var folder = System.IO.Path.Combine(path, desiredName);
            Directory.CreateDirectory(folder);
            return Task.FromResult<IFolder>(new FileSystemFolder(folder));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            Directory.CreateDirectory(path);
            var file = System.IO.Path.Combine(path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(file))
                File.WriteAllBytes(file, new byte[0]);
            return Task.FromResult<IFile>(new FileSystemFile(file));
        }

        public Task<IList<IFile>> GetFilesAsync()
        {
            IList<IFile> files = Directory.GetFiles(path).Select(f => (IFile)new FileSystemFile(f)).ToList();
            return Task.FromResult(files);
        }
    }

    class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            Path = path;
        }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Path); }
        }

        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess)
        {
            Stream stream = fileAccess == FileAccess.Read
                ? File.Open(Path, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read)
                : File.Open(Path, FileMode.Open, System.IO.FileAccess.ReadWrite);
            return Task.FromResult(stream);
        }
    }
}
