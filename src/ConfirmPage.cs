/*
 * Asks the user whether the name on the stored user record is theirs and saves the answer. The
 * constructor reads and deserializes the record synchronously, shows its first name above no and
 * yes images, and keeps the SavedUser in su. A yes tap marks the record confirmed and sets its
 * sharing fields. A no tap clears confirmed, validated and scanned. Each handler then calls
 * SaveUser, which writes su to the same file App reads at startup and replaces the main page: the
 * function tabs after yes, or a warning and then the scan page after no.
 */
using PCLStorage;
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace App1
{
    public class ConfirmPage : ContentPage
    {
        private Label guideLbl;
        private Image yesImg;
        private Image noImg;
        /// <summary>
        /// Loaded once in the constructor; both tap handlers change this same object before
        /// SaveUser serializes it.
        /// </summary>
        private SavedUser su;

        public ConfirmPage()
        {
            Title = "Confirmation";
            BackgroundColor = Color.FromHex(Constants.MainBackground);

            // An empty result deserializes to null and the name lookup below throws.
            string savedUserStr = GetSavedUser("RalbevoMeetMe/currentuser.txt");
            su = JsonConvert.DeserializeObject<SavedUser>(savedUserStr);

            StackLayout stackLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,

                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(10, 10, 10, 10)
            };

            guideLbl = new Label();
            // fname is concatenated as is, so a null fname shows only the prefix.
            guideLbl.Text = "Are you " + su.fname;
            Formatter.LabelFormater(guideLbl, true, "Large");
            guideLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            guideLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;

            yesImg = new Image();
            yesImg.Source = Xamarin.Forms.ImageSource.FromFile("Images/check_icon_white.png");
            yesImg.HeightRequest = 50;
            yesImg.Margin = new Thickness(0, 0, 30, 0);
            yesImg.HorizontalOptions = LayoutOptions.EndAndExpand;

            var callGesture = new TapGestureRecognizer();
            callGesture.Tapped += (s, e) =>
            {
                // The flag is set on both the shared User and the stored record, so the in-memory
                // state and the file agree.
                User.Instance.confirmed = true;
                su.confirmed = true;
                // The name entry in shareDictionary and shareInfo are set only on the yes path.
                su.shareDictionary["name"] = true;
                su.shareInfo = "111111";
                // SaveUser is not awaited, so the handler returns before the write and the page
                // change finish.
                SaveUser(); 
            };
            yesImg.GestureRecognizers.Add(callGesture);

            noImg = new Image();
            noImg.Source = Xamarin.Forms.ImageSource.FromFile("Images/cancel_icon_white.png");
            noImg.HeightRequest = 50;
            noImg.Margin = new Thickness(30, 0, 0, 0);
            noImg.HorizontalOptions = LayoutOptions.StartAndExpand;

            var callGesture2 = new TapGestureRecognizer();
            callGesture2.Tapped += (s, e) =>
            {
                // With scanned cleared, the next start in App goes back to the scan page, since
                // App checks that flag first.
                User.Instance.confirmed = false;
                User.Instance.validated = false;
                User.Instance.scanned = false;
                su.confirmed = false;
                su.validated = false;
                su.scanned = false;
                SaveUser();
            };
            noImg.GestureRecognizers.Add(callGesture2);
            StackLayout stackH = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // The no image is added first so it sits on the left; the opposite 30-unit margins
            // keep a gap between the two images.
            stackH.Children.Add(noImg);
            stackH.Children.Add(yesImg);

            stackLayout.Children.Add(guideLbl);
            stackLayout.Children.Add(stackH);

            Content = stackLayout;
        }

        /// <summary>
        /// On the no path the alert is awaited, so the page switches only after the user taps OK.
        /// </summary>
        private async Task SaveUser()
        {
            string jsonUser = JsonConvert.SerializeObject(su);
            await WriteUserFile(jsonUser);
            if (su.confirmed)
            {
                Application.Current.MainPage = new NavigationPage(new FunctionTab("FirstTime")) { BarBackgroundColor = Color.FromHex(Constants.BarColor) };
            }
            else
            {
                await DisplayAlert("Warning", "Please be sure to scan the correct badge", "OK");
                Application.Current.MainPage = new NavigationPage(new CustomScanPage()) { BarBackgroundColor = Color.FromHex(Constants.BarColor) };
            }
        }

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
        /// Uses the same blocking pattern as App.PCLRead: .Result on the async calls, with an empty
        /// string returned on any failure.
        /// </summary>
        private string GetSavedUser(string filename)
        {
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

            string s = await Task.Run(() => f.ReadAllTextAsync()).ConfigureAwait(false);
            
            return s;
        }
    }
}
