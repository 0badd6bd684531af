/*
 * Builds a badge-scanning page that loads the saved user from local storage when it is
 * constructed, then lays out a camera scanner with an overlay, a refresh link and privacy and help
 * links. When the scanner reads a code, the handler sets the scanning flag to block further reads
 * and stops the camera. It then builds an encrypted token from the user id and the current UTC
 * time and posts a meet request carrying the scanned text and the user's active congress ids.
 * Unless the server reports an expired token, and only if the user has active congresses, it
 * fetches the scanned contact, merges it into the stored contact list once per congress and opens
 * a completion page. Every other outcome shows an alert and restarts the camera. OnAppearing and
 * OnDisappearing start and stop the camera, so scanning runs only while the page is shown.
 */
using System.IO;
using System.Net;
using Newtonsoft.Json;
using PCLStorage;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;

namespace App1
{
    public class MeetPage : ContentPage
    {
        /// <summary>
        /// Shared by the autofocus timer, the scan handler and the lifecycle overrides, which all
        /// switch its IsScanning and IsAnalyzing flags.
        /// </summary>
        private ZXing.Net.Mobile.Forms.ZXingScannerView zxing;
        private ZXing.Net.Mobile.Forms.ZXingDefaultOverlay overlay;
        private Entry emailEntry;
        private Entry passEntry;
        private Label guideLbl;
        private Label subLbl;

        private Button loginBt;
        /// <summary>
        /// Deserialized once in the constructor; its id and myActiveConfs feed every token and
        /// query string the scan handler builds.
        /// </summary>
        private SavedUser su;
        public MeetPage()
        {
            Title = "Meet";

            // GetSavedUser blocks on the file read and returns string.Empty if the file is missing
            // or the read throws.
            string jsonUserStr = GetSavedUser("RalbevoMeetMe/currentuser.txt");
            su = JsonConvert.DeserializeObject<SavedUser>(jsonUserStr);

            this.BackgroundColor = Color.FromHex(Constants.MainBackground);

            // The greeting uses the second word of the stored full name when there is one (see
            // GetFirstName).
            guideLbl = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromHex(Constants.MainLetterColor), Text = GetFirstName(su.fname) + " let's meet people!" };
            Formatter.LabelFormater(guideLbl, false, "Large");

            subLbl = new Label { HorizontalOptions = LayoutOptions.CenterAndExpand, TextColor = Color.FromHex(Constants.MainLetterColor), HorizontalTextAlignment = TextAlignment.Center, Text = "Start scanning badges!" };
            Formatter.LabelFormater(subLbl, false, "Medium");

            Image flashIcoMain = new Image()
            {
                Source = ImageSource.FromFile("Images/qr_dots_icon_white.png"),
                HeightRequest = 128,
            };

            // Starts false so the first scan result is handled; the scan handler sets it to true
            // while a scan is being processed.
            scanning = false;


            zxing = new ZXing.Net.Mobile.Forms.ZXingScannerView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // The arguments are days, hours, minutes, seconds and milliseconds, so the interval is
            // 1.5 seconds.
            TimeSpan intervall = new TimeSpan(0, 0, 0, 1, 500);
            // Returning true keeps the timer repeating for as long as the page exists; it only
            // refocuses while the camera is running.
            Device.StartTimer(intervall, () =>
            {
                if (zxing.IsScanning) zxing.AutoFocus();
                return true;
            });


