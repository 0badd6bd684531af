/*
 * Shows the current user's profile, read from a JSON file in local storage, along with a QR code
 * of their id and switches that choose which profile fields they share. The constructor
 * deserializes that file into the shared su field and the sharing char array, builds the view, and
 * wires up the switches, buttons and footer taps. switcher_Toggled keeps su.shareDictionary,
 * User.Instance.shareDictionary and su.shareInfo in step. When the user is a CRM contact,
 * okBt_Clicked sends shareInfo to the server under an encrypted, time-stamped token; SaveUser then
 * writes su back and swaps the main page. OnAppearing reloads su from the file but carries over
 * the on-screen choices. GetSavedUser and WriteUserFile use the same folder and file name, so what
 * one writes is what the other reads next.
 */
using System;
using Xamarin.Forms;
using Newtonsoft.Json;
using ZXing.Net.Mobile.Forms;
using PCLStorage;
using System.Net.Http;
using System.Threading.Tasks;

namespace App1
{
	public class SharingInfoPage : ContentPage
	{
        StackLayout mainLayout;
		Grid infoGrid;
        Label helloLbl;
        Label guideLbl;
        Label nameLbl, emailLbl, phoneLbl, occupationLbl, professionLbl, scientific_fieldLbl;
        Switch nameS, emailS, phoneS, occupationS, proffesionS, scientificS;
        /// <summary>
        /// Profile loaded from the local file. Every handler reads and changes this one instance,
        /// and OnAppearing replaces it with a fresh read from the file.
        /// </summary>
        SavedUser su;
        Button okBt;
        /// <summary>
        /// Mutable copy of su.shareInfo with one '0' or '1' per field: index 0 name, 1 occupation,
        /// 2 profession, 3 scientific field, 4 email, 5 phone. switcher_Toggled edits single
        /// positions and writes the whole array back as a new string.
        /// </summary>
        char[] sharing;
        Image myQRcode;
        Label idLbl;
        StackLayout notMeLayout;
        Image notMeIcon;
        StackLayout notMeInfoLayout;
        Label notMeNameLbl;
        Label notMeRestLbl;
        Button findYourSelfBt;
        public SharingInfoPage ()
		{
			
			this.Title = "Me";
			this.BackgroundColor = Color.FromHex(Constants.MainBackground);
            // GetSavedUser returns an empty string when the file can't be opened or read. The path
            // is the folder and file name that WriteUserFile creates.
            string savedUserStr = GetSavedUser("RalbevoMeetMe/currentuser.txt");
            su = JsonConvert.DeserializeObject<SavedUser>(savedUserStr);

            // Copied once here. From then on the array, not su.shareInfo, is what counts, because
            // both switcher_Toggled and OnAppearing rebuild su.shareInfo from it.
            sharing = su.shareInfo.ToCharArray();

            //HELLO LABEL
            helloLbl = new Label
            {
                Text = "Hello "
            };
            helloLbl.HorizontalOptions = LayoutOptions.Start;
            Formatter.LabelFormater(helloLbl, true, "Large");
            helloLbl.TextColor = Color.FromHex(Constants.MainLetterColor);

            //nameLbl
            nameLbl = new Label();
            Formatter.LabelFormater(nameLbl, false, "Large");
            nameLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            nameLbl.HorizontalOptions = LayoutOptions.Start;
            // Refreshed again in OnAppearing after the user file is re-read.
            nameLbl.Text = su.fname;

            StackLayout nameLayout = new StackLayout();
            nameLayout.HorizontalOptions = LayoutOptions.StartAndExpand;
            nameLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
            nameLayout.Children.Add(helloLbl);
            nameLayout.Children.Add(nameLbl);
            //QR CODE

            myQRcode = new Image
            {
                Source = ImageSource.FromFile("Images/user_icon.png")
            };
            myQRcode.HeightRequest = 80;
            myQRcode.HorizontalOptions = LayoutOptions.Start; ;
            myQRcode.VerticalOptions = LayoutOptions.CenterAndExpand;

            //QR LAYOUT
            StackLayout QrWithNameLayout = new StackLayout();

            // Horizontal row with the icon on the left and the greeting stacked over the first
            // name on the right.
            QrWithNameLayout.Orientation = StackOrientation.Horizontal;
            QrWithNameLayout.HorizontalOptions = LayoutOptions.CenterAndExpand;
            QrWithNameLayout.Children.Add(myQRcode);
            QrWithNameLayout.Children.Add(nameLayout);

            //IdLabel
            idLbl = new Label();
            Formatter.LabelFormater(idLbl, false, "Small");
            idLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            idLbl.HorizontalOptions = LayoutOptions.Center;
            // Shows as plain text the same id that the QR code below encodes.
            idLbl.Text = su.id.ToString();


            guideLbl = new Label();
			guideLbl.Text = "What would you like to share ?";
            guideLbl.HorizontalTextAlignment = TextAlignment.Center;
            guideLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
			
            Formatter.LabelFormater(guideLbl, true, "Large");
            guideLbl.TextColor = Color.FromHex(Constants.MainLetterColor);

            Label whatToShareLbl = new Label();
            whatToShareLbl.Text = "OFF / ON";
            whatToShareLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            whatToShareLbl.HorizontalTextAlignment = TextAlignment.Center;
            Formatter.LabelFormater(whatToShareLbl, false, "Medium");
            whatToShareLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            //INFO GRID
            infoGrid = new Grid();

			// Column 0 takes two thirds of the width for the field labels, and column 1 takes one
			// third for the switches.
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
			infoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // Seven auto-height rows: row 0 holds the "OFF / ON" heading over the switch column,
            // row 1 stays empty, and rows 2 to 6 hold one field each.
            infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			infoGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            emailLbl = new Label ();
            Formatter.LabelFormater(emailLbl, false, "Small");
            emailLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            // Each field label shows the value in brackets, or a "No ... available" line when the
            // value is null; OnAppearing repeats the same rule. For example, occupation "Nurse"
            // gives "Occupation: (Nurse)".
            if (su.email != null)
            {
                emailLbl.Text = "Email: (" + su.email + ")";
            }
            else
            {
                emailLbl.Text = "No email available";
            }
            phoneLbl = new Label ();
            Formatter.LabelFormater(phoneLbl, false, "Small");
            phoneLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            if (su.phone != null)
            {
                phoneLbl.Text = "Phone: (" + su.phone + ")";
            }
            else
            {
                phoneLbl.Text = "No phone number available";
            }
            occupationLbl = new Label ();
            Formatter.LabelFormater(occupationLbl, false, "Small");
            occupationLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            if (su.ocupation != null)
            {
                occupationLbl.Text = "Occupation: (" + su.ocupation + ")";
            }
            else
            {
                occupationLbl.Text = "No occupation available";
            }
            professionLbl = new Label ();
            Formatter.LabelFormater(professionLbl, false, "Small");
            professionLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            if (su.profession != null)
            {
                professionLbl.Text = "Profession: (" + su.profession + ")";
            }
            else
            {
                professionLbl.Text = "No profession available";
            }
            scientific_fieldLbl = new Label ();
            Formatter.LabelFormater(scientific_fieldLbl, false, "Small");
            scientific_fieldLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            if (su.scientific_title != null)
            {
                scientific_fieldLbl.Text = "Scientific title: (" + su.scientific_title + ")";
            }
            else
            {
                scientific_fieldLbl.Text = "No scientific title available";
            }

            // The initial state is set before the Toggled handler is attached, so loading a saved
            // true neither runs switcher_Toggled nor touches sharing. Each key is read directly,
            // so su.shareDictionary is expected to hold all of them.
            emailS = new Switch();
            if (su.shareDictionary["email"])
            {
                emailS.IsToggled = true;
            }
            // All five switches share one handler, which tells them apart by comparing the sender.
            emailS.Toggled += switcher_Toggled;
            emailS.HorizontalOptions = LayoutOptions.CenterAndExpand;

            phoneS = new Switch();
            phoneS.HorizontalOptions = LayoutOptions.CenterAndExpand;
            if (su.shareDictionary["phone"])
            {
                phoneS.IsToggled = true;
            }
            phoneS.Toggled += switcher_Toggled;

            occupationS = new Switch();
            occupationS.HorizontalOptions = LayoutOptions.CenterAndExpand;
            if (su.shareDictionary["occupation"])
            {
                occupationS.IsToggled = true;
            }
            occupationS.Toggled += switcher_Toggled;

            proffesionS = new Switch();
            proffesionS.HorizontalOptions = LayoutOptions.CenterAndExpand;
            if (su.shareDictionary["profession"])
            {
                proffesionS.IsToggled = true;
            }
            proffesionS.Toggled += switcher_Toggled;

            scientificS = new Switch();
            scientificS.HorizontalOptions = LayoutOptions.CenterAndExpand;
            if (su.shareDictionary["scientific_field"])
            {
                scientificS.IsToggled = true;
            }
            scientificS.Toggled += switcher_Toggled;

            // Children.Add(view, left, right, top, bottom) takes exclusive end indices, so
            // (emailLbl, 0, 1, 2, 3) places the label in column 0, row 2, filling one cell.
            infoGrid.Children.Add(whatToShareLbl, 1, 2, 0, 1);
            infoGrid.Children.Add(emailLbl, 0, 1, 2, 3);
			infoGrid.Children.Add(emailS, 1, 2, 2, 3);

            infoGrid.Children.Add(phoneLbl, 0, 1, 3, 4);
			infoGrid.Children.Add(phoneS, 1, 2, 3, 4);

            infoGrid.Children.Add(occupationLbl, 0, 1, 4, 5);
			infoGrid.Children.Add(occupationS, 1, 2, 4, 5);

            infoGrid.Children.Add(professionLbl, 0, 1, 5, 6);
			infoGrid.Children.Add(proffesionS, 1, 2, 5, 6);

            infoGrid.Children.Add(scientific_fieldLbl, 0, 1, 6, 7);
			infoGrid.Children.Add(scientificS, 1, 2, 6, 7);

            //QR CODE
            ZXingBarcodeImageView barcode1 = new ZXingBarcodeImageView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingBarcodeImageView",
            };
            // The QR code encodes only the id as text, drawn at 300 by 300.
            barcode1.BarcodeFormat = ZXing.BarcodeFormat.QR_CODE;
            barcode1.BarcodeOptions.Width = 300;
            barcode1.BarcodeOptions.Height = 300;
            barcode1.HorizontalOptions = LayoutOptions.CenterAndExpand;
            barcode1.VerticalOptions = LayoutOptions.CenterAndExpand;
            barcode1.BarcodeOptions.Margin = 0; //<- this switches the inner padding of code to 0
            barcode1.BarcodeValue = su.id.ToString();

