/*
 * Lets a user identify themselves by scanning a numeric badge barcode, sends a login request
 * carrying an encrypted token built from that number, and on success stores the returned profile
 * locally before switching to NotInCongressTab. The constructor builds the whole UI and wires the
 * scan handler. The shared User.Instance.validationPin acts as a gate: only while it equals "0" is
 * a scan result processed, so results that queue up during processing are dropped. Scanning starts
 * in OnAppearing and stops in OnDisappearing. SaveUser hands the JSON to WriteUserFile, which
 * reads the file back through PCLRead and ReadFile for a debug log. Each failure path either
 * restarts scanning on this page or asks the user to choose between a fresh CustomScanPage and the
 * contact list.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Newtonsoft.Json;
using ZXing.Net.Mobile.Forms;
using System.Threading.Tasks;
using PCLStorage;

namespace App1
{
	/// <summary>
	/// Scan page whose constructor builds the layout and attaches every event handler; the
	/// remaining methods save and read the profile file.
	/// </summary>
	public class CustomScanPage : ContentPage
	{
		/// <summary>
		/// Shared by the autofocus timer, the scan handler, the flash button and the appearing and
		/// disappearing overrides.
		/// </summary>
		ZXingScannerView zxing;
		ZXingDefaultOverlay overlay;
		Label noBagdeLbl;
		Label guideLbl;
		/// <summary>
		/// Set from the barcode in the scan handler and later copied into the saved profile's id by
		/// SaveUser.
		/// </summary>
		long userid;

		public CustomScanPage()
		{
			// Every rescan path builds a new CustomScanPage, so this reset is what re-arms the
			// scan handler on a fresh page.
			User.Instance.validationPin = "0";
			this.BackgroundColor = Color.FromHex(Constants.MainBackground);

			// The heading "Scan YOUR badge" is split into three labels so the middle word can use
			// BarColor.
			var stack1 = new StackLayout
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				Orientation = StackOrientation.Horizontal,
			};

			guideLbl = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.FromHex(Constants.MainLetterColor),
				Text = "Scan "
			};

			Formatter.LabelFormater(guideLbl, false, "Large");

			var guideLbl3 = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.FromHex(Constants.BarColor),
				Text = "YOUR "
			};

			Formatter.LabelFormater(guideLbl3, false, "Large");

			var guideLbl2 = new Label
			{
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				TextColor = Color.FromHex(Constants.MainLetterColor),
				Text = "badge "
			};

			Formatter.LabelFormater(guideLbl2, false, "Large");

			stack1.Children.Add(guideLbl);
			stack1.Children.Add(guideLbl3);
			stack1.Children.Add(guideLbl2);
		
			zxing = new ZXingScannerView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};

			// TimeSpan(days, hours, minutes, seconds, milliseconds) with these values gives 1.5
			// seconds.
			System.TimeSpan interval = new System.TimeSpan(0, 0, 0, 1, 500);
			// Returning true keeps the timer repeating; it asks for autofocus only while the view
			// is scanning.
			Device.StartTimer(interval, () =>
			{
				if (zxing.IsScanning)
					zxing.AutoFocus();

				return true;
			});


			// The work is marshalled to the main thread because it shows alerts and replaces the
			// main page.
			zxing.OnScanResult += (result) =>
				Device.BeginInvokeOnMainThread(async() =>
				{

					// Two vibrations 300 ms apart signal that a code was read.
					DependencyService.Get<VibrationInterface>().Vibration();
					await Task.Delay(300);
					DependencyService.Get<VibrationInterface>().Vibration();

					// Stopping analysis before any network work keeps the camera from producing
					// more results while the request is in flight.
					zxing.IsAnalyzing = false;
					zxing.IsScanning = false;
					string scanResult = result.Text;

					// Once the pin has been replaced by CreatePin's value, later results are
					// ignored until a path sets it back to "0".
					if(User.Instance.validationPin.Equals("0")){

						// create a pin for user
						User.Instance.validationPin = User.CreatePin();

						HttpClient client = new HttpClient();

						try
						{

							// The using disposes the client when the block ends. Exceptions that
							// the filtered inner catch does not take, such as HTTP failures, reach
							// the outer catch.
							using (client)
							{
								try
								{

									// first thing to do, encrypt user id that is on the barcode

									User.id = Convert.ToInt64(scanResult);
									// Convert.ToInt64 throws FormatException for a non-numeric
									// barcode and OverflowException for digits beyond the long
									// range; the catch below handles both.
									userid = Convert.ToInt64(scanResult);
									client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");

									// The plaintext is the badge number, a comma and the current
									// UTC time in the sortable "s" pattern; for example, a badge
									// reading 42 becomes "42," followed by that timestamp.
									string toSend = scanResult + "," + DateTime.UtcNow.ToString("s");

									// Keys, salt, iterations, IV and key size all come from
									// Constants. The empty fourth argument is passed through
									// unchanged to the platform implementation.
									var encryptedToken = DependencyService.Get<EncryptionInterface>().Encrypt(toSend, Constants.InvPassPhrase, Constants.InvSaltValue,"", Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);

									// URL-encoding keeps characters of the encrypted text that are
									// reserved in a query string from breaking the URL.
									string encoded = System.Net.WebUtility.UrlEncode(encryptedToken);
									string tokenString = string.Format("login&token={0}", encoded);

									// The token travels only in the URL; the POST itself has no
									// body.
									var postResult = await client.PostAsync(Constants.MainURL + tokenString, null);

									var resultContent = await postResult.Content.ReadAsStringAsync();

									// Server replies are matched as exact strings, with or without
									// a trailing CRLF. Any other reply is treated as a JSON
									// profile.
									if (resultContent.Equals ("not found") || resultContent.Equals("not found\r\n")) {
										// DisplayAlert returns true for the accept button
										// ("Rescan") and false for "View List".
										var res = await DisplayAlert("Badge Error", "This id is not registered in our database. \n Please scan the correct badge or just view your saved contacts", "Rescan", "View List");

										if (res == true)
										{
											// Rescan replaces the main page with a new instance
											// instead of restarting this view, so its constructor
											// resets the pin.
											Application.Current.MainPage = new NavigationPage(new CustomScanPage()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};
										}
										else
										{
											Application.Current.MainPage = new NavigationPage(new NotInCongressTab()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};

										}

									} else if (resultContent.Equals ("no active congress") || resultContent.Equals("no active congress\r\n")) {
										// Handled in the same way as the not-found reply, with
										// different wording.
										var res = await DisplayAlert("Warning", "There is no active congress where the current badge is registered.\nPlease scan the correct badge and try again or view your contact list", "Rescan", "View List");

										if (res == true)
										{
											Application.Current.MainPage = new NavigationPage(new CustomScanPage()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};
										}
										else
										{
											Application.Current.MainPage = new NavigationPage(new NotInCongressTab()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};

										}

									} else if (resultContent.Equals("token expired!") ||resultContent.Equals("token expired!\r\n")){

										// The pin is reset and scanning restarted, so the badge can
										// be scanned again as the alert asks.
										await DisplayAlert ("Warning", "There was a error in the communication with the server.\nPlease check your device date and time and try to scan your badge again.", "OK");
										User.Instance.validationPin = "0";
										zxing.IsAnalyzing = true;
										zxing.IsScanning = true;

									} else {

										// result from server is a json with user data - save user data in storage

										Contact currentUser = JsonConvert.DeserializeObject<Contact> (resultContent);

										//set current user data for using at a moment on the user
										if (currentUser.contactid != 0)
										{
											// A contactid of 0 after deserializing means the user
											// is unknown. Otherwise the profile fields are copied
											// into the shared User instance for use during the
											// session.
											User.Instance.fname = currentUser.fname;
											User.Instance.phone = currentUser.phone;
											User.Instance.email = currentUser.email;
											User.Instance.ocupation = currentUser.occupation;
											User.Instance.profession = currentUser.profession;
											User.Instance.scientific_title = currentUser.scientific_title;
											// Same value that SaveUser writes as shareInfo in the
											// stored profile.
											User.Instance.sharedInfo = "111111";
											User.Instance.crmcontact = currentUser.crmcontact;
											User.Instance.noprefs = currentUser.noprefs;

											// Only after the welcome alert is closed does SaveUser
											// write the file and leave this page.
											await DisplayAlert("Welcome", "Welcome to meet me "+ currentUser.fname + "! Let's start meeting people!", "OK");

											// SAVING USER DATA TO FILE
											await SaveUser(currentUser.crmcontact,currentUser.noprefs);
										}
										// if user not exist
										else {
											// A profile with contactid 0 gets the same choice as
											// the not-found reply.
											var res = await DisplayAlert("Badge Error", "This id is not registered in our database. \n Please scan the correct badge or just view your saved contacts", "Rescan", "View List");

											if (res == true)
											{
												Application.Current.MainPage = new NavigationPage(new CustomScanPage()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};
											}
											else
											{
												Application.Current.MainPage = new NavigationPage(new NotInCongressTab()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};

											}
										}


									}
								}

								// catch when QR code barcode is not a NUMBER, or too long for one
								catch (Exception ex) when (ex is FormatException || ex is OverflowException)
								{
									// Reached before any request is sent, because the conversion
									// is the first step in the try.
									var res = await DisplayAlert("Warning!", "This is not a valid badge. \n\nPlease scan the correct badge or contact our secretary for more information.", "Rescan", "View List");

									if (res == true)
									{
										Application.Current.MainPage = new NavigationPage(new CustomScanPage()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};
									}
									else
									{
										Application.Current.MainPage = new NavigationPage(new NotInCongressTab()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};

									} 
								} 
							}
						} 
						catch (Exception ex)
						{
							// Besides connectivity failures, this catch also receives JSON errors
							// from an unrecognised reply and exceptions from SaveUser, all shown
							// as a network error.
							client.Dispose();

							// just to do if user do not have network connectivity 
							// if the app has network it will never show up

							await DisplayAlert("Network error", "Please check your network connection and try again", "OK");

							// Scanning again is how the user tries again.
							User.Instance.validationPin = "0";
							// Turning scanning back on with the pin at "0" lets the next scan
							// start the whole login again.
							zxing.IsAnalyzing = true;
							zxing.IsScanning = true;
						}
					}
				});


			// Initialize ZXing scanner with custom overlay.
			overlay = new ZXingDefaultOverlay
			{
				TopText = "Hold your phone up to the barcode",
				BottomText = "Scanning will happen automatically",
				ShowFlashButton = zxing.HasTorch,
			};

			// The flash button is shown only when the device reports a torch; each tap flips its
			// state.
			overlay.FlashButtonClicked += (sender, e) =>
				{
					zxing.IsTorchOn = !zxing.IsTorchOn;
				};

			// Both children share the single cell, so the overlay is drawn on top of the camera
			// view.
			var grid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
			};

			grid.Children.Add(zxing);
			grid.Children.Add(overlay);
			grid.IsVisible = true;
			// to work section

			var workSection = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.White,
				Padding = new Thickness(10, 10, 10, 10),
				Margin = new Thickness(30, 30, 30, 30)
			};

			workSection.Children.Add(grid);
			workSection.IsVisible = true;

			var reload = new Label
			{
				Text = "Refresh",
			};

			Formatter.LabelFormater(reload, false, "Medium");

			reload.HorizontalOptions = LayoutOptions.CenterAndExpand;

			var tap3 = new TapGestureRecognizer();
			// Refresh rebuilds the page from scratch, which also resets the pin and the scanner.
			tap3.Tapped += (s, e) => { Application.Current.MainPage = new NavigationPage(new CustomScanPage()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};};
			reload.GestureRecognizers.Add(tap3);

			noBagdeLbl = new Label
			{
				Text = "I don't have a bagde. \nWhat can I do?"

			};

			Formatter.LabelFormater(noBagdeLbl, false, "Medium");

			noBagdeLbl.HorizontalTextAlignment = TextAlignment.Center;
			noBagdeLbl.HorizontalOptions = LayoutOptions.CenterAndExpand;

			var tap2 = new TapGestureRecognizer();
			tap2.Tapped += async (s, e) => {

				// Unlike the other "View List" choices, this one opens
				// FunctionTab("NotInCongress") rather than NotInCongressTab.
				var res = await DisplayAlert("Tip!", "If you have no badge please contact our secretary.\n\nYou can still see you contacts.", "Rescan", "View List");

				if (res == true)
				{
					Application.Current.MainPage = new NavigationPage(new CustomScanPage()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};
				}
				else
				{
					Application.Current.MainPage = new NavigationPage(new FunctionTab("NotInCongress")){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};

				}
			};

			noBagdeLbl.GestureRecognizers.Add(tap2);


			var logo = new BoxView();
			Formatter.SeparatorFormater(logo);
			logo.Color = Color.FromHex(Constants.BarColor);

	
			var stackLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			stackLayout.Children.Add(logo);
			stackLayout.Children.Add(noBagdeLbl);

			var privacyPolicyTap = new Label
			{

				Text = "PRIVACY POLICY"

			};

			Formatter.LabelFormater(privacyPolicyTap, false, "Small");

			privacyPolicyTap.TextColor = Color.FromHex(Constants.GreyDark);
			privacyPolicyTap.HorizontalOptions = LayoutOptions.CenterAndExpand;
			privacyPolicyTap.VerticalOptions = LayoutOptions.CenterAndExpand;

			var tap4 = new TapGestureRecognizer();

			// Privacy policy and help open as modal pages on top of this page, leaving the main
			// page in place.
			tap4.Tapped += async (s, e) => {
				var modalPage = new PrivacyPolicyPage();
				await Navigation.PushModalAsync(modalPage);
			};

			privacyPolicyTap.GestureRecognizers.Add(tap4);


			var helpTap = new Label
			{

				Text = "HELP"

			};

			Formatter.LabelFormater(helpTap, false, "Small");

			helpTap.TextColor = Color.FromHex(Constants.GreyDark);
			helpTap.HorizontalOptions = LayoutOptions.CenterAndExpand;
			helpTap.VerticalOptions = LayoutOptions.CenterAndExpand;

			var tap5 = new TapGestureRecognizer();

			tap5.Tapped += async (s, e) => {
				var modalPage = new HelpCarousel();
				await Navigation.PushModalAsync(modalPage);
			};

			helpTap.GestureRecognizers.Add(tap5);


			var sepLabel = new BoxView
			{
				WidthRequest = 1,
				HeightRequest = 20,
				Color = Color.FromHex(Constants.GreySoft),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};

			// Two star columns around an auto column keep the separator centred between
			// equal-width links. Only row 0 is used.
			var privacyPolicyGrid = new Grid
			{
				Padding = new Thickness(0, 5, 0, 5),
				BackgroundColor = Color.FromHex("f0f0f0"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,

				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
					new ColumnDefinition  { Width = GridLength.Auto },
					new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }
				}
			};

			var topLogo = new BoxView();
			Formatter.SeparatorFormater(topLogo);
			topLogo.Color = Color.Black;

			// Children.Add(view, left, right, top, bottom) uses exclusive right and bottom edges,
			// so each view fills exactly one cell of row 0.
			privacyPolicyGrid.Children.Add(privacyPolicyTap, 0, 1, 0, 1);
			privacyPolicyGrid.Children.Add (sepLabel, 1, 2, 0, 1);
			privacyPolicyGrid.Children.Add(helpTap, 2, 3, 0, 1);

			var outerStack = new StackLayout
			{
				BackgroundColor = Color.FromHex(Constants.MainBackground),
				Padding = new Thickness(10, 10, 10, 2)
			};

			// Children are stacked top to bottom in the order they are added.
			outerStack.Children.Add(stack1);
			outerStack.Children.Add(workSection);
			outerStack.Children.Add(reload);
			outerStack.Children.Add(stackLayout);
			outerStack.Children.Add(privacyPolicyGrid);

			// scroll view where all the content will be
			var scrollContainer = new ScrollView();
			scrollContainer.Content = outerStack;

			Content = scrollContainer;
		}

		/// <summary>
		/// Builds a SavedUser from the current session, marks it scanned, validated and confirmed
		/// with all six share keys on, then serializes, writes and navigates. crm and prefs carry
		/// the server's crmcontact and noprefs values.
		/// </summary>
		private async Task SaveUser(bool crm, bool prefs){
			// The in-memory flag is set before the file is written, so it is already true if the
			// write throws.
			User.Instance.scanned = true;

			// USING OBJECT TO SAVE IN FILE TO KEEP OTHERS PROPERTIES SUCH AS ALREADY SEE ETC ETC
			SavedUser su = new SavedUser();

			// duplicate from current user object 
			su.dublicateCurrentUser();

			// modify survived properties
			su.id = userid;
			// These flags and the id are set after the copy from the current user, so they
			// override whatever it set.
			su.scanned = true;
			su.validated = true;
			su.confirmed = true;
			su.shareInfo = "111111";
			// sharing by default - use this stuff in profile
			su.shareDictionary["name"] = true;
			su.shareDictionary["email"] = true;
			su.shareDictionary["phone"] = true;
			su.shareDictionary["occupation"] = true;
			su.shareDictionary["profession"] = true;
			su.shareDictionary["scientific_field"] = true;

			// save crm and prefs
			su.crmcontact = crm;
			su.noprefs = prefs;

			var jsonUser = JsonConvert.SerializeObject (su);

			await WriteUserFile(jsonUser);

			// Navigation waits for the write to finish. If the write throws, the exception
			// propagates to the scan handler instead.
			Application.Current.MainPage = new NavigationPage(new NotInCongressTab()){ BarBackgroundColor = Color.FromHex(Constants.MainBackground)};


		}

		/// <summary>
		/// Writes the JSON profile to RalbevoMeetMe/currentuser.txt in local storage, replacing any
		/// earlier file, then reads it back and logs the result.
		/// </summary>
		public async Task WriteUserFile(string toWrite)	{
			// TO SAVE USER WE COULD JUST WRITE, READ AND CREATE A TEXTFILE WITH USER PARSED AS JSON
			IFolder rootFolder = FileSystem.Current.LocalStorage;
			// OpenIfExists reuses the folder. ReplaceExisting overwrites the file, so only the
			// latest profile is kept.
			IFolder folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe", CreationCollisionOption.OpenIfExists);
			IFile file = await folder.CreateFileAsync("currentuser.txt", CreationCollisionOption.ReplaceExisting);
			await file.WriteAllTextAsync (toWrite);

			// The read-back is used only for the debug log; its result does not affect the save.
			String flres = PCLRead("RalbevoMeetMe/currentuser.txt");
			System.Diagnostics.Debug.WriteLine("File result " + flres);

		}

		/// <summary>
		/// Blocks on the async calls with .Result. Any exception, including a missing file, yields
		/// an empty string rather than an error. The filename is a path relative to local storage.
		/// </summary>
		public string PCLRead(string filename) {
			IFolder rootFolder = FileSystem.Current.LocalStorage;
			try {
				IFile file = rootFolder.GetFileAsync(filename).Result;
				return ReadFile(file, filename).Result;

			} catch {
				return string.Empty;
			}

		}

		public async Task<String> ReadFile(IFile f, string filename) {
			// ConfigureAwait(false) lets the continuation run off the calling context, which
			// PCLRead is blocking with .Result.
			var res = await Task.Run(() => f.ReadAllTextAsync()).ConfigureAwait(false);
			return res;

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			// The camera runs only while the page is visible.
			zxing.IsScanning = true;
		}

		protected override void OnDisappearing()
		{
			// Scanning stops before the base call as the page goes away.
			zxing.IsScanning = false;
			base.OnDisappearing();
		}
	}


}