            // The handler is run through BeginInvokeOnMainThread, so the scanning flag, the
            // scanner flags and the alerts are all touched from the main thread.
            zxing.OnScanResult += (result) =>
                Device.BeginInvokeOnMainThread(async () =>
                {                    // Stop analysis until we navigate away so we don't keep reading barcodes
                    // The scanner can report several results before it stops; the flag lets only
                    // the first one go on until a path below clears it.
                    if (!scanning)
                    {
                        scanning = true;
                        zxing.IsAnalyzing = false;
                        zxing.IsScanning = false;

                        // Two vibrations 300 ms apart tell the user that a badge was read before
                        // the network work starts.
                        DependencyService.Get<VibrationInterface>().Vibration();
                        await Task.Delay(300);
                        DependencyService.Get<VibrationInterface>().Vibration();

                        string scanResult = result.Text;
                        HttpClient client = new HttpClient();
                        try
                        {
                            using (client)
                            {
                                client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");
                                // The "s" format gives a sortable timestamp with no offset. The
                                // server compares it to its own clock, which is why an
                                // expired-token reply below asks the user to check the device
                                // time.
                                string toSend = su.id + "," + DateTime.UtcNow.ToString("s");

                                string enc = DependencyService.Get<EncryptionInterface>().Encrypt(toSend, Constants.InvPassPhrase, Constants.InvSaltValue, "", Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);

                                // The encrypted text goes into a query string, so it is
                                // URL-encoded before being placed there.
                                string encoded = WebUtility.UrlEncode(enc);

                                // Each congress id is followed by a comma, so ids 3 and 7 give
                                // "3,7,". The string stays empty when there are no active
                                // congresses.
                                string cid = "";
                                if (su.myActiveConfs != null && su.myActiveConfs.Count != 0)
                                {
                                    foreach (var cnf in su.myActiveConfs)
                                    {
                                        cid += cnf.congressid + ",";
                                    }
                                }

                                // The query text is appended directly to MainURL, so MainURL must
                                // end where these parameters can follow.
                                string tokenString = String.Format("meet&token={0}&mid={1}&cid={2}", encoded, WebUtility.UrlEncode(scanResult), cid);

                                // The POST has no body; everything the server needs travels in the
                                // URL.
                                var postResult = await client.PostAsync(Constants.MainURL + tokenString, null);

                                string resultContent = await postResult.Content.ReadAsStringAsync();
                                // Only an exact body match, with or without a trailing CRLF,
                                // counts as an expired token; any other reply is treated as
                                // accepted and the contact lookup goes ahead.
                                if (resultContent.Equals("token expired!") || resultContent.Equals("token expired!\r\n"))
                                {
                                    await DisplayAlert("Warning", "There was a error in the communication with the server.\nPlease check your device date and time and try to scan your badge again.", "OK");
                                    zxing.IsScanning = true;
                                    zxing.IsAnalyzing = true;
                                }
                                else
                                {

                                    // Without an active congress, the contact is neither looked up
                                    // nor stored, and the camera is restarted after the alert.
                                    if (su.myActiveConfs != null && su.myActiveConfs.Count > 0)
                                    {


                                        string cidd = "";
                                        if (su.myActiveConfs != null && su.myActiveConfs.Count != 0)
                                        {
                                            foreach (var cnf in su.myActiveConfs)
                                            {
                                                cidd += cnf.congressid + ",";
                                            }
                                        }

                                        // A second token is built so that its timestamp is fresh
                                        // for the follow-up request.
                                        string toSend2 = su.id + "," + DateTime.UtcNow.ToString("s");


                                        string enc2 = DependencyService.Get<EncryptionInterface>().Encrypt(toSend2, Constants.InvPassPhrase, Constants.InvSaltValue, "", Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);
                                        string encoded2 = WebUtility.UrlEncode(enc2);

                                        string tokenString2 = String.Format("getuser&token={0}&mid={1}&cid={2}", encoded2, WebUtility.UrlEncode(scanResult), cidd);

                                        Uri uri2 = new Uri(Constants.MainURL + tokenString2);


                                        // A non-success status leaves newContact null, which leads
                                        // to the not-found alert below.
                                        HttpResponseMessage getResult2 = await client.GetAsync(uri2);
                                        Contact newContact = null;

                                        if (getResult2.IsSuccessStatusCode)
                                        {
                                            string content = await getResult2.Content.ReadAsStringAsync();

                                            newContact = JsonConvert.DeserializeObject<Contact>(content);

                                            if (newContact.noprefs)
                                            {
                                                newContact.isMeetMe = new Binding { Source = new Uri("Images\\meet_me_contact_icon.png", UriKind.Relative) };
                                            }
                                            else
                                            {
                                                newContact.isMeetMe = new Binding { Source = new Uri("Images\\meet_me_contact_icon.png", UriKind.Relative) };
                                            }
                                        }

                                        // A contact id of 0 is treated the same as no contact.
                                        if (newContact != null && newContact.contactid != 0)
                                        {
                                            List<Contact> myConts;

                                            // If reading or deserializing the stored contacts
                                            // throws, the list starts empty.
                                            try
                                            {
                                                string savedContsStr = PCLRead("RalbevoMeetMe/contacts.txt");
                                                myConts = JsonConvert.DeserializeObject<List<Contact>>(savedContsStr);
                                            }
                                            catch
                                            {
                                                myConts = new List<Contact>();
                                            }

                                            DataHandler dataH = new DataHandler();
                                            if (su.myActiveConfs != null && su.myActiveConfs.Count != 0)
                                            {
                                                // The same list and contact are passed once for each
                                                // active congress, so with two congresses
                                                // AddContactIfNotExist runs twice.
                                                foreach (var con in su.myActiveConfs)
                                                {
                                                    await dataH.AddContactIfNotExist(con.congressid, newContact, myConts);
                                                }
                                            }
                                            // The flag is cleared before the completion page is
                                            // pushed, so scanning can go on once the user returns.
                                            scanning = false;
                                            await OpenNewMeetPage(newContact.fname);
                                        }
                                        else
                                        {
                                            await DisplayAlert("Warning", "We were not able to find this contact in our database.", "OK");
                                            scanning = false;
                                            zxing.IsScanning = true;
                                            zxing.IsAnalyzing = true;
                                            // Calling OnAppearing restarts the camera and triggers
                                            // autofocus without the page reappearing.
                                            OnAppearing();
                                        }

                                        scanning = false;


                                    }
                                    else
                                    {
                                        await DisplayAlert("Warning", "You can use our app only during a congress.\nYou are not registered in any active congress right now", "OK");
                                        zxing.IsScanning = true;
                                        zxing.IsAnalyzing = true;
                                    }




                                }

                            }
                        }
                        catch (Exception)
                        {
                            // Any exception in the request, read or JSON steps ends here. The
                            // client is disposed, the user is told, and the camera is restarted.
                            client.Dispose();
                            await DisplayAlert("Network error", "Please check your network connection and try again", "OK");
                            zxing.IsScanning = true;
                            zxing.IsAnalyzing = true;
                            OnAppearing();
                        }

                        // Clears the flag on every path that reaches the end of the handler, so
                        // the next scan result is accepted.
                        scanning = false;


                    }

                });