            StackLayout QRLayout = new StackLayout();
            QRLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            QRLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            QRLayout.Orientation = StackOrientation.Horizontal;

            //BUTTON
            okBt = new Button();
            okBt.Text = "Start meeting people";
            Formatter.ButtonFormater(okBt, false, "Medium");
            // Leads to okBt_Clicked, which may contact the server before saving and leaving the
            // page.
            okBt.Clicked += okBt_Clicked;


            notMeIcon = new Image();
            notMeIcon.Source = ImageSource.FromFile("Images/not_you_icon.png");
            notMeIcon.HeightRequest = 50;
            //NotMe Name LBL
            notMeNameLbl = new Label
            {
                Text = "Whould you like to check into a new congress or with a new badge?"
            };
            Formatter.LabelFormater(notMeNameLbl, false, "Medium");
            notMeNameLbl.HorizontalTextAlignment = TextAlignment.Center;
            notMeNameLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
            notMeNameLbl.VerticalOptions = LayoutOptions.CenterAndExpand;

            findYourSelfBt = new Button();
            findYourSelfBt.Text = "Scan yourself again";
            Formatter.ButtonFormater(findYourSelfBt, false, "Medium");
            findYourSelfBt.BackgroundColor = Color.FromHex(Constants.BarColor);
            findYourSelfBt.TextColor = Color.White;
            // Leads to rescan_Clicked, which asks for confirmation before leaving this page.
            findYourSelfBt.Clicked += rescan_Clicked;

