/*
 * Chooses the app's first page from a user record stored as JSON in local storage, and holds the
 * helpers that read and write that record. The constructor reads the file synchronously through
 * PCLRead, which blocks on ReadFile, and deserializes it with Json.NET. A missing, unreadable or
 * unparsable record, or one whose scanned flag is false, leads to the scan page; otherwise the
 * function tabs open. SaveUser sets the shared User's scanned flag to false, fills a SavedUser
 * through dublicateCurrentUser, writes it with WriteUserFile and then picks a page from the saved
 * flags.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PCLStorage;
using Xamarin.Forms;

namespace App1
{
    public class App : Application
    {
        public App()
        {
            try
            {
                // PCLRead returns an empty string on any failure, and Json.NET turns an empty
                // string into null, so that case lands in the null branch below.
                string jsonUser = PCLRead("RalbevoMeetMe/currentuser.txt");
                SavedUser savedUser = JsonConvert.DeserializeObject<SavedUser>(jsonUser);
                if (savedUser == null)
                {
                    MainPage = new NavigationPage(new CustomScanPage()) { BarBackgroundColor = Color.FromHex(Constants.MainBackground) };
                    return;
                }
                else
                {
                    if (!savedUser.scanned)
                    {
                        MainPage = new NavigationPage(new CustomScanPage()) { BarBackgroundColor = Color.FromHex(Constants.MainBackground) };
                        return;
                    }
                    else
                    {
                        // An empty string goes to FunctionTab on a normal start, while ConfirmPage
                        // passes "FirstTime" right after confirmation.
                        FunctionTab ft = new FunctionTab("");
                        NavigationPage np = new NavigationPage(ft) { BarBackgroundColor = Color.FromHex(Constants.MainBackground)};

                        // The title icon is attached to the tab page, not the NavigationPage,
                        // because the navigation bar takes it from the page it is showing.
                        NavigationPage.SetTitleIcon(ft, Constants.NavBarIcon);

                        MainPage = np;
                        return;
                    }
                }
            }
            catch
            {
                // Any exception thrown while reading, deserializing or building the pages above
                // also falls back to the scan page.
                MainPage = new NavigationPage(new CustomScanPage()) { BarBackgroundColor = Color.FromHex(Constants.MainBackground) };
            }
        }

        /// <summary>
        /// The scanned flag on the shared User is cleared before the SavedUser is filled. The write
        /// is awaited, so the file is updated before MainPage is replaced.
        /// </summary>
        private async Task SaveUser()
        {
            User.Instance.scanned = false;
            SavedUser su = new SavedUser();
            su.dublicateCurrentUser();
            string jsonUser = JsonConvert.SerializeObject(su);
            await WriteUserFile(jsonUser);
            if (su == null)
            {
                MainPage = new NavigationPage(new CustomScanPage());
                return;
            }
            else
            {
                // The flags are checked in the order scanned, validated, confirmed. The first one
                // that is false picks the scan, PIN or confirm page, and only a record with all
                // three set reaches the function tabs.
                if (!su.scanned)
                {
                    MainPage = new NavigationPage(new CustomScanPage());
                    return;
                }
                else
                {
                    if (!su.validated)
                    {
                        MainPage = new NavigationPage(new PinPage());
                        return;
                    }
                    else
                    {
                        if (!su.confirmed)
                        {
                            MainPage = new NavigationPage(new ConfirmPage());
                            return;
                        }
                        else
                        {
                            MainPage = new NavigationPage(new FunctionTab(""));
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The folder and file names together give the same relative path that the constructor
        /// passes to PCLRead. ReplaceExisting means the file only ever holds the latest JSON.
        /// </summary>
        public async Task WriteUserFile(string toWrite)
        {
            // Get the root of the local storage.
            IFolder rootFolder = FileSystem.Current.LocalStorage;

            // Create the app's folder.
            // This method first checks if the folder exists and returns it if it does.
            // If the folder doesn't exist, it will create it.
            IFolder folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe",
                CreationCollisionOption.OpenIfExists);

            // Create the user file inside the folder, replacing any existing one.
            IFile file = await folder.CreateFileAsync("currentuser.txt", CreationCollisionOption.ReplaceExisting);

            // Write text to the file using the PCLStorage.FileExtensions:



            await file.WriteAllTextAsync(toWrite);
        }
        /// <summary>
        /// filename is a path relative to the local storage root. Blocking with .Result wraps any
        /// failure, such as a missing file, in an exception; the catch turns that into an empty
        /// string.
        /// </summary>
        public string PCLRead(string filename)
        {
            // Get the root of the local storage.
            IFolder rootFolder = FileSystem.Current.LocalStorage;

            try
            {
                IFile file = rootFolder.GetFileAsync(filename).Result;
                return ReadFile(file, filename).Result;
            }
            catch
            {
                return string.Empty;
            }

        }
        public async Task<string> ReadFile(IFile f, string filename)
        {

            // Task.Run starts the read on the thread pool, and ConfigureAwait(false) skips
            // resuming on the caller's context. This lets callers that block on .Result from the
            // UI thread still complete.
            string s = await Task.Run(() => f.ReadAllTextAsync()).ConfigureAwait(false);

            return s;
        }
        protected override void OnStart()
		{

		}

		protected override void OnSleep()
		{
			// Handle when your app sleeps
		}

		protected override void OnResume()
		{
			// Handle when your app resumes
		}
	}
}
