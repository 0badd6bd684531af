// Replacement for PCLStorage's IFile (the package is not served here).
namespace PCLStorage
{
    public interface IFile
    {
        string Path { get; }
    }
}
