/*
 * Shows a pin-entry screen that checks the typed pin against the validationPin in the user JSON
 * file kept in local storage. The constructor reads that file once, and both tap handlers use the
 * result. Tapping the check image reads the file again, and on a match it marks the user
 * validated, rewrites the file through WriteUserFile and replaces the app's main page with
 * ConfirmPage. Tapping "Resend email" posts an encrypted token built from the saved id, the pin
 * and the current UTC time, then alerts with the email the server returns or with an error. File
 * reads block on async PCLStorage calls, and any read failure yields an empty string.
 */
using Newtonsoft.Json;
using PCLStorage;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace App1
{
    public class PinPage : ContentPage
    {
        private Label guideLbl;
        private Entry pinEntry;
        private Label resentEmailLbl;
        private Image checkImage;

        public PinPage()
        {
            BackgroundColor = Color.FromHex(Constants.MainBackground);
            Title = "Validation";

            // Opens HelpCarousel as a modal page on top of this one.
            ToolbarItems.Add(new ToolbarItem("Filter", "help_icon.png", async () =>
            {
                HelpCarousel modalPage = new HelpCarousel();
                await Navigation.PushModalAsync(modalPage);
            }));

            guideLbl = new Label();
            guideLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            guideLbl.Text = "Check your email for validation pin code";
            guideLbl.HorizontalTextAlignment = TextAlignment.Center;
            Formatter.LabelFormater(guideLbl, true, "Large");
            guideLbl.TextColor = Color.FromHex(Constants.MainLetterColor);

            // This path matches the folder and file names that WriteUserFile writes, so this reads
            // the record that SaveUser saves.
            string savedUserStr = GetSavedUser("RalbevoMeetMe/currentuser.txt");
            SavedUser su = JsonConvert.DeserializeObject<SavedUser>(savedUserStr);

            pinEntry = new Entry();
            pinEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
            pinEntry.WidthRequest = 200;
            // The numeric keyboard only shapes the on-screen input, and Check_Pin still compares
            // the raw entry text.
            pinEntry.Keyboard = Keyboard.Numeric;
            pinEntry.HorizontalTextAlignment = TextAlignment.Center;
            Formatter.EntryFormater(pinEntry, true, "Large");

            resentEmailLbl = new Label();
            resentEmailLbl.HorizontalOptions = LayoutOptions.StartAndExpand;
            resentEmailLbl.Text = "Resend email";
            Formatter.LabelFormater(resentEmailLbl, false, "Small"); 
            resentEmailLbl.TextColor = Color.FromHex(Constants.GreyDark);

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) =>
            {
                // On success the using block disposes the client, and on an exception the catch
                // disposes it.
                HttpClient client = new HttpClient();
                try
                {
                    using (client)
                    {
                        client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");
                        // The plaintext is the id, the pin and the sortable "s" UTC time, joined
                        // by commas, e.g. id 42 and pin "1234" give "42,1234," followed by the
                        // time.
                        string toSend = su.id + "," + su.validationPin + "," + DateTime.UtcNow.ToString("s");
                        // The platform's EncryptionInterface implementation, resolved through
                        // DependencyService, does the encryption using key settings from
                        // Constants.
                        string encryptedToken = DependencyService.Get<EncryptionInterface>().Encrypt(toSend, Constants.InvPassPhrase, Constants.InvSaltValue, "", Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);

                        // The encrypted text is URL-encoded because it travels in the query string
                        // and may contain characters reserved there.
                        var encoded = WebUtility.UrlEncode(encryptedToken);
                        string tokenString = string.Format("login&token={0}", encoded);
                        // The token is appended to MainURL, and the POST has no body.
                        HttpResponseMessage postResult = await client.PostAsync(Constants.MainURL + tokenString, null);
                        string resultContent = await postResult.Content.ReadAsStringAsync();

                        Contact currentUser = JsonConvert.DeserializeObject<Contact>(resultContent);

                        // A contactid of zero in the response is taken to mean that no user
                        // matched the token.
                        if (currentUser.contactid!=0)
                        {
                            await DisplayAlert("Success", "Please check your email " + currentUser.email + " for your validation pin", "OK");
                        }
                        else
                        {
                            await DisplayAlert("Badge Error", "Please scan the correct badge", "OK");
                        }
                    }
                }
                catch (Exception)
                {
                    client.Dispose();
                    await DisplayAlert("Network error", "Please check your network connection and try again", "OK");
                }
            };
            resentEmailLbl.GestureRecognizers.Add(tapGestureRecognizer);

            checkImage = new Image();
            checkImage.Source = ImageSource.FromFile("Images/check_icon_white.png");
            checkImage.HorizontalOptions = LayoutOptions.EndAndExpand;
            checkImage.HeightRequest = 50;

            var tapGestureRecognizer2 = new TapGestureRecognizer();
            tapGestureRecognizer2.Tapped += (s, e) => {
                // The file is read again so that fields changed since the page opened are kept
                // when it is written back, and only the pin is taken from su.
                string latestUserStr = GetSavedUser("RalbevoMeetMe/currentuser.txt");
                SavedUser sur = JsonConvert.DeserializeObject<SavedUser>(latestUserStr);

                // The expected pin comes from su, which was read when the page was built, not from
                // the fresh sur.
                string savedPin = su.validationPin.ToString();

                if (Check_Pin(pinEntry.Text,savedPin))
                {
                    sur.validationPin = savedPin;
                    // This call is not awaited, so the handler returns before the file write and
                    // the page swap finish.
                    SaveUser(sur);
                } 
                else
                {
                    // The handler is synchronous, so the alert is shown without being awaited.
                    DisplayAlert("Warning", "Please be sure to insert the correct pin", "OK");

                }
            };
            checkImage.GestureRecognizers.Add(tapGestureRecognizer2);

            StackLayout resendLayout = new StackLayout();
            resendLayout.Orientation = StackOrientation.Horizontal;
            resendLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            resendLayout.Children.Add(resentEmailLbl);
            resendLayout.Children.Add(checkImage);

            StackLayout mainLayout = new StackLayout();
            mainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
            mainLayout.Padding = new Thickness(20, 10, 20, 10);
            mainLayout.Children.Add(guideLbl);
            mainLayout.Children.Add(pinEntry);
            mainLayout.Children.Add(resendLayout);

            Content = mainLayout;
        }

        /// <summary>
        /// Sets the validated flag on both the User singleton and the saved copy, writes the JSON,
        /// and only then replaces the main page, so the file is saved before the app moves on.
        /// </summary>
        private async System.Threading.Tasks.Task SaveUser(SavedUser sur)
        {
            User.Instance.validated = true;
            sur.validated = true;
            string jsonUser = JsonConvert.SerializeObject(sur);
            await WriteUserFile(jsonUser);
            Application.Current.MainPage = new ConfirmPage();
        }

        /// <summary>
        /// Uses an exact, case-sensitive comparison, so an empty entry (null text) or extra spaces
        /// give false.
        /// </summary>
        private bool Check_Pin(string entryString, string savedPin)
        {
            if (entryString != null && entryString.Equals(savedPin))
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Blocks on .Result for both the lookup and the read, and returns an empty string if the
        /// file is missing or any step throws.
        /// </summary>
        private string GetSavedUser(string filename)
        {
            IFolder folder = FileSystem.Current.LocalStorage;
            try
            {
                var myfile = folder.GetFileAsync(filename).Result;
                return ReadFile(myfile, filename).Result;
            }
            catch
            {
                return string.Empty;
            }
        }

        public async System.Threading.Tasks.Task<string> ReadFile(IFile f, string filename)
        {
            // Reads the whole file on a thread-pool thread, and ConfigureAwait(false) keeps the
            // continuation off the UI context, which GetSavedUser's blocking .Result call relies
            // on.
            string text = await System.Threading.Tasks.Task.Run(() => FileExtensions.ReadAllTextAsync(f)).ConfigureAwait(false);
            return text;
        }

        public async System.Threading.Tasks.Task WriteUserFile(string toWrite)
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            // OpenIfExists reuses the folder, while ReplaceExisting on the file means each save
            // overwrites the whole record.
            IFolder folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe", CreationCollisionOption.OpenIfExists);
            IFile file = await folder.CreateFileAsync("currentuser.txt", CreationCollisionOption.ReplaceExisting);

            await file.WriteAllTextAsync(toWrite);
        }
    }
}
