/*
 * Builds an events page where the saved user picks one active event to join before moving on to
 * the main tabbed screen. The constructor starts CreateFrame. CreateFrame reads the user record
 * from local storage, gets the user's active events from the server through GetCongresses, and
 * then lays out one tappable row per event, the join button, a rescan option and a footer. Tapping
 * a row adds or removes that event in su.myActiveConfs, and HandleButtonText relabels the button
 * to match. joinCongress_Clicked goes on only when exactly one event is ticked; SaveUser then
 * writes the user file, records the event locally and replaces the app's main page.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using PCLStorage;
using Newtonsoft.Json;

namespace App1
{
	public class CongressScreen : ContentPage
	{

        private Label selectCon;
        /// <summary>
        /// Events the server returned for this user. GetCongresses fills it, and
        /// joinCongress_Clicked reads it to decide whether there is anything to choose.
        /// </summary>
        private List<Conference> activeConfs;
        private StackLayout mainLayout;
        /// <summary>
        /// User record read from local storage in CreateFrame. Its myActiveConfs list holds the
        /// events ticked on this page and is what SaveUser persists.
        /// </summary>
        private SavedUser su;
        /// <summary>
        /// Shared by CreateFrame, HandleButtonText and joinCongress_Clicked; its label follows the
        /// number of ticked events.
        /// </summary>
        private Button joinConfBt;

        private StackLayout notMeLayout;
        private Image notMeIcon;
        private StackLayout notMeInfoLayout;
        private Label notMeNameLbl;
        private Label notMeRestLbl;
        private Button findYourSelfBt;

        public CongressScreen()
        {
            this.Title = "Events";
            activeConfs = new List<Conference>();
            this.BackgroundColor = Color.FromHex(Constants.MainBackground);
            // CreateFrame is started without being awaited, and Content is assigned only at its
            // end, after the server request finishes, so the page stays empty until then.
            CreateFrame();
        }

        public async Task CreateFrame()
        {
            //Get user
            string savedUserStr = GetSavedUser("RalbevoMeetMe/currentuser.txt");
            su = JsonConvert.DeserializeObject<SavedUser>(savedUserStr);
            // Selections always start empty on this page, whatever the stored record held, so the
            // ticks shown and the list stay in step.
            su.myActiveConfs = new List<Conference>();

            selectCon = new Label();
            selectCon.Text = "Where are you?";
            Formatter.LabelFormater(selectCon, true, "Large");
            selectCon.TextColor = Color.FromHex(Constants.MainLetterColor);
            selectCon.HorizontalTextAlignment = TextAlignment.Center;
            selectCon.HorizontalOptions = LayoutOptions.CenterAndExpand;
            selectCon.Margin = new Thickness(0, 0, 0, 30);

            mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 20, 20, 20),
                Children = {
                  selectCon,
                }
            };



            //Join congress button
            joinConfBt = new Button()
            {
                Text = "Select an event to start meeting people"
            };
            Formatter.ButtonFormater(joinConfBt, true, "Medium");
            joinConfBt.Clicked += joinCongress_Clicked;
            joinConfBt.HeightRequest = 70;


            // Must run before the branch below, because the branch depends on what it puts in
            // activeConfs. On a failure the list stays empty, so the user sees the no-events
            // message after the warning.
            await GetCongresses();

            if(activeConfs == null)
            {
                Label noConfLbl = new Label
                {
                    Text = "You are not registered in any active events right now.",
                };
                Formatter.LabelFormater(noConfLbl, false, "Medium");
                noConfLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
                mainLayout.Children.Add(noConfLbl);

                // With no events, the button becomes a shortcut to the contact list;
                // joinCongress_Clicked handles this case by switching tabs.
                joinConfBt.Text = "View your contact list";
            }else if (activeConfs.Count == 0)
            {
                Label noConfLbl = new Label
                {
                    Text = "You are not registered in any active events right now.",
                };
                Formatter.LabelFormater(noConfLbl, false, "Medium");
                noConfLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
                mainLayout.Children.Add(noConfLbl);

                joinConfBt.Text = "View your contact list";
            }
            else
            {
                // Rows are added to mainLayout before the join button is appended, so every event
                // row sits above the button.
                CreateCongressLayouts(activeConfs);
            }

            mainLayout.Children.Add(joinConfBt);


            /*NOT ME*/
            notMeNameLbl = new Label
            {
                Text = "Do you want to register with another badge?",
            };
            Formatter.LabelFormater(notMeNameLbl, false, "Medium");
            notMeNameLbl.HorizontalTextAlignment = TextAlignment.Center;
            notMeNameLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            notMeNameLbl.VerticalOptions = LayoutOptions.CenterAndExpand;

            findYourSelfBt = new Button()
            {
                Text = "Scan your self again"
            };
            Formatter.ButtonFormater(findYourSelfBt, false, "Medium");
            findYourSelfBt.BackgroundColor = Color.FromHex(Constants.BarColor);
            findYourSelfBt.TextColor = Color.White;
            findYourSelfBt.Clicked += rescan_Clicked;

            BoxView sep1 = new BoxView();
            Formatter.SeparatorFormater(sep1);
            sep1.Color = Color.FromHex(Constants.BarColor);

            // Two equal star columns split the width in half between the prompt label and the
            // rescan button.
            var gridLayout = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star)  },
                            new ColumnDefinition { Width = new GridLength(1,GridUnitType.Star) },
                        },
                RowDefinitions =
                        {
                            new RowDefinition {Height = GridLength.Auto},
                        }

            };
            gridLayout.Children.Add(notMeNameLbl, 0, 0);
            gridLayout.Children.Add(findYourSelfBt, 1, 0);


            notMeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            notMeInfoLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 10, 0, 0),
                Children =
                {
                    sep1,
                    gridLayout
                }
            };

            mainLayout.Children.Add(notMeInfoLayout);
            /*END NOT ME*/


            /*FOOTER*/
            Label privacyPolicyLbl = new Label
            {
                Text = "PRIVACY POLICY",
            };
            Formatter.LabelFormater(privacyPolicyLbl, false, "Small");
            privacyPolicyLbl.TextColor = Color.FromHex(Constants.GreyDark);
            privacyPolicyLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            privacyPolicyLbl.VerticalOptions = LayoutOptions.CenterAndExpand;

            var ppGestureRecognizer = new TapGestureRecognizer();
            // The privacy page is pushed modally, so closing it returns to this page unchanged.
            ppGestureRecognizer.Tapped += async (s, e) => {
                PrivacyPolicyPage modalPage = new PrivacyPolicyPage();
                await this.Navigation.PushModalAsync(modalPage);
            };
            privacyPolicyLbl.GestureRecognizers.Add(ppGestureRecognizer);


            Label helpLbl = new Label
            {
                Text = "HELP",
            };
            Formatter.LabelFormater(helpLbl, false, "Small");
            helpLbl.TextColor = Color.FromHex(Constants.GreyDark);
            helpLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            helpLbl.VerticalOptions = LayoutOptions.CenterAndExpand;

            var helpGestureRecognizer = new TapGestureRecognizer();
            helpGestureRecognizer.Tapped += async (s, e) => {
                HelpCarousel modalPage = new HelpCarousel();
                await this.Navigation.PushModalAsync(modalPage);
            };
            helpLbl.GestureRecognizers.Add(helpGestureRecognizer);



            BoxView sepVer = new BoxView();
            sepVer.WidthRequest = 1;
            sepVer.HeightRequest = 20;
            sepVer.Color = Color.FromHex(Constants.GreySoft);
            sepVer.HorizontalOptions = LayoutOptions.CenterAndExpand;

            // The two star columns share the spare width equally on either side of the Auto middle
            // column, which is only as wide as the 1-unit divider. This keeps the divider centred
            // between the two labels. Children are placed with left, right, top and bottom spans,
            // so each one fills a single cell of row 0.
            var footerGrid = new Grid
            {
                Padding = new Thickness(0, 5, 0, 5),
                BackgroundColor = Color.FromHex("f0f0f0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto},
                    new RowDefinition {Height = new GridLength(1, GridUnitType.Star)}
                },
                ColumnDefinitions =
                {
		            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
		            new ColumnDefinition { Width = GridLength.Auto },
		            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
		        }
            };

            BoxView gridSep = new BoxView();
            Formatter.SeparatorFormater(gridSep);
            gridSep.Color = Color.Black;

            footerGrid.Children.Add(privacyPolicyLbl, 0, 1, 0, 1);
            footerGrid.Children.Add(sepVer, 1, 2, 0, 1);
            footerGrid.Children.Add(helpLbl, 2, 3, 0, 1);


            mainLayout.Children.Add(footerGrid);


            // Assigned last, so the page shows the whole layout at once, event rows included.
            this.Content = mainLayout;
           
        }

        /// <summary>
        /// Asks for confirmation and then replaces the app's main page with a new navigation stack
        /// rooted at the scan page. Back navigation cannot return here afterwards.
        /// </summary>
        private async void rescan_Clicked(object sender, EventArgs e)
        {
            bool response = await DisplayAlert("Warning", "Are you sure you want to rescan your badge?", "YES", "CANCEL");
            if (response)
            {
                Application.Current.MainPage = new NavigationPage(new CustomScanPage()) { BarBackgroundColor = Color.FromHex(Constants.MainBackground) };
            }
        }

        /// <summary>
        /// Asks the server for the user's active events and appends them to activeConfs. A
        /// non-success status or a null body leaves the list as it was and shows no message; only a
        /// thrown exception shows the warning. It must run after CreateFrame has set su, because
        /// the token is built from su.id.
        /// </summary>
        public async Task GetCongresses()
        {
            HttpClient client = new HttpClient();

            try
            {
                using (client)
                {
                    client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");
                   
                    // The plain token is the user id, a comma, and the current UTC time in the "s"
                    // format, which gives year-month-day, a T, and hours:minutes:seconds. It has
                    // no zone suffix, so the text itself does not say the time is UTC.
                    string toSend = su.id + "," + DateTime.UtcNow.ToString("s");
                    string encrypted = DependencyService.Get<EncryptionInterface>().Encrypt(
                        toSend,
                        Constants.InvPassPhrase,
                        Constants.InvSaltValue,
                        "",
                        Constants.PasswordIterations,
                        Constants.InitVector,
                        Constants.KeySize);

                    // URL-encoding keeps any reserved characters in the encrypted text from
                    // changing meaning inside the query string.
                    var encoded = WebUtility.UrlEncode(encrypted);

                    // The result is appended directly to Constants.MainURL; no separator is added
                    // here.
                    String tokenString = String.Format("getcongresses" + "&token={0}", encoded);
                    Uri uri = new Uri(Constants.MainURL + tokenString);
                    // Awaited, so the UI thread is free while the request runs. Any exception,
                    // including a network failure, goes to the catch below and shows the warning.
                    HttpResponseMessage getResult = await client.GetAsync(uri);

                    if (getResult.IsSuccessStatusCode)
                    {
                        var content = await getResult.Content.ReadAsStringAsync();
                        List<Conference> confs = JsonConvert.DeserializeObject<List<Conference>>(content);

                        // A body holding JSON null deserializes to null. In that case activeConfs
                        // is left unchanged.
                        if (confs != null)
                        {
                            foreach (Conference cnf in confs)
                            {
                                activeConfs.Add(cnf);
                            }
                        }
                    }

                }
            }
            catch (Exception)
            {

                // Reached on any exception, including a JSON parse error, as well as a network
                // failure.
                await DisplayAlert("Warning!", "We were not able to find any active events to load\nPlease check your internet connection and make sure you have scanned the right badge", "OK");
            }
        }

        /// <summary>
        /// Chooses what to do from the counts. With no events available it switches the parent tab
        /// page to its second tab. With zero or several ticked events it only shows a warning. With
        /// exactly one ticked event it saves and moves on.
        /// </summary>
        private async void joinCongress_Clicked(object sender, EventArgs e)
        {
            if (activeConfs == null || activeConfs.Count == 0)
            {
                // This branch needs the page to be a direct child of a TabbedPage that has at
                // least two pages.
                var parentPage = this.Parent as TabbedPage;
                parentPage.CurrentPage = parentPage.Children[1];

            }
            else if (su.myActiveConfs.Count == 0)
            {
                await DisplayAlert("Warning!", "You have not select any events.\nYou can only meet people during an event.\nPlease select an event to join or scan your self again", "OK");
            }
            else if (su.myActiveConfs.Count > 1)
            {
                await DisplayAlert("Warning!", "You can select only one event to join at a time.", "OK");
            }
            else
            {
                // SaveUser is started without awaiting; it replaces the main page itself once it
                // has finished writing.
                SaveUser();
            }
        }

        /// <summary>
        /// For each event, builds a row with the event name and a checkbox image, puts a separator
        /// beneath it, and appends the row to mainLayout. A null list adds nothing.
        /// </summary>
        public void CreateCongressLayouts(List<Conference> confs)
        {
            if(confs != null)
            {
                foreach (Conference c in confs)
                {
                    Label conName = new Label
                    {
                        Text = c.congname,
                    };
                    Formatter.LabelFormater(conName, false, "Medium");
                    conName.TextColor = Color.FromHex(Constants.MainLetterColor);

                    conName.VerticalOptions = LayoutOptions.Center;

                    Image checkBoxImg = new Image
                    {
                        Source = ImageSource.FromFile("Images/empty_box_icon_black.png"),
                    };
                    checkBoxImg.HeightRequest = 50;
                    checkBoxImg.HorizontalOptions = LayoutOptions.EndAndExpand;
                    checkBoxImg.VerticalOptions = LayoutOptions.CenterAndExpand;

                    // Declared inside the loop, so each iteration's tap handler captures its own
                    // flag. That is how each row keeps its own ticked state apart from the other
                    // rows.
                    bool checkedConf = false;

                    StackLayout conLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children = {
                            conName,
                            checkBoxImg
                        }
                    };

                    BoxView sep1 = new BoxView();
                    Formatter.SeparatorFormater(sep1);
                    sep1.Color = Color.FromHex(Constants.BarColor);
                    sep1.HorizontalOptions = LayoutOptions.FillAndExpand;

                    StackLayout conSepLayout = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children = {
                            conLayout,
                            sep1
                        }
                    };

                    var conGestureRecognizer = new TapGestureRecognizer();
                    conGestureRecognizer.Tapped += (s, e) =>
                    {
                        if (checkedConf)
                        {
                            checkBoxImg.Source = ImageSource.FromFile("Images/empty_box_icon_black.png");
                            checkedConf = false;
                            // Passes the same instance c that this row added, so it takes back
                            // this row's own entry.
                            su.myActiveConfs.Remove(c);
                            HandleButtonText();
                        }
                        else
                        {
                            checkBoxImg.Source = ImageSource.FromFile("Images/check_icon_black.png");
                            checkedConf = true;
                            // Ticking two rows adds both events; the limit of one is enforced only
                            // when the join button is pressed.
                            su.myActiveConfs.Add(c);
                            HandleButtonText();
                        }

                    };
                    // The recognizer is attached to the outer layout, so a tap anywhere on the
                    // name, the box or the separator toggles the row.
                    conSepLayout.GestureRecognizers.Add(conGestureRecognizer);
                    mainLayout.Children.Add(conSepLayout);


                }
            }

            
        }

        /// <summary>
        /// Keeps the button label in step with su.myActiveConfs.Count: 0 asks the user to select, 1
        /// offers to join, and 2 or more asks for a single choice. The height stays 70 in every
        /// case.
        /// </summary>
        private void HandleButtonText()
        {
            if (su.myActiveConfs.Count == 0)
            {
                joinConfBt.Text = "Select an event to start meeting people";
                joinConfBt.HeightRequest = 70;
            }
            else if (su.myActiveConfs.Count == 1)
            {
                joinConfBt.Text = "Join event";
                joinConfBt.HeightRequest = 70;
            }
            else if (su.myActiveConfs.Count > 1)
            {
                joinConfBt.HeightRequest = 70;
                joinConfBt.Text = "Select only one event to join";
            }

        }

        /*FILES*/

        private string GetSavedUser(string filename)
        {
            var rootFolder = FileSystem.Current.LocalStorage;

            // Blocks on .Result to read the file synchronously. Any failure, such as a missing
            // file or folder, is caught and returns an empty string.
            try
            {
                var file = rootFolder.GetFileAsync(filename).Result;
                return ReadThisFile(file, filename).Result;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Runs the read on a thread-pool task; the filename argument is not used. Because of
        /// ConfigureAwait(false), the continuation does not need the caller's context, which lets a
        /// caller blocking on .Result finish.
        /// </summary>
        public async Task<String> ReadThisFile(IFile f, String filename)
        {
            String s = await Task.Run<String>(() => f.ReadAllTextAsync()).ConfigureAwait(false);

            return s;
        }


        /// <summary>
        /// Works the same way as GetSavedUser: it blocks on the read and returns an empty string on
        /// any failure. SaveUser uses it to load the locally stored event list.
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

        public async Task<String> ReadFile(IFile f, String filename)
        {
            String s = await Task.Run<String>(() => f.ReadAllTextAsync()).ConfigureAwait(false);

            return s;
        }

        /// <summary>
        /// Overwrites the user file with a freshly constructed SavedUser serialized to JSON. The
        /// local su hides the field, so the in-memory record is left as it was.
        /// </summary>
        private async void ResetUser()
        {
            SavedUser su = new SavedUser();
            string jsonUser = JsonConvert.SerializeObject(su);
            await WriteUserFile(jsonUser);
        }

        /// <summary>
        /// Writes the user record first, including the ticked events. For each ticked event it then
        /// loads the stored event list and passes the event's id and name to
        /// DataHandler.AddConfIfNotExists. Finally it replaces the main page: FunctionTab gets
        /// "FirstTime" when crmcontact is true and an empty string otherwise.
        /// </summary>
        private async Task SaveUser()
        {
            string jsonUser = JsonConvert.SerializeObject(su);
            await WriteUserFile(jsonUser);

            DataHandler dhh = new DataHandler();

            // Guards the loop below, because the deserialized record may carry a null list.
            if (su.myActiveConfs == null)
            {
                su.myActiveConfs = new List<Conference>();
            }
            foreach (Conference con in su.myActiveConfs)
            {
                List<Conference> myConfs;
                try
                {
                    // Read inside the loop, so each event gets a fresh copy from storage. A parse
                    // failure falls back to an empty list.
                    String savedConfsStr = PCLRead("RalbevoMeetMe/conferences.txt");
                    myConfs = JsonConvert.DeserializeObject<List<Conference>>(savedConfsStr);
                }
                catch (Exception)
                {
                    myConfs = new List<Conference>();
                }

                await dhh.AddConfIfNotExists(con.congressid, con.congname, myConfs);

            }

            if (su.crmcontact)
            {
                Application.Current.MainPage = new NavigationPage(new FunctionTab("FirstTime")) { BarBackgroundColor = Color.FromHex(Constants.MainBackground) };
            }
            else
            {
                Application.Current.MainPage = new NavigationPage(new FunctionTab("")) { BarBackgroundColor = Color.FromHex(Constants.MainBackground) };
            }
        }

        /// <summary>
        /// Always overwrites RalbevoMeetMe/currentuser.txt, whatever is passed in, so it is only
        /// used for the user record.
        /// </summary>
        public async Task WriteUserFile(string toWrite)
        {
            var rootFolder = FileSystem.Current.LocalStorage; //app folder, preferred for temp stuff.

            var folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe", CreationCollisionOption.OpenIfExists); //folder to store each saved file.
            var file = await folder.CreateFileAsync("currentuser.txt", CreationCollisionOption.ReplaceExisting); //replace or create new

            await file.WriteAllTextAsync(toWrite); //write our text.
        }
    }
}
