/*
 * Builds a page that lists the user's saved conferences, each as a tappable header that expands a
 * panel of the acquaintances recorded for that conference. OnAppearing reloads conferences and
 * acquaintances from DataHandler each time the page is shown and rebuilds the whole layout, while
 * MyAcqsList builds each panel's rows and their tap handlers. Rows can be multi-selected; the
 * selection lives in three parallel lists shared by every panel, and the add and delete handlers
 * act on that whole selection when it holds more than one contact. A deletion removes contacts
 * from the in-memory list and rewrites the contacts.txt file through PCLStorage, and adding hands
 * a contact to a platform service through DependencyService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZXing;
using PCLStorage;

namespace App1
{
    public class ListPage : ContentPage
    {
        List<Meeting> meetings;
        List<Conference> conferences;
        /// <summary>
        /// Every acquaintance loaded in OnAppearing, across all conferences; the delete handlers
        /// remove from it and serialize all of it back to disk, so it must hold the full set and
        /// not just one conference's contacts.
        /// </summary>
        List<Contact> acquaintances;
        StackLayout mainLayout;
        /// <summary>
        /// Set by ConfAcqsList to the list view it built most recently; being static, it is shared
        /// by all ListPage instances.
        /// </summary>
        public static ListView myListView;
		/// <summary>
		/// Parallel selection lists: MyAcqsList adds or removes a contact, its row layout and its
		/// separator together, and the lists are shared by all conference panels on the page.
		/// </summary>
		List<Contact> selectedConts;
        List<StackLayout> selectedLayouts;
        List<BoxView> selectedSeps;

        /// <summary>
        /// Builds an initial header-and-panel layout before acquaintances has been loaded;
        /// OnAppearing later clears mainLayout and rebuilds it with real data.
        /// </summary>
        public ListPage()
        {
            Title = "List";
            selectedConts = new List<Contact>();
            selectedLayouts = new List<StackLayout>();
            selectedSeps = new List<BoxView>();
            BackgroundColor = Color.FromHex(Constants.MainBackground);

            DataHandler dH = new DataHandler();
            this.conferences = dH.GetMyConferences();
            // Reverses in place the order returned by DataHandler, so the last conference returned
            // is listed first.
            conferences.Reverse();
            mainLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 10,
                Padding = new Thickness(10, 10, 10, 10)
            };

            foreach (Conference con in this.conferences)
            {
                Label lbl = new Label
                {
                    Text = con.congname,
                };
                Formatter.LabelFormater(lbl, false, "Medium");
                lbl.TextColor = Color.FromHex(Constants.MainLetterColor);
                StackLayout lblLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                BoxView sep = new BoxView();
                Formatter.SeparatorFormater(sep);

                lblLayout.Children.Add(lbl);
                lblLayout.Children.Add(sep);

                StackLayout itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                var arrowDownImage = new Image
                {
                    Source = ImageSource.FromFile("Images/down_arrow_white.png"),
                    HeightRequest = 35,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };

                itemLayout.Children.Add(lblLayout);
                itemLayout.Children.Add(arrowDownImage);

                mainLayout.Children.Add(itemLayout);

                // acquaintances is still null at this point, so GetAcquaintancesInfo returns an
                // empty list and the panel gets no contact rows.
                List<Contact> confContacts = GetAcquaintancesInfo(con.congressid, acquaintances);
                StackLayout curList = MyAcqsList(confContacts);

                mainLayout.Children.Add(curList);

                // In the constructor every panel starts collapsed; OnAppearing expands the first
                // one instead.
                curList.IsVisible = false;

                //Toggle info list
                TapGestureRecognizer lblTappedGesture = new TapGestureRecognizer();
                // Each handler captures its own curList, so tapping a header toggles only the
                // panel added right after it.
                lblTappedGesture.Tapped += (s, e) =>
                {
                    if (curList.IsVisible)
                    {
                        curList.IsVisible = false;
                    }
                    else
                    {
                        curList.IsVisible = true;
                    }
                };

                // The recognizer sits on the whole header row, so tapping the arrow image toggles
                // the panel as well as tapping the name.
                itemLayout.GestureRecognizers.Add(lblTappedGesture);

            }


            var myScroll = new ScrollView();
            myScroll.Content = mainLayout;
            Content = myScroll;
        }

        /// <summary>
        /// Runs each time the page is shown: it discards any selection and rebuilds every header
        /// and panel from freshly loaded data, so selection marks and hidden rows do not carry over
        /// to the next showing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The old rows are about to be thrown away, so clearing here keeps the selection lists
            // from holding contacts and layouts that are no longer on screen.
            selectedConts.Clear();
            selectedLayouts.Clear();
            selectedSeps.Clear();
            DataHandler dH = new DataHandler();
            this.conferences = dH.GetMyConferences();
            conferences.Reverse();

            this.acquaintances = dH.GetMyAcquaintances();

            // Clearing also drops the footer added on the previous pass; it is added again at the
            // end of this method.
            mainLayout.Children.Clear();
            bool first = true;
            foreach (Conference con in this.conferences)
            {
                Label lbl = new Label
                {
                    Text = con.congname,
                };
                Formatter.LabelFormater(lbl, false, "Medium");
                lbl.TextColor = Color.FromHex(Constants.MainLetterColor);
                StackLayout lblLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                };
                BoxView sep = new BoxView();
                Formatter.SeparatorFormater(sep);

                lblLayout.Children.Add(lbl);
                lblLayout.Children.Add(sep);

                StackLayout itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                };
                var arrowDownImage = new Image
                {
                    Source = ImageSource.FromFile("Images/down_arrow_white.png"),
                    HeightRequest = 35,
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };

                itemLayout.Children.Add(lblLayout);
                itemLayout.Children.Add(arrowDownImage);

                mainLayout.Children.Add(itemLayout);

                List<Contact> confContacts = GetAcquaintancesInfo(con.congressid, acquaintances);
                StackLayout curList = MyAcqsList(confContacts);

                mainLayout.Children.Add(curList);

                // Only the first conference in the reversed order starts expanded; with three
                // conferences, the first listed panel opens and the other two stay collapsed until
                // their headers are tapped.
                if (first)
                {
                    curList.IsVisible = true;
                    first = false;
                }
                else
                {
                    curList.IsVisible = false;
                }

                //Toggle info list
                TapGestureRecognizer lblTappedGesture = new TapGestureRecognizer();
                lblTappedGesture.Tapped += (s, e) =>
                {
                    if (curList.IsVisible)
                    {
                        curList.IsVisible = false;
                    }
                    else
                    {
                        curList.IsVisible = true;
                    }
                };

                itemLayout.GestureRecognizers.Add(lblTappedGesture);

            }

            // Footer with two tappable labels, each opening a modal page, divided by a thin
            // vertical bar.
            Label footerlbl = new Label
			{
				Text = "PRIVACY POLICY",
			};
            Formatter.LabelFormater(footerlbl, false, "Small");
            footerlbl.TextColor = Color.FromHex(Constants.GreyDark);
            footerlbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            footerlbl.VerticalOptions = LayoutOptions.CenterAndExpand;

			TapGestureRecognizer footerTappedGesture = new TapGestureRecognizer();

			footerTappedGesture.Tapped += async (s, e) =>
			{
				var modalPage = new PrivacyPolicyPage() ;
				await Navigation.PushModalAsync(modalPage);
			};
			footerlbl.GestureRecognizers.Add(footerTappedGesture);

			Label helplbl = new Label
            {
                Text = "HELP",
            };
            Formatter.LabelFormater(helplbl, false, "Small");
            helplbl.TextColor = Color.FromHex(Constants.GreyDark);
            helplbl.HorizontalOptions = LayoutOptions.CenterAndExpand;
            helplbl.VerticalOptions = LayoutOptions.CenterAndExpand;

            TapGestureRecognizer helplblTappedGesture = new TapGestureRecognizer();

            helplblTappedGesture.Tapped += async (s, e) =>
            {
                var modalPage = new HelpCarousel();
                await Navigation.PushModalAsync(modalPage);
            };
            helplbl.GestureRecognizers.Add(helplblTappedGesture);

            BoxView separator = new BoxView
			{
				WidthRequest = 1,
				HeightRequest = 20,
				Color = Color.FromHex(Constants.GreySoft),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
			};

			// Three columns: the outer star columns share the leftover width equally and the
			// middle auto column is only as wide as the one-unit separator, which centres the
			// divider between the two labels.
			Grid footerGridLayout = new Grid
			{
				Padding = new Thickness(0, 5, 0, 5),
				BackgroundColor = Color.FromHex("f0f0f0"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.End
			};
			footerGridLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto  });
            footerGridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            footerGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            footerGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto});
            footerGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            BoxView topSepLine = new BoxView();
            Formatter.SeparatorFormater(topSepLine);
            topSepLine.Color = Color.Black;
            // Children.Add(view, left, right, top, bottom) puts each item in a single cell of row
            // 0, in columns 0, 1 and 2; the star row 1 stays empty.
            footerGridLayout.Children.Add(footerlbl, 0, 1, 0, 1);
			footerGridLayout.Children.Add(separator, 1, 2, 0, 1);
            footerGridLayout.Children.Add(helplbl, 2, 3, 0, 1);
            // Added last so the footer follows all conference panels at the bottom of the scrolled
            // content.
            mainLayout.Children.Add(footerGridLayout);

		}

        /// <summary>
        /// Writes text to a file in the app's local storage inside a subfolder that is opened if it
        /// already exists; ReplaceExisting overwrites any earlier file of that name, so after a
        /// call the file holds exactly toWrite.
        /// </summary>
        public async Task PCLStorage(string toWrite, string fileToWrite)
        {
            IFolder rootFolder = FileSystem.Current.LocalStorage;
            IFolder folder = await rootFolder.CreateFolderAsync("RalbevoMeetMe", CreationCollisionOption.OpenIfExists);
            IFile file = await folder.CreateFileAsync(fileToWrite, CreationCollisionOption.ReplaceExisting);
            await file.WriteAllTextAsync(toWrite);
        }

        //Returns the acquaintances that belong to the given congress
        public List<Contact> GetAcquaintancesInfo(int confid, List<Contact> totalAcqs)
        {
            // Keeps only entries whose confid matches, skipping null entries, and a null totalAcqs
            // gives an empty list instead of an exception; with contacts whose confid are 3, 5 and
            // 3 and confid 3, the first and third come back in their original order.
            List<Contact> confAcqs = new List<Contact>();

            if(totalAcqs != null)
            {
                foreach (Contact i in totalAcqs)
                {
                    if (i != null)
                    {
                        if (i.confid == confid)
                        {
                            confAcqs.Add(i);
                        }
                    }
                }
			}
			else
			{
                totalAcqs = new List<Contact>();
			}
           

            return confAcqs;
        }

        /// <summary>
        /// Builds one panel: per contact, a horizontal row with the details column, a bin icon and
        /// an add label, followed by a separator. The handlers capture that row's contact c, its
        /// listLayout and sep, and the confAqcs list object that was passed in, so deletions also
        /// shrink the list this panel was built from.
        /// </summary>
        public StackLayout MyAcqsList(List<Contact> confAqcs)
		{
			StackLayout acqsListLayout = new StackLayout
			{
                BackgroundColor = Color.FromHex("F0F0F0"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10, 5, 10, 5),
            };
			foreach (var c in confAqcs)
			{
				StackLayout listLayout = new StackLayout
                {
                    BackgroundColor = Color.FromHex("F0F0F0"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                };
                //Main layout for all the information
                StackLayout conLayout = new StackLayout 
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                Label nameLbl = new Label();
                // A field gets a label only when it has text, so a contact with just a name and a
                // phone shows two lines above the bin icon.
                if(c.fname != null && c.fname.Length > 0)
				{
                    nameLbl.Text = c.fname;
                    Formatter.LabelFormater(nameLbl, false, "Medium");
                    conLayout.Children.Add(nameLbl);
				}
                Label emailLbl = new Label();
                if (c.email != null && c.email.Length > 0)
				{
                    emailLbl.Text = c.email;
                    Formatter.LabelFormater(emailLbl, false, "Small");
                    conLayout.Children.Add(emailLbl);
                }
                Label phoneLbl = new Label();
                if (c.phone != null && c.phone.Length > 0)
				{
                    phoneLbl.Text = c.phone;
                    Formatter.LabelFormater(phoneLbl, false, "Small");
                    conLayout.Children.Add(phoneLbl);
                }

                Label professionLbl = new Label();
                if (c.profession != null && c.profession.Length > 0)
                {
                    professionLbl.Text = c.profession;
                    Formatter.LabelFormater(professionLbl, false, "Small");
                    conLayout.Children.Add(professionLbl);
                }
                Label occupationLbl = new Label();
                if (c.occupation != null && c.occupation.Length > 0)
                {
                    occupationLbl.Text = c.occupation;
                    Formatter.LabelFormater(occupationLbl, false, "Small");
                    conLayout.Children.Add(occupationLbl);
                }
                Label titleLbl = new Label();
                if (c.scientific_title != null && c.scientific_title.Length > 0)
				{
                    titleLbl.Text = c.scientific_title;
                    Formatter.LabelFormater(titleLbl, false, "Small");
                    conLayout.Children.Add(titleLbl);
                }
                var deleteImage = new Image
                {
                    Source = ImageSource.FromFile("Images/bin_icon.png"),
                    HorizontalOptions = LayoutOptions.Start,
					Margin = new Thickness(0, 10, 0, 10),
					HeightRequest = 20
                };
                conLayout.Children.Add(deleteImage);

                listLayout.Children.Add(conLayout);

                Label addContactlbl = new Label
				{
					Text = "Add new contact",
				};
                Formatter.LabelFormater(addContactlbl, true, "Small");
				TapGestureRecognizer lblTappedGesture = new TapGestureRecognizer();

				// With more than one contact selected anywhere on the page, this tap adds the
				// whole selection, whichever row's label was tapped; with zero or one selected it
				// adds only this row's contact c, even if the single selected contact is another
				// one.
				lblTappedGesture.Tapped += async (s, e) =>
				{
				if (selectedConts.Count > 1)
				{
					var add = await DisplayAlert("Warning", "You are about to add " + selectedConts.Count + " contacts to you addressbook.\n"
								 + "Are you sure?", "Yes","No");
					if (add)
					{
						foreach (Contact con in selectedConts)
						{
							WantToAddContact(con);
						}
						await DisplayAlert("Success", "Your contacts were added successfully", "OK");
					}
				}
				else
				{
					var add = await DisplayAlert("Warning", "You are about to add a new contact to you addressbook.\n"
								 + "Are you sure?", "Yes","No");
					if (add)
					{
						// WantToAddContact returns void and its outcome is not checked, so the
						// success alert follows as soon as the call returns.
						WantToAddContact(c);
						await DisplayAlert("Success", "Your contact was added successfully", "OK");
					}
				}
					
				};
                addContactlbl.GestureRecognizers.Add(lblTappedGesture);
                listLayout.Children.Add(addContactlbl);

                BoxView sep = new BoxView();
                Formatter.SeparatorFormater(sep);
                // Per-row selection flag captured by the tap closure; it lives only as long as
                // this row, which OnAppearing replaces on each showing.
                bool selected = false;
                TapGestureRecognizer contGestureRecognizer = new TapGestureRecognizer();
                // The white background marks a selected row, and the three shared lists change in
                // step so they always describe the same set of rows.
                contGestureRecognizer.Tapped += (s, e) => {

                    if (selected)
                    {
                        listLayout.BackgroundColor = Color.FromHex("F0F0F0");
                        selected = false;
                        selectedConts.Remove(c);
                        selectedLayouts.Remove(listLayout);
                        selectedSeps.Remove(sep);
                    }
                    else
                    {
                        listLayout.BackgroundColor = Color.White;
                        selected = true;
                        selectedConts.Add(c);
                        selectedLayouts.Add(listLayout);
                        selectedSeps.Add(sep);
                    }
                };

                // Register tap gesture
                listLayout.GestureRecognizers.Add(contGestureRecognizer);

                acqsListLayout.Children.Add(listLayout);
                acqsListLayout.Children.Add(sep);

                TapGestureRecognizer delGestureRecognizer = new TapGestureRecognizer();
                // Like the add handler, the delete acts on the whole selection only when it holds
                // more than one contact; otherwise it removes just this row's contact c, whether
                // or not c is selected.
                delGestureRecognizer.Tapped += async (s, e) =>
                {
					if (selectedConts.Count > 1)
					{
						var del = await DisplayAlert("Warning", "You are about to remove " + (selectedConts.Count) + "  contacts from your list.\n"
									 + "Are you sure?", "Yes", "No");
						if (del)
						{
							foreach (Contact con in selectedConts)
							{
                                // Each selected contact leaves this section's list and the whole
                                // loaded list; Remove compares by reference.
                                confAqcs.Remove(con);
                                acquaintances.Remove(con);
                                // This row is hidden here when it is in the selection; the loop
                                // over selectedLayouts below hides it too.
                                if (con == c)
                                {
                                    listLayout.IsVisible = false;
                                    sep.IsVisible = false;
                                }
							}
                            // Views are hidden rather than removed from the panel, so the rows
                            // stay out of sight until OnAppearing rebuilds the page.
                            foreach(StackLayout sel in selectedLayouts)
                            {
                                sel.IsVisible = false;
                            }
                            foreach (BoxView bv in selectedSeps)
                            {
                                bv.IsVisible = false;
                            }

                            // The selection is emptied after a delete so a later add or delete
                            // does not act on contacts that are already gone.
                            selectedConts.Clear();
                            selectedLayouts.Clear();
                            selectedSeps.Clear();


                            // The file is rewritten with the whole loaded list, so the contacts
                            // of the other events stay.
                            string jsonContacts = JsonConvert.SerializeObject(acquaintances);
							await PCLStorage(jsonContacts, "contacts.txt");
                        }
					}
					else
					{
						var del = await DisplayAlert("Warning", "You are about to remove this contact from your list.\n"
									 + "Are you sure?", "Yes", "No");
						if (del)
						{
							// Removal compares by reference on the same Contact objects loaded in
							// OnAppearing, so the contact leaves both this panel's list and the
							// full list that is written to disk below.
							confAqcs.Remove(c);
                            acquaintances.Remove(c);
                            listLayout.IsVisible = false;
                            sep.IsVisible = false;
                            selectedConts.Clear();
                            selectedLayouts.Clear();
                            selectedSeps.Clear();
                            string jsonContacts = JsonConvert.SerializeObject(acquaintances);
                            await PCLStorage(jsonContacts, "contacts.txt");
                        }
					}

                    
                };
                deleteImage.GestureRecognizers.Add(delGestureRecognizer);
            }

            return acqsListLayout;
		}


		/// <summary>
		/// Builds a ListView bound to confAcqs with a custom cell template; the labels bind to
		/// fname, email, phone, occupation, profession and scientific_title by name, so those
		/// strings must match the Contact members.
		/// </summary>
		public ListView ConfAcqsList(List<Contact> confAcqs)
        {
            var listView = new ListView
            {
                BackgroundColor = Color.FromHex("F0F0F0"),
                HasUnevenRows = true,
                ItemsSource = confAcqs,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(() =>
                {
					 Label firstNameLabel = new Label()
                    {
                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                        TextColor = Color.FromHex(Constants.MainLetterColor)
                    };
                    firstNameLabel.SetBinding(Label.TextProperty, "fname");

                    StackLayout nameLayout = new StackLayout()
                    {
                        Spacing = 5
                    };

                    nameLayout.Children.Add(firstNameLabel);

                    Label emailLbl = new Label()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        TextColor = Color.FromHex(Constants.MainLetterColor)
                    };        
                    emailLbl.SetBinding(Label.TextProperty, "email");
                    Formatter.LabelFormater(emailLbl, false, "Medium");

                    Label phoneLbl = new Label()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
						TextColor = Color.FromHex(Constants.MainLetterColor)
					};
                    phoneLbl.SetBinding(Label.TextProperty, "phone");
                    Formatter.LabelFormater(phoneLbl, false, "Medium");

                    StackLayout phoneLayout = new StackLayout()
                    {
                        Orientation = StackOrientation.Horizontal,
                    };
                    phoneLayout.Children.Add(emailLbl);
                    phoneLayout.Children.Add(phoneLbl);

                    Label occupationLbl = new Label()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
						TextColor = Color.FromHex(Constants.MainLetterColor)
					};
                    occupationLbl.SetBinding(Label.TextProperty, "occupation");
                    Formatter.LabelFormater(occupationLbl, false, "Small");

                    Label professionLbl = new Label()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
						TextColor = Color.FromHex(Constants.MainLetterColor)
					};
                    professionLbl.SetBinding(Label.TextProperty, "profession");
                    Formatter.LabelFormater(professionLbl, false, "Small");

                    Label scientificTitleLbl = new Label()
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
						TextColor = Color.FromHex(Constants.MainLetterColor)
					};
                    scientificTitleLbl.SetBinding(Label.TextProperty, "scientific_title");
                    Formatter.LabelFormater(scientificTitleLbl, false, "Small");

                    Grid mainGridLayout = new Grid
                    { 
                        Padding = new Thickness(5,0,0,0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                    };

                    // Each row is a fixed 60 units tall, with the details in the star column and
                    // the add label in a 60-unit column on the right.
                    mainGridLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
                    mainGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    mainGridLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });

                    StackLayout mainLayout = new StackLayout()
                    {
                        Padding = new Thickness(10,5,10,5),
						VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 0,
                    };

                    mainLayout.Children.Add(nameLayout);
                    mainLayout.Children.Add(emailLbl);
                    mainLayout.Children.Add(phoneLbl);
                    mainLayout.Children.Add(occupationLbl);
                    mainLayout.Children.Add(professionLbl);
                    mainLayout.Children.Add(scientificTitleLbl);

                    var addContactImage = new Image
                    {
                        Source = ImageSource.FromFile("Images/contact_icon.png"),
                        HeightRequest = 20
                    };
                    var addContactLbl = new Label { Text = "Add contact", HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.CenterAndExpand, HorizontalOptions = LayoutOptions.CenterAndExpand };
                    Formatter.LabelFormater(addContactLbl, true, "Small");
                    TapGestureRecognizer lblTappedGesture = new TapGestureRecognizer();

                    // The handler finds its contact in confAcqs from the labels' text: first by a
                    // non-empty email, then by first name, then by a non-empty phone. Null label
                    // text is first set to an empty string; the IsNullOrEmpty guards stop an empty
                    // email or phone from matching, but an empty first name can match a contact
                    // whose fname is also empty.
                    lblTappedGesture.Tapped += async (s, e) => {

                        if (emailLbl.Text == null)
                        {
                            emailLbl.Text = string.Empty;
                        }
                        Contact con = confAcqs.Find(co => !string.IsNullOrEmpty(co.email) && co.email.Equals(emailLbl.Text));
                        if (con == null)
                        {
                            if (firstNameLabel.Text == null)
                            {
                                firstNameLabel.Text = string.Empty;
                            }
                            Contact cont = confAcqs.Find(co => co.fname != null && co.fname.Equals(firstNameLabel.Text));
                            if (cont == null)
                            {
                                if (phoneLbl.Text == null)
                                {
                                    phoneLbl.Text = string.Empty;
                                }
                                Contact contct = confAcqs.Find(co => !string.IsNullOrEmpty(co.phone) && co.phone.Equals(phoneLbl.Text));
                                if (contct == null)
                                {
                                    // Reached only when none of the three lookups finds a contact.
                                    await DisplayAlert("Warning", "No data available to store", "OK");
                                }
                                else
                                {
                                    WantToAddContact(contct);
                                }
                            }
                            else
                            {
                                WantToAddContact(cont);
                            }
                        }
                        else
                        {
                            WantToAddContact(con);
                        }

                    };

					addContactImage.GestureRecognizers.Add(lblTappedGesture);

                    addContactLbl.GestureRecognizers.Add(lblTappedGesture);

                    var binImage = new Image
                    {
                        Source = ImageSource.FromFile("Images/bin_icon"),
                        HeightRequest = 30,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.End,
                    };

                    mainLayout.Children.Add(binImage);

                    mainGridLayout.Children.Add(mainLayout, 0, 1, 0, 1);
					mainGridLayout.Children.Add(addContactLbl, 1, 2, 0, 1);

					ContactCell cell = new ContactCell();
                    // Per-cell flag captured by the closure; tapping only recolours this cell's
                    // view and does not touch the page's shared selection lists.
                    bool cellSelected = false;
                    cell.Tapped += (sender, args) =>
                    {
                        if (cellSelected)
                        {
                            cell.View.BackgroundColor = Color.FromHex("F0F0F0");
                            cellSelected = false;
                        }
                        else
                        {
                            cell.View.BackgroundColor = Color.White;
                            cellSelected = true;
                        }
                    };

                    StackLayout cellLayout = new StackLayout()
					{
						Padding = new Thickness(0, 5),
						HorizontalOptions = LayoutOptions.FillAndExpand,
						Orientation = StackOrientation.Vertical
					};

					cellLayout.Children.Add(mainGridLayout);

					cell.View = cellLayout;
					return cell;

                })
            };
            // Kept in the static field as well, replacing any list view built earlier.
            myListView = listView;
            return myListView;
        }

		/// <summary>
		/// Replaces a null email or phone with an empty string on the passed contact itself, so the
		/// change is visible to every holder of that object, then passes it to the
		/// SaveContactInterface implementation resolved through DependencyService.
		/// </summary>
		async void WantToAddContact(Contact con)
		{
			if (con.email == null)
                con.email = "";
            
			if (con.phone == null)
                con.phone = "";
            

            DependencyService.Get<SaveContactInterface>().SaveContact(con);

        }

		/// <summary>
		/// Item-tapped handler: ignores taps with no item, casts the item to Contact, shows its
		/// first name in an alert, then clears SelectedItem so the same row can be tapped again.
		/// </summary>
		void OnSelection(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null)
            {
                return;
            }

            Contact contact = (Contact)e.Item;
          
           DisplayAlert("Item Selected", contact.fname, "Ok");

            ((ListView)sender).SelectedItem = null; //de-select the row after completion.
        }



    }
}
