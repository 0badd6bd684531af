/*
 * Shows the page for a user who is not in an active congress, with a guide text, a button to
 * rescan the badge and links to the privacy policy and help screens. The constructor and
 * OnAppearing both load the saved user as JSON from local storage into the shared su field, and
 * OnAppearing also sends an encrypted token to the server to fetch the user record. Switch toggles
 * keep su.shareDictionary, User.Instance and the six-character sharing flags in step. okBt_Clicked
 * then either posts those flags to the server or saves them locally, and SaveUser writes su back
 * to the file GetSavedUser reads.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PCLStorage;
using Xamarin.Forms;

namespace App1
{
	public class SharingInfoNoCongress : ContentPage
	{
		StackLayout mainLayout;
		Grid infoGrid;
		Label helloLbl, guideLbl, nameLbl, emailLbl, phoneLbl, occupationLbl, professionLbl, scientific_fieldLbl;
		Switch nameS, emailS, phoneS, occupationS, proffesionS, scientificS;
		SavedUser su;
		Button okBt;
		/// <summary>
		/// Working copy of su.shareInfo, one '0' or '1' per field: index 0 name, 1 occupation, 2
		/// profession, 3 scientific field, 4 email, 5 phone.
		/// </summary>
		char[] sharing;
		Image myQRcode;

		Label idLbl;

		StackLayout notMeLayout;

		Image notMeIcon;
		StackLayout notMeInfoLayout;
		Label notMeNameLbl, notMeRestLbl;
		Button findYourSelfBt;

		public SharingInfoNoCongress()
		{
			Title = "Me";
			BackgroundColor = Color.FromHex(Constants.MainBackground);

			// GetSavedUser returns an empty string on any read failure, and the next two lines
			// need su and su.shareInfo to be set.
			string saveduser = GetSavedUser("RalbevoMeetMe/currentuser.txt");
			su = JsonConvert.DeserializeObject<SavedUser>(saveduser);
			// Copied to a char array so switcher_Toggled can flip single positions in place and
			// rebuild the string afterward.
			sharing = su.shareInfo.ToCharArray();
			guideLbl = new Label
			{
				Text = "You can only meet people while there is an active congress you participate in. \n" +
				"If you are registered in any congress please scan your bagde again. \n" +
				"While not in congress you have only access to you previous contacts.",
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			Formatter.LabelFormater(guideLbl, false, "Large");
			guideLbl.TextColor = Color.FromHex(Constants.MainLetterColor);



			notMeIcon = new Image
			{
				Source = ImageSource.FromFile("Images/not_you_icon.png"),
				HeightRequest = 50
			};

			notMeNameLbl = new Label
			{
				Text = "Have you registered to any congress recently?",

			};
			Formatter.LabelFormater(notMeNameLbl, false, "Medium");
			notMeNameLbl.HorizontalTextAlignment = TextAlignment.Center;
			notMeNameLbl.TextColor = Color.FromHex(Constants.MainLetterColor);
			notMeNameLbl.VerticalOptions = LayoutOptions.CenterAndExpand;



			findYourSelfBt = new Button
			{
				Text = "Scan your self again",

			};
			Formatter.ButtonFormater(findYourSelfBt, false, "Medium");
			findYourSelfBt.BackgroundColor = Color.FromHex(Constants.BarColor);
			findYourSelfBt.TextColor = Color.White;
			findYourSelfBt.Clicked += rescan_Clicked;

			BoxView sep0 = new BoxView();
			Formatter.SeparatorFormater(sep0);
			sep0.Color = Color.FromHex(Constants.BarColor);

			// Two equal star columns split the width in half, with the question on the left and
			// the rescan button on the right.
			Grid notMe = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnDefinitions =
												{
													new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)},
													new ColumnDefinition{Width = new GridLength(1, GridUnitType.Star)}
												},
				RowDefinitions =
												{
													new RowDefinition { Height = GridLength.Auto }
												}

			};

			// Children.Add(view, column, row) places each view in the single Auto-height row.
			notMe.Children.Add(notMeNameLbl, 0, 0);
			notMe.Children.Add(findYourSelfBt, 1, 0);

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
					sep0,
					notMeLayout
				}
			};

			Label privacy = new Label{ Text="PRIVACY POLICY" };
			Formatter.LabelFormater(privacy, false, "Small");
			privacy.TextColor = Color.FromHex(Constants.GreyDark);
			privacy.HorizontalOptions = LayoutOptions.CenterAndExpand;
			privacy.VerticalOptions = LayoutOptions.CenterAndExpand;
			var terms = new Label{ Text="HELP" };
			Formatter.LabelFormater(terms, false, "Small");
			terms.TextColor = Color.FromHex(Constants.GreyDark);
			terms.HorizontalOptions = LayoutOptions.CenterAndExpand;
			terms.VerticalOptions = LayoutOptions.CenterAndExpand;

			var tap2 = new TapGestureRecognizer ();
			// The privacy policy opens modally over this page, so closing it returns here.
			tap2.Tapped += async (s, et) => {
				var modalPage = new PrivacyPolicyPage();
				await this.Navigation.PushModalAsync(modalPage);
			};
			privacy.GestureRecognizers.Add(tap2);

			var tap3 = new TapGestureRecognizer ();
			tap3.Tapped += async (s, et) => {
				var modalPage = new HelpCarousel();
				await this.Navigation.PushModalAsync(modalPage);
			};
			terms.GestureRecognizers.Add(tap3);

			var separator = new BoxView 
			{
				WidthRequest = 1,
				HeightRequest = 20,
				Color = Color.FromHex(Constants.GreySoft),
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};


			// The star, Auto and star columns give the links two equal halves with the thin
			// separator centred between them.
			Grid privacyTermsGrid = new Grid
			{
				Padding = new Thickness (0, 5, 0, 5),
				BackgroundColor = Color.FromHex("f0f0f0"),

				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Center,
				RowDefinitions = {
					new RowDefinition{ Height = GridLength.Auto },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }

				}
			};
			var sep3 = new BoxView();
			Formatter.SeparatorFormater(sep3);
			sep3.Color = Color.Black;


			// These overloads take left, right, top and bottom, so each view spans one column of
			// row 0.
			privacyTermsGrid.Children.Add(privacy, 0, 1, 0, 1);
			privacyTermsGrid.Children.Add(separator, 1, 2, 0, 1);
			privacyTermsGrid.Children.Add(terms, 2, 3, 0, 1);

			mainLayout = new StackLayout
			{
				Padding = new Thickness(10, 10, 10, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Children = {
					guideLbl,
					notMe,
					privacyTermsGrid
				}
			};


			// Wrapping the content in a ScrollView lets the long guide text scroll on small
			// screens.
			ScrollView content = new ScrollView();
			content.Content = mainLayout;
			Content = content;

		}

		/// <summary>
		/// Asks for confirmation first, because setting MainPage replaces the whole navigation
		/// stack with the scan page.
		/// </summary>
		async void rescan_Clicked(object sender, EventArgs e)
		{
			bool response = await DisplayAlert("Warning", "Are you sure you want to rescan your badge?", "YES", "CANCEL");
			if(response)
			{
				App.Current.MainPage = new NavigationPage(new CustomScanPage()){ BarBackgroundColor = Color.FromHex (Constants.BarColor)};
			}
		}


		/// <summary>
		/// Only users with crmcontact set send their preferences to the server, and they must share
		/// at least one field. Everyone else goes straight to SaveUser.
		/// </summary>
		async void okBt_Clicked(object sender, EventArgs e)
		{

			if(su.crmcontact)
			{
				if(CheckForMinInfo())
				{
					HttpClient client = new HttpClient ();
					try
					{
						using (client)
						{
							client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");

							// The token's plain text is the user id and the current UTC time in
							// the sortable "s" pattern, for example id 42 gives
							// "42,yyyy-MM-ddTHH:mm:ss", so the server can judge the token's age.
							var toSend = su.id + "," + DateTime.UtcNow.ToString ("s");
							var token = DependencyService.Get<EncryptionInterface> (DependencyFetchTarget.GlobalInstance).
							                             Encrypt (toSend, Constants.InvPassPhrase, Constants.InvSaltValue, "", Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);
							// The encrypted token goes into the query string, so it is URL-escaped
							// first.
							var encoded = System.Net.WebUtility.UrlEncode (token);

							// shareInfo is sent as it stands, for example "100010" for name and
							// email shared.
							var tokenString = string.Format ("prefs&token={0}&info={1}", encoded, su.shareInfo);
							HttpResponseMessage postResult = await client.PostAsync(Constants.MainURL+tokenString, null);
							// The reply text tells whether the server stored the preferences.
							string reply = await postResult.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
							// The request is repeated for as long as the reply body is exactly
							// "error", with no limit on attempts. A non-success status throws from
							// EnsureSuccessStatusCode and ends in the catch block.
							while (reply.Equals("error")) 
							{
								postResult = await client.PostAsync (Constants.MainURL + tokenString, null);
								reply = await postResult.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
							}	
							// Both the bare reply and the CRLF-terminated reply count as an
							// expired token, which points to a device clock out of step with the
							// server.
							if (reply.Equals("token expired!") || reply.Equals("token expired!\r\n"))
								await DisplayAlert("Warning", "There was a error in the communication with the server.\nPlease check your device date and time and try again.", "OK");
							else
								SaveUser ();
						}
					}
					catch 
					{
						// Any exception in the request, including a non-success status, is
						// reported as a network error and nothing is saved.
						client.Dispose ();
						await DisplayAlert ("Network error", "Please check your network connection and try again", "OK");
					}
				}
				else 
				{
					await DisplayAlert("Warning", "You must select at least one information field to share with your contacts!", "OK");
				}
			}

			else
			{
				SaveUser ();
			}



		}


		/// <summary>
		/// Each switch is matched by reference and sets the same key in User.Instance and in su,
		/// plus its index in sharing. For example, with "100000", turning on phoneS sets index 5
		/// and gives "100001".
		/// </summary>
		void switcher_Toggled(object sender, ToggledEventArgs e)
		{ 
			if (sender.Equals(nameS))
			{
				User.Instance.shareDictionary ["name"] = e.Value;
				su.shareDictionary ["name"] = e.Value;
				if (e.Value)
					sharing [0] = '1';
				else
					sharing [0] = '0';
			}
			else if (sender.Equals(emailS))
			{
				User.Instance.shareDictionary ["email"] = e.Value;
				su.shareDictionary ["email"] = e.Value;
				if (e.Value)
					sharing [4] = '1';
				else
					sharing [4] = '0';
			}
			else if (sender.Equals(phoneS))  
			{
				User.Instance.shareDictionary ["phone"] = e.Value;
				su.shareDictionary ["phone"] = e.Value;
				if (e.Value)
					sharing [5] = '1';
				else
					sharing [5] = '0';
			}
			else  if (sender.Equals(occupationS))
			{
				User.Instance.shareDictionary ["occupation"] = e.Value;
				su.shareDictionary ["occupation"]   = e.Value;
				if (e.Value)
					sharing [1] = '1';
				else
					sharing [1] = '0';
			}
			else if (sender.Equals(proffesionS))
			{
				User.Instance.shareDictionary ["profession"] = e.Value;
				su.shareDictionary ["profession"] = e.Value;
				if (e.Value)
					sharing [2] = '1';
				else
					sharing [2] = '0';
			}
			else if (sender.Equals(scientificS))
			{
				User.Instance.shareDictionary ["scientific_field"] = e.Value;
				su.shareDictionary ["scientific_field"] = e.Value;
				if (e.Value)
					sharing [3] = '1';
				else
					sharing [3] = '0';
			}
			// Rebuilt after every toggle so su.shareInfo always matches the array okBt_Clicked and
			// SaveUser read.
			su.shareInfo = new string(sharing);

		}

		/// <summary>
		/// Reloads su from the file each time the page appears, so a user saved elsewhere is picked
		/// up before the server is asked.
		/// </summary>
		protected override async void OnAppearing()
		{
			base.OnAppearing();
			string saveduser = GetSavedUser("RalbevoMeetMe/currentuser.txt");
			su = JsonConvert.DeserializeObject<SavedUser>(saveduser);

			HttpClient client = new HttpClient();
			// Any failure in the refresh is swallowed, and the page stays as the constructor built
			// it.
			try
			{
				using (client)
				{
					client.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:10.0) Gecko/20100101 Firefox/10.0");
					// Unlike the preferences token, this one also carries validationPin between
					// the id and the timestamp.
					var toSend = su.id + "," + su.validationPin + "," + DateTime.UtcNow.ToString("s");
					var token = DependencyService.Get<EncryptionInterface>(DependencyFetchTarget.GlobalInstance).
															 Encrypt(toSend, Constants.InvPassPhrase, Constants.InvSaltValue, "", Constants.PasswordIterations, Constants.InitVector, Constants.KeySize);
					var encoded = System.Net.WebUtility.UrlEncode(token);

					var tokenString = string.Format("getuser&token={0}&mid={1}", encoded, su.id);
					Uri uri = new Uri(Constants.MainURL + tokenString);
					HttpResponseMessage response = await client.GetAsync(uri);
					Contact updatedMe = null;
					// On a non-success status nothing on the page is changed.
					if (response.IsSuccessStatusCode)
					{
						string responseBody = await response.Content.ReadAsStringAsync();
						updatedMe = JsonConvert.DeserializeObject<Contact>(responseBody);

						// The labels are filled from the locally saved user fields.
						nameLbl.Text = su.fname;

						emailLbl.Text = "Email: ("+su.email+")";
						phoneLbl.Text = "Phone: ("+su.phone+")";
						occupationLbl.Text = "Occupation: ("+su.ocupation+")";
						professionLbl.Text =  "Profession: ("+su.profession+")";
						scientific_fieldLbl.Text = "Scientific title: ("+su.scientific_title+")";

					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Returns true as soon as any of the six share flags is set. The dictionary must hold all
		/// six keys, or the indexer throws KeyNotFoundException.
		/// </summary>
		bool CheckForMinInfo()
		{
			if (su.shareDictionary["name"])
				return true;
			if (su.shareDictionary["email"])
				return true;
			if (su.shareDictionary["phone"])
				return true;
			if (su.shareDictionary["occupation"])
				return true;
			if (su.shareDictionary["profession"])
				return true;
			if (su.shareDictionary["scientific_field"])
				return true;
			return false;
		}

		/// <summary>
		/// Blocks on the async file calls with .Result so the constructor can use the text at once.
		/// A missing file or any read error gives an empty string.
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
		/// ConfigureAwait(false) lets the continuation finish off the calling thread. GetSavedUser
		/// blocks that thread with .Result, so the read must not need it to complete.
		/// </summary>
		public async Task<string> ReadFile(IFile f, string filename)
		{
			string res = await Task.Run(() => f.ReadAllTextAsync()).ConfigureAwait(false);

			return res;
		}



		/// <summary>
		/// Marks the preferences as set, saves them, then makes the function tabs the new root
		/// page. Callers do not wait for this, because it is async void.
		/// </summary>
		async void SaveUser()
		{
			su.setprefs = true;
			var jsonUser = JsonConvert.SerializeObject (su);
			await WriteUserFile (jsonUser);

			App.Current.MainPage = new NavigationPage(new FunctionTab(""))
			{ BarBackgroundColor = Color.FromHex (Constants.BarColor) };
		}

		/// <summary>
		/// Creates the folder if it is missing and replaces the whole file, at the same path
		/// GetSavedUser reads.
		/// </summary>
		public async Task WriteUserFile(string toWrite)
		{
			IFolder rootFolder = FileSystem.Current.LocalStorage;
			IFolder folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe", CreationCollisionOption.OpenIfExists);
			IFile file = await folder.CreateFileAsync("currentuser.txt", CreationCollisionOption.ReplaceExisting);
			await file.WriteAllTextAsync(toWrite);

		}


	}
}