            // The flash button is shown only when the device reports a torch; each press flips the
            // torch state.
            overlay = new ZXing.Net.Mobile.Forms.ZXingDefaultOverlay
            {
                TopText = "Hold your phone up to the barcode",
                BottomText = "Scanning will happen automatically",
                ShowFlashButton = zxing.HasTorch,
            };
            overlay.FlashButtonClicked += (sender, e) =>
            {
                zxing.IsTorchOn = !zxing.IsTorchOn;
            };
            // The scanner and the overlay share the grid's single cell, so the overlay text is
            // drawn over the camera view.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,

            };
            grid.Children.Add(zxing);
            grid.Children.Add(overlay);
            grid.IsVisible = true;



            StackLayout scannerStack = new StackLayout();
            scannerStack.HorizontalOptions = LayoutOptions.FillAndExpand;
            scannerStack.VerticalOptions = LayoutOptions.FillAndExpand;
            scannerStack.BackgroundColor = Color.White;
            scannerStack.Padding = new Thickness(10, 10, 10, 10);
            scannerStack.Margin = new Thickness(30, 30, 30, 30);

            scannerStack.Children.Add(grid);
            scannerStack.IsVisible = true;

            Label refreshLbl = new Label { Text = "Refresh" };
            Formatter.LabelFormater(refreshLbl, false, "Medium");
            refreshLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            TapGestureRecognizer tapGesture2 = new TapGestureRecognizer();
            tapGesture2.Tapped += (s, e) =>
            {
                // Replaces the app's main page with a new navigation root, so the current
                // navigation stack is discarded.
                Application.Current.MainPage = new NavigationPage(new FunctionTab(""))
                {
                    BarBackgroundColor = Color.FromHex(Constants.BarColor)
                };
            };
            refreshLbl.GestureRecognizers.Add(tapGesture2);

