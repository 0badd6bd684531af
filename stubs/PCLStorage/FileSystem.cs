// Replacement for PCLStorage's FileSystem (the package is not served here): the app's local
// storage is a real folder, named by the MEETME_STORAGE environment variable, else the user's
// local application data folder.
using System;

namespace PCLStorage
{
    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("MEETME_STORAGE");
                if (string.IsNullOrEmpty(root))
                    root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                System.IO.Directory.CreateDirectory(root);
                return new Folder(root);
            }
        }
    }
}
