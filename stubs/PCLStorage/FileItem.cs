// Replacement for PCLStorage's file of the device's file system (the package is not served
// here): a file on disk.
namespace PCLStorage
{
    class FileItem : IFile
    {
        public FileItem(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