            Label privacyPolOptLbl = new Label { Text = "PRIVACY POLICY" };
            Formatter.LabelFormater(privacyPolOptLbl, false, "Small");
            privacyPolOptLbl.TextColor = Color.FromHex(Constants.GreyDark);
            privacyPolOptLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            privacyPolOptLbl.VerticalOptions = LayoutOptions.CenterAndExpand;
            TapGestureRecognizer privacyGesture = new TapGestureRecognizer();
            // The privacy policy and help pages open as modals on top of this page.
            privacyGesture.Tapped += async (s, e) =>
            {
                PrivacyPolicyPage modalPage = new PrivacyPolicyPage();
                await this.Navigation.PushModalAsync(modalPage);
            };
            privacyPolOptLbl.GestureRecognizers.Add(privacyGesture);


            Label helpOptLbl = new Label { Text = "HELP" };
            Formatter.LabelFormater(helpOptLbl, false, "Small");
            helpOptLbl.TextColor = Color.FromHex(Constants.GreyDark);
            helpOptLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            helpOptLbl.VerticalOptions = LayoutOptions.CenterAndExpand;
            TapGestureRecognizer helpGesture = new TapGestureRecognizer();
            helpGesture.Tapped += async (s, e) =>
            {
                HelpCarousel modalPage = new HelpCarousel();
                await this.Navigation.PushModalAsync(modalPage);
            };
            helpOptLbl.GestureRecognizers.Add(helpGesture);



