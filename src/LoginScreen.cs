/*
 * Shows a prompt and a tappable icon that opens a ZXing scanner page, and the first scan result
 * closes the scanner and registers the current user. Registration marks User.Instance as scanned
 * and gives it a pin if it still holds "0". It then serializes a SavedUser to JSON in app local
 * storage and replaces the app's main page with PinPage. After the write, the file is read back
 * through PCLRead and ReadFile only to log its contents.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PCLStorage;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace App1
{
    internal class LoginScreen : ContentPage
    {
        private Entry emailEntry;
        private Entry passEntry;

        private Label guideLbl;
        private Button loginBt;

        public LoginScreen()
        {
            BackgroundColor = Color.FromHex(Constants.MainBackground);
            //UserInterface
            guideLbl = new Label(){
                Text = "Scan your badge",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex(Constants.MainLetterColor)
            };
            Formatter.LabelFormater(guideLbl, false, "Large");

            var dotsIcon = new Image { Source = ImageSource.FromFile("Images/qr_dots_icon_white.png"), HeightRequest = 128 };
            var dotsTapGestureRecognizer = new TapGestureRecognizer();
            dotsTapGestureRecognizer.Tapped += (s, e) => {
                // handle the tap
                Scanner_OnClicked(s, e);
            };
            dotsIcon.GestureRecognizers.Add(dotsTapGestureRecognizer);
            Title = "Obsavio S.A.";
            Icon = Constants.NavBarIcon;
            var mainLayout = new StackLayout 
			{ 
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex(Constants.MainBackground),
                Children = {
                    guideLbl,dotsIcon
                }
			};

			Content = mainLayout;
        }

        async void Scanner_OnClicked(object sender, EventArgs e)
        {
            var scanPage = new ZXingScannerPage();

            await Navigation.PushAsync(scanPage);
            // The handler is attached after the scanner is pushed. The first result sets
            // IsScanning to false, so later results from the same page return early and SaveUser
            // runs at most once per scan page.
            scanPage.OnScanResult += (result) => {
                // Results that arrive before scanning has stopped are dropped.
                if (!scanPage.IsScanning)
                    return;
                scanPage.IsScanning = false;
                // Navigation and the label update run through Device.BeginInvokeOnMainThread, and
                // the scanner is popped before SaveUser replaces the main page.
                Device.BeginInvokeOnMainThread(async () => {
                    await Navigation.PopAsync();
                    await SaveUser();
                    guideLbl.Text = "Welcome";
                });
            };
        }

        async void Login_OnClicked(object sender, EventArgs e)
        {
            if (CheckCredentials(emailEntry.Text, passEntry.Text))
            {
                guideLbl.Text = "Welcome";
                emailEntry.IsVisible = false;
                passEntry.IsVisible = false;
                loginBt.IsVisible = false;
            }
            else
            {
                guideLbl.Text = "Wrong username or password. Please check your credentials and try again.";
            }
        }

        private bool CheckCredentials(string email, string pass)
        {
            return true;
        }



        /// <summary>
        /// The order matters: the scanned flag and pin are set on User.Instance before
        /// su.dublicateCurrentUser runs, and the file write is awaited before PinPage takes over
        /// the main page.
        /// </summary>
        private async Task SaveUser()
        {
            User.Instance.scanned = true;
            // "0" is the no-pin value, and only then is User.CreatePin called, so an existing pin
            // survives repeated scans.
            if (User.Instance.validationPin.Equals("0"))
            {
                User.Instance.validationPin = User.CreatePin();
            }

            var su = new SavedUser();
            su.dublicateCurrentUser();

            var jsonUser = JsonConvert.SerializeObject(su);
            await WriteUserFile(jsonUser);

            App.Current.MainPage = new PinPage();
        }

        /// <summary>
        /// Opens or creates the folder, overwrites currentuser.txt with toWrite, then reads the
        /// same path back only to write it to the debug output.
        /// </summary>
        public async Task WriteUserFile(string toWrite)
        {
            var rootFolder = FileSystem.Current.LocalStorage;
            var folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe", CreationCollisionOption.OpenIfExists);
            var file = await folder.CreateFileAsync("currentuser.txt", CreationCollisionOption.ReplaceExisting);

            await file.WriteAllTextAsync(toWrite);

            var flres = PCLRead("RalbevoMeetMe/currentuser.txt");
            Debug.WriteLine("File result " + flres);
        }

        /// <summary>
        /// Blocks on GetFileAsync and ReadFile through .Result, and any exception becomes an empty
        /// string, so callers can't tell a failed read from an empty file.
        /// </summary>
        public string PCLRead(string filename)
        {
            var rootFolder = FileSystem.Current.LocalStorage;

            try
            {
                var file = rootFolder.GetFileAsync(filename).Result;

                return ReadFile(file, filename).Result;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The read resumes without the captured context, so the .Result wait in PCLRead doesn't
        /// need the calling thread to finish it.
        /// </summary>
        public async Task<string> ReadFile(IFile f, string filename)
        {
            string s = await Task.Run(() => f.ReadAllTextAsync()).ConfigureAwait(false);
            return s;
        }
    }
}