            BoxView lineBox2 = new BoxView();
            Formatter.SeparatorFormater(lineBox2);
            lineBox2.Color = Color.FromHex(Constants.BarColor);
            //NOTME GRID
            Grid notMeGrid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}
                },
                RowDefinitions =
                {
                    new RowDefinition {Height = GridLength.Auto }
                }
            };

            // Two equal columns in a single row: the question on the left and the rescan button on
            // the right.
            notMeGrid.Children.Add(notMeNameLbl, 0, 0);
            notMeGrid.Children.Add(findYourSelfBt, 1, 0);

            notMeLayout = new StackLayout();
            notMeLayout.Orientation = StackOrientation.Horizontal;
            notMeLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            notMeLayout.VerticalOptions = LayoutOptions.FillAndExpand;

            notMeInfoLayout = new StackLayout();
            notMeInfoLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            notMeInfoLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            notMeInfoLayout.Margin = new Thickness(0, 10, 0, 0);
            notMeInfoLayout.Children.Add(lineBox2);
            notMeInfoLayout.Children.Add(notMeLayout);

            Label privacyLbl = new Label();
            privacyLbl.Text = "PRIVACY POLICY";
            Formatter.LabelFormater(privacyLbl, false, "Small");
            privacyLbl.TextColor = Color.FromHex(Constants.GreyDark);
            privacyLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            privacyLbl.VerticalOptions = LayoutOptions.CenterAndExpand;

            TapGestureRecognizer tapPrivacyLabel = new TapGestureRecognizer();
            // The privacy page is pushed modally on top of the current navigation.
            tapPrivacyLabel.Tapped += async (s, e) =>
            {
                PrivacyPolicyPage modalPage = new PrivacyPolicyPage();
                await Navigation.PushModalAsync(modalPage);
            };
            privacyLbl.GestureRecognizers.Add(tapPrivacyLabel);

            Label helpLbl = new Label();
            helpLbl.Text = "HELP";
            Formatter.LabelFormater(helpLbl, false, "Small");
            helpLbl.TextColor = Color.FromHex(Constants.GreyDark);
            helpLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            helpLbl.VerticalOptions = LayoutOptions.CenterAndExpand;
            TapGestureRecognizer tapHelpLabel = new TapGestureRecognizer();
            tapHelpLabel.Tapped += async (s, e) =>
            {
                HelpCarousel modalPage = new HelpCarousel();
                await Navigation.PushModalAsync(modalPage);
            };
            helpLbl.GestureRecognizers.Add(tapHelpLabel);

            BoxView lineBox = new BoxView();
            lineBox.WidthRequest = 1;
            lineBox.HeightRequest = 20;
            lineBox.Color = Color.FromHex(Constants.GreySoft);
            lineBox.HorizontalOptions = LayoutOptions.CenterAndExpand;

            // Star, auto and star columns give the two footer labels equal widths on either side
            // of the one-unit-wide divider in the middle column.
            Grid overBt = new Grid()
            {
                Padding = new Thickness(0, 5, 0, 5),
                BackgroundColor = Color.FromHex("f0f0f0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };
            BoxView underBox = new BoxView();
            Formatter.SeparatorFormater(underBox);
            underBox.Color = Color.Black;
            overBt.Children.Add(privacyLbl, 0, 1, 0, 1);
            overBt.Children.Add(lineBox, 1, 2, 0, 1);
            overBt.Children.Add(helpLbl, 2, 3, 0, 1);

            mainLayout = new StackLayout();
			mainLayout.Padding = new Thickness(10, 10, 10, 10);
			mainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			mainLayout.Children.Add(QrWithNameLayout);
			StackLayout idLyt = new StackLayout();
            idLyt.HorizontalOptions = LayoutOptions.FillAndExpand;
            idLyt.VerticalOptions = LayoutOptions.CenterAndExpand;

            idLyt.Children.Add(barcode1);
            idLyt.Children.Add(idLbl);

            mainLayout.Children.Add(idLyt);

			// The share heading and grid are shown only to CRM contacts. Others see only the
			// buttons, which matches okBt_Clicked skipping the server call for them.
			if (su.crmcontact) {
				mainLayout.Children.Add (guideLbl);
	            mainLayout.Children.Add(infoGrid);
			}
            mainLayout.Children.Add(okBt);
            mainLayout.Children.Add(notMeGrid);
            mainLayout.Children.Add(overBt);

            ScrollView tmpScroll = new ScrollView();



		    tmpScroll.Content = mainLayout;
		    // Everything sits in a ScrollView so the page can scroll when it is taller than the
		    // screen.
		    Content = tmpScroll;

		}

		/// <summary>
		/// Asks for confirmation, clears su.myActiveConfs, writes su to the file, then replaces the
		/// whole main page with a new scan page, so this page is not kept on a back stack. The
		/// empty catch stops any failure from leaving this async void handler; in that case the
		/// user stays on this page.
		/// </summary>
		async void rescan_Clicked(object sender, EventArgs e)
        {
            try
            {
                var response = await DisplayAlert("Warning", "Are you sure you want to rescan your badge?", "YES", "CANCEL");
                if (response == true)
                {
                    if (su != null)
                    {
                        if (su.myActiveConfs != null)
                            su.myActiveConfs.Clear();
                        
                    }
                    // Written before navigating, so the file already holds the cleared list when
                    // the scan page is created.
                    var jsonUser = JsonConvert.SerializeObject(su);
                    await WriteUserFile(jsonUser);
                    Application.Current.MainPage = new NavigationPage(new CustomScanPage())
                    {
                        BarBackgroundColor = Color.FromHex(Constants.MainBackground),
                    };
                }
            }
            catch (Exception ez) { }
        }
        /// <summary>
        /// CRM contacts must have at least one field switched on and must get the server to accept
        /// the preferences before SaveUser runs. Everyone else goes straight to SaveUser.
        /// </summary>
        async void okBt_Clicked(object sender, EventArgs e)
        {
           if (su.crmcontact)
           {
                if (CheckForMinInfo())
                {
                    HttpClient client = new HttpClient();
                    try
                    {
                        using (client)
                        {
                            client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");

                            //token generation
                            string toSend = su.id + "," + DateTime.UtcNow.ToString("s");

                            // The token plaintext is the id, a comma and the UTC time in the
                            // sortable "s" form (yyyy-MM-ddTHH:mm:ss); for id 42 it starts "42,".
                            // It is encrypted through the EncryptionInterface service with values
                            // from Constants. The server can reject it as expired, which is why
                            // the alert below points at the device clock.
                            string encryptedString_toGenerateToken = DependencyService.Get<EncryptionInterface>().Encrypt(toSend, Constants.InvPassPhrase, Constants.InvSaltValue, "SHA1",
                                                   Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);
                            // URL-encoded so that characters with meaning in a query string
                            // survive inside the token parameter.
                            string encoded = System.Net.WebUtility.UrlEncode(encryptedString_toGenerateToken);
                            // Builds "prefs&token=<encoded>&info=<shareInfo>" to append to
                            // Constants.MainURL. For example, info "000010" means only email is
                            // shared.
                            string tokenString = string.Format("prefs" + "&token={0}&info={1}", encoded, su.shareInfo);
                            // POST with no body; all of the data travels in the URL.
                            var postResult = await client.PostAsync(Constants.MainURL + tokenString, null);
                            // The reply text tells whether the server stored the preferences.
                            string reply = await postResult.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                            // A reply of exactly "error" sends the same request again with the
                            // same token, with no delay or count limit. This repeats until the
                            // server answers something else or a request throws.
                            while (reply.Equals("error"))
                            {
                                postResult = await client.PostAsync(Constants.MainURL + tokenString, null);
                                reply = await postResult.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                            }
                            // The expiry reply is matched both with and without a trailing CRLF.
                            // Any other reply counts as accepted and leads to SaveUser.
                            if (reply.Equals("token expired!") || reply.Equals("token expired!\r\n"))
                                await DisplayAlert("Warning", "There was a error in the communication with the server.\nPlease check your device date and time and try again.", "OK");
                            else
                                SaveUser();

                        }
                    }
                    catch
                    {
                        // A non-success status throws from EnsureSuccessStatusCode and lands here
                        // too. Server errors and network failures therefore show the same alert,
                        // and nothing is saved.
                        client.Dispose();
                        await DisplayAlert("Network error", "Please check your network connection and try again", "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Warning", "You must select at least one information field to share with your contacts!", "OK");

                }
            }
            else
            {
                SaveUser();
            }
        }

        /// <summary>
        /// Finds which switch raised the event and sets the matching key in both
        /// User.Instance.shareDictionary and su.shareDictionary. It then writes '1' or '0' at that
        /// field's index in sharing. For example, with sharing "000000", turning the phone switch
        /// on gives "000001". Nothing reaches the file here; only SaveUser persists the change.
        /// </summary>
        void switcher_Toggled(object sender, ToggledEventArgs e)
        {
            if (sender.Equals(nameS))
            {
                User.Instance.shareDictionary["name"] = e.Value;
                su.shareDictionary["name"] = e.Value;
                if (e.Value)
                {
                    sharing[0] = '1';
                }
                else
                {
                    sharing[0] = '0';
                }
            }
            if (sender.Equals(emailS))
            {
                User.Instance.shareDictionary["email"] = e.Value;
                su.shareDictionary["email"] = e.Value;
                if (e.Value)
                {
                    sharing[4] = '1';
                }
                else
                {
                    sharing[4] = '0';
                }
            }
            if (sender.Equals(phoneS))
            {
                User.Instance.shareDictionary["phone"] = e.Value;
                su.shareDictionary["phone"] = e.Value;
                if (e.Value)
                {
                    sharing[5] = '1';
                }
                else
                {
                    sharing[5] = '0';
                }
            }
            if (sender.Equals(occupationS))
            {
                User.Instance.shareDictionary["occupation"] = e.Value;
                su.shareDictionary["occupation"] = e.Value;
                if (e.Value)
                {
                    sharing[1] = '1';
                }
                else
                {
                    sharing[1] = '0';
                }
            }
            if (sender.Equals(proffesionS))
            {
                User.Instance.shareDictionary["profession"] = e.Value;
                su.shareDictionary["profession"] = e.Value;
                if (e.Value)
                {
                    sharing[2] = '1';
                }
                else
                {
                    sharing[2] = '0';
                }
            }
            if (sender.Equals(scientificS))
            {
                User.Instance.shareDictionary["scientific_field"] = e.Value;
                su.shareDictionary["scientific_field"] = e.Value;
                if (e.Value)
                {
                    sharing[3] = '1';
                }
                else
                {
                    sharing[3] = '0';
                }
            }
            // Rebuilt after every toggle so su.shareInfo always matches the array that
            // okBt_Clicked sends as the info parameter.
            su.shareInfo = new string (sharing);
        }
        /// <summary>
        /// Re-reads su from the file each time the page appears and keeps the share choices made on
        /// screen. It then sends a getuser request under a new token. On a success status, the
        /// labels are rebuilt from the re-read su using the constructor's null rules. Failures of
        /// any kind are swallowed, so the page keeps showing its current values.
        /// </summary>
        protected override async void OnAppearing ()
        {
            base.OnAppearing ();
            //UPDATE THE USER

            string savedUserStr = GetSavedUser ("RalbevoMeetMe/currentuser.txt");
            // Captured before su is replaced; otherwise the newly deserialized object would bring
            // back the saved choices in place of the on-screen ones.
            var shareDictionary = su.shareDictionary;
            su = JsonConvert.DeserializeObject<SavedUser> (savedUserStr);
            // The share choices on screen stay; only "Start meeting people" stores them.
            su.shareDictionary = shareDictionary;
            // sharing also still holds the on-screen state, so shareInfo and shareDictionary stay
            // consistent with each other after the reload.
            su.shareInfo = new string(sharing);



            #region
            HttpClient client = new HttpClient();
            //getuser
            try
            {
                using (client)
                {
                    client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");

                    //token generation
                    string toSend = su.id + "," + DateTime.UtcNow.ToString("s");

                    string encryptedString_toGenerateToken = DependencyService.Get<EncryptionInterface>().Encrypt(toSend, Constants.InvPassPhrase, Constants.InvSaltValue, "SHA1",
                                           Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);
                    string encoded = System.Net.WebUtility.UrlEncode(encryptedString_toGenerateToken);
                    // Builds "getuser&token=<encoded>&mid=<id>" against Constants.MainURL, with
                    // the token made the same way as in okBt_Clicked.
                    string tokenString = string.Format("getuser" + "&token={0}&mid={1}", encoded, su.id);
                    var uri = new Uri(Constants.MainURL + tokenString);
                    var getResult = await client.GetAsync(uri);

                    Contact newContact = null;

                    if (getResult.IsSuccessStatusCode)
                    {

                        var content = await getResult.Content.ReadAsStringAsync();
                        newContact = JsonConvert.DeserializeObject<Contact>(content);
                        // The label text comes from su, which was just read from the local file,
                        // not from the server reply.
                        nameLbl.Text = su.fname;
                        emailLbl.Text = su.email != null ? "Email: (" + su.email + ")" : "No email available";
                        phoneLbl.Text = su.phone != null ? "Phone: (" + su.phone + ")" : "No phone number available";
                        occupationLbl.Text = su.ocupation != null ? "Occupation: (" + su.ocupation + ")" : "No occupation available";
                        professionLbl.Text = su.profession != null ? "Profession: (" + su.profession + ")" : "No profession available";
                        scientific_fieldLbl.Text = su.scientific_title != null ? "Scientific title: (" + su.scientific_title + ")" : "No scientific title available";
                    

                    }



                }
            }
            catch
            {

            }

            #endregion

        }
        /// <summary>
        /// Returns true as soon as any of the six share flags is on, and false only when all are
        /// off. It also reads the name key, which has no switch in the grid.
        /// </summary>
        bool CheckForMinInfo()
        {
            if (su.shareDictionary["name"]) return true;
            if (su.shareDictionary["email"]) return true;
            if (su.shareDictionary["phone"]) return true;
            if (su.shareDictionary["occupation"]) return true;
            if (su.shareDictionary["profession"]) return true;
            if (su.shareDictionary["scientific_field"]) return true;

            return false;
        }
        /// <summary>
        /// Blocks on the async storage calls and returns the file text. Any exception, such as a
        /// missing file, yields an empty string instead.
        /// </summary>
        string GetSavedUser(string filename)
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

        /// <summary>
        /// The read runs on the thread pool and ConfigureAwait(false) skips the caller's context.
        /// This lets GetSavedUser block on .Result without needing the UI thread to complete the
        /// read.
        /// </summary>
        public async Task<string> ReadFile(IFile f, string filename)
        {

            return await System.Threading.Tasks.Task.Run(async () =>
            {
                return await f.ReadAllTextAsync();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a new local SavedUser, which shadows the su field, calls dublicateCurrentUser on
        /// it and writes it to the user file. The page's own su is left as it was.
        /// </summary>
        async void ResetUser()
        {
            SavedUser su = new SavedUser();

            su.dublicateCurrentUser();
            var jsonUser = JsonConvert.SerializeObject(su);
            await WriteUserFile(jsonUser);

        }
        /// <summary>
        /// Marks su.setprefs and overwrites the user file with su. Only after the write finishes
        /// does it replace the main page with a FunctionTab inside a NavigationPage.
        /// </summary>
        async void SaveUser()
        {
            su.setprefs = true;
            var jsonUser = JsonConvert.SerializeObject(su);

            await WriteUserFile(jsonUser);

             Application.Current.MainPage = new NavigationPage(new FunctionTab(""))
            {
                BarBackgroundColor = Color.FromHex(Constants.MainBackground),
            };

        }
        /// <summary>
        /// Opens the folder, creating it if needed. ReplaceExisting then recreates the file, so the
        /// new JSON overwrites the previous text instead of being added to it.
        /// </summary>
        public async System.Threading.Tasks.Task WriteUserFile(string toWrite)
        {
            
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe", CreationCollisionOption.OpenIfExists);

            IFile file = await folder.CreateFileAsync("currentuser.txt", CreationCollisionOption.ReplaceExisting);

            await file.WriteAllTextAsync(toWrite);


        }
    }
}
