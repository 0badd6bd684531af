// Replacement for PCLStorage's IFolder (the package is not served here).
using System.Threading.Tasks;

namespace PCLStorage
{
    public interface IFolder
    {
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);

        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);

        Task<IFile> GetFileAsync(string name);
    }
}
