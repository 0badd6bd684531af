// Replacement for PCLStorage's folder of the device's file system (the package is not served
// here): a folder on disk; names may hold relative paths such as "RalbevoMeetMe/contacts.txt".
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    class Folder : IFolder
    {
        readonly string path;

        public Folder(string path)
        {
            this.path = path;
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            string full = Path.Combine(path, desiredName);
            Directory.CreateDirectory(full);
            return Task.FromResult<IFolder>(new Folder(full));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            string full = Path.Combine(path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(full))
                File.WriteAllText(full, string.Empty);
            return Task.FromResult<IFile>(new FileItem(full));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            string full = Path.Combine(path, name);
            if (!File.Exists(full))
                throw new FileNotFoundException("No file " + name, full);
            return Task.FromResult<IFile>(new FileItem(full));
        }
    }
}
