// Replacement for PCLStorage's FileExtensions (the package is not served here).
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file)
        {
            return Task.FromResult(File.ReadAllText(file.Path));
        }

        public static Task WriteAllTextAsync(this IFile file, string contents)
        {
            File.WriteAllText(file.Path, contents);
            return Task.CompletedTask;
        }
    }
}