            BoxView helpSeparator = new BoxView { WidthRequest = 1, HeightRequest = 20, Color = Color.FromHex(Constants.GreySoft), HorizontalOptions = LayoutOptions.CenterAndExpand };
            // The star, auto and star columns give the two links equal widths, with the thin
            // separator centred between them.
            Grid navigationGrid = new Grid
            {
                Padding = new Thickness(0, 5, 0, 5),
                BackgroundColor = Color.FromHex("f0f0f0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =  {
                    new RowDefinition { Height = GridLength.Auto},
                    new RowDefinition{Height = new GridLength(1, GridUnitType.Star)},

                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }

                }
            };
            BoxView lineLin = new BoxView();
            Formatter.SeparatorFormater(lineLin);
            lineLin.Color = Color.Black;

            navigationGrid.Children.Add(privacyPolOptLbl, 0, 1, 0, 1);
            navigationGrid.Children.Add(helpSeparator, 1, 2, 0, 1);
            navigationGrid.Children.Add(helpOptLbl, 2, 3, 0, 1);

            StackLayout stackContainer = new StackLayout
            {
                BackgroundColor = Color.FromHex(Constants.MainBackground),
                Padding = new Thickness(10, 10, 10, 10),
                Children =  {
                        guideLbl,
                        subLbl,
                        scannerStack,
                        refreshLbl,
                        navigationGrid

                            }
            };


            TapGestureRecognizer flashTapGesture = new TapGestureRecognizer();
            // Tapping the icon hides or shows the scanner grid and its white frame together.
            flashTapGesture.Tapped += (s, e) =>
            {

                if (grid.IsVisible)
                {

                    grid.IsVisible = false;
                    scannerStack.IsVisible = false;
                }
                else
                {

                    grid.IsVisible = true;
                    scannerStack.IsVisible = true;

                }

            };
            flashIcoMain.GestureRecognizers.Add(flashTapGesture);





            Content = stackContainer;

        }
        /// <summary>
        /// Split() with no arguments splits on whitespace, so "Title Given Family" returns "Given"
        /// and a single word returns itself. Two adjacent spaces produce an empty second entry, in
        /// which case the first word is returned.
        /// </summary>
        private string GetFirstName(string wholeName)
        {
            string[] arr = wholeName.Split();

            if(arr.Length > 1 && arr[1].Length > 0)
            {
                return arr[1];
            }else
            {
                return arr[0];
            }
        }
        /// <summary>
        /// Blocks the calling thread on GetFileAsync and ReadThisFile through Result and turns any
        /// failure into string.Empty.
        /// </summary>
        private string GetSavedUser(string filename)
        {

            IFolder rootFolder = FileSystem.Current.LocalStorage;
            try
            {
                IFile file2 = rootFolder.GetFileAsync(filename).Result;

                return ReadThisFile(file2, filename).Result;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The read runs on the thread pool with ConfigureAwait(false), so its continuation does
        /// not need the UI thread that a synchronous Result caller may be holding.
        /// </summary>
        public async Task<string> ReadThisFile(IFile f, string filename)
        {
            var all = await Task.Run(() => f.ReadAllTextAsync()).ConfigureAwait(false);
            return all;
        }

        private async Task OpenNewMeetPage(string conName)
        {
            MeetComplete modalPage = new MeetComplete(conName);
            await this.Navigation.PushModalAsync(modalPage);
        }


        /// <summary>
        /// A validation pin of "0" counts as unset and is replaced with a new one. The current user
        /// is then copied into a SavedUser, written to disk, and the app switches to the pin page.
        /// </summary>
        private async Task SaveUser()
        {
            User.Instance.scanned = true;

            if (User.Instance.validationPin.Equals("0"))
            {
                User.Instance.validationPin = User.CreatePin();
            }

            SavedUser su = new SavedUser();
            su.dublicateCurrentUser();

            string jsonUser = JsonConvert.SerializeObject(su);
            await WriteUserFile(jsonUser);

            Application.Current.MainPage = new PinPage();
        }

        /// <summary>
        /// Guard for the scan handler. It is true from the moment a result is accepted until a
        /// completion, alert or error path clears it.
        /// </summary>
        bool scanning;

        /// <summary>
        /// Creates the folder if needed, replaces the user file, then reads the file back and
        /// writes its text to the debug output.
        /// </summary>
        public async Task WriteUserFile(string toWrite)
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe", CreationCollisionOption.OpenIfExists);
            IFile file = await folder.CreateFileAsync("currentuser.txt", CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(toWrite);
            string flres = PCLRead("RalbevoMeetMe/currentuser.txt");
            System.Diagnostics.Debug.WriteLine("File result " + flres);
        }
        /// <summary>
        /// Same blocking read as GetSavedUser, returning string.Empty when the file is missing or
        /// cannot be read.
        /// </summary>
        public string PCLRead(string filename)
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            try
            {
                IFile file2 = rootFolder.GetFileAsync(filename).Result;

                return ReadFile(file2, filename).Result;
            }
            catch
            {
              
                return string.Empty;
            }
        }
        public async Task<string> ReadFile(IFile f, string filename)
        {
            var all = await Task.Run(() => f.ReadAllTextAsync()).ConfigureAwait(false);
            return all;
        }


        /// <summary>
        /// Restarts capture and analysis every time the page is shown, which also undoes the stop
        /// made by the scan handler.
        /// </summary>
        protected override void OnAppearing()
        {

            base.OnAppearing();
            zxing.IsScanning = true;
            zxing.IsAnalyzing = true;
            zxing.AutoFocus();
        }
        /// <summary>
        /// Stops the camera when the page is hidden, so it does not keep running behind modal pages
        /// or other tabs.
        /// </summary>
        protected override void OnDisappearing()
        {

            zxing.IsScanning = false;
            base.OnDisappearing();
        }


    }
}
