/*
 * Builds a five-page swipeable help screen entirely in code, and the constructor does all of the
 * work. It first creates five identical close icons and wires them to one shared tap handler that
 * pops the modal stack. It then adds the pages in the order the user swipes through them. Each
 * page has a coloured header bar with a title and a close icon, a few lines of instruction text, a
 * tall screenshot and a small page counter. The only mutable state is a flag captured by the tap
 * handler, which lets the first tap close the screen and ignores any later taps.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace App1
{
    /// <summary>
    /// A CarouselPage that declares nothing but its constructor. Its pages live in the inherited
    /// Children collection, and the collection's order is the order in which the user swipes
    /// through them.
    /// </summary>
    class HelpCarousel : CarouselPage
    {
        /// <summary>
        /// Everything is built eagerly here: all five pages, their labels and their screenshots
        /// exist as soon as the carousel is constructed, not when a page is first swiped to. Any
        /// change to wording, images or the page count is made by editing this method.
        /// </summary>
        public HelpCarousel()
        {
            // The title is set only on the carousel. None of the five child pages sets a Title of
            // its own.
            Title = "Help";
            // Constants.MainBackground is a hex colour string that Color.FromHex parses. The
            // individual pages and their stacks set no background of their own.
            BackgroundColor = Color.FromHex(Constants.MainBackground);

            // The five close icons are built identically, one for each page. In Xamarin.Forms a
            // view can sit in only one layout at a time, so a single icon could not appear in the
            // header of every page. Adding a sixth page means adding a sixth icon and attaching
            // the tap recognizer to it.
            Image closeImage1 = new Image()
            {
                Source = ImageSource.FromFile("Images/cancel_icon_white.png"),
                BackgroundColor = Color.FromHex(Constants.BarColor),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 50
            };

            // Second close icon; it is placed in the header bar of the conference-selection page.
            Image closeImage2 = new Image()
            {
                Source = ImageSource.FromFile("Images/cancel_icon_white.png"),
                BackgroundColor = Color.FromHex(Constants.BarColor),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 50
            };

            // Third close icon; it is placed in the header bar of the sharing-information page.
            Image closeImage3 = new Image()
            {
                Source = ImageSource.FromFile("Images/cancel_icon_white.png"),
                BackgroundColor = Color.FromHex(Constants.BarColor),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 50
            };

            // Fourth close icon; it is placed in the header bar of the meet-new-people page.
            Image closeImage4 = new Image()
            {
                Source = ImageSource.FromFile("Images/cancel_icon_white.png"),
                BackgroundColor = Color.FromHex(Constants.BarColor),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 50
            };

            // Fifth close icon; it is placed in the header bar of the contact-list page. Its
            // settings must stay in step with the other four so that every header looks the same.
            Image closeImage5 = new Image()
            {
                Source = ImageSource.FromFile("Images/cancel_icon_white.png"),
                BackgroundColor = Color.FromHex(Constants.BarColor),
                HorizontalOptions = LayoutOptions.End,
                HeightRequest = 50
            };

            // One recognizer is shared by all five icons. That is why a single closing flag is
            // enough to guard taps on any page: a tap on page 1 and a later tap on page 4 both
            // reach the same handler.
            var tap = new TapGestureRecognizer();

            // This is a local captured by the lambda below, not a field, so it lives exactly as
            // long as the handler does. It starts false and is only ever set to true, never
            // cleared. As a result, the close icons of one carousel instance close the screen at
            // most once.
            bool closing = false;
            // The handler closes the whole carousel rather than the current child page. It does
            // this through PopModalAsync, which takes the topmost page off the modal stack. The
            // icons therefore only work as intended when the carousel was shown with
            // PushModalAsync.
            tap.Tapped += async (s, e) =>
            {
                // Awaiting the pop keeps this async lambda from finishing before the modal is
                // removed. A second tap during the animation is ignored, so it cannot pop the page
                // beneath.
                if (closing)
                    return;
                // The flag is set before the await, not after it. A second tap that arrives while
                // the pop is still animating therefore already sees true and returns at once.
                closing = true;
                // Navigation here is the carousel's own navigation, so the pop removes the whole
                // carousel from the modal stack. No page index or result is passed back to the
                // page underneath.
                await Navigation.PopModalAsync();
            };

            // All five icons attach the same recognizer instance. Its Tapped event therefore fires
            // the same lambda whichever page the user is on.
            closeImage1.GestureRecognizers.Add(tap);
            closeImage2.GestureRecognizers.Add(tap);
            closeImage3.GestureRecognizers.Add(tap);
            closeImage4.GestureRecognizers.Add(tap);
            closeImage5.GestureRecognizers.Add(tap);

            // Page 1 explains logging in by scanning a badge. Its outer stack fills the page in
            // both directions, and the ScrollView lets the 500-unit screenshot plus the text
            // scroll when they are taller than the screen.
            Children.Add(new ContentPage
            {
                Content = new ScrollView
                {
                    Content = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new StackLayout
                            {
                                // The header bar is a horizontal row. The title label expands to
                                // take every unit of width the icon does not use, and the icon,
                                // set to End, sits at the right edge. The label's height request
                                // of 60 is larger than the icon's 50, so the label sets the bar's
                                // height.
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.FromHex(Constants.BarColor),
                                Children =
                                {
                                     new Label
                                    {
                                        // The title label repeats the bar colour as its own
                                        // background. The area behind the text therefore matches
                                        // the rest of the bar and no seam shows.
                                        Text = "Scan your badge to login.",
                                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        TextColor = Color.FromHex(Constants.MainLetterColor),
                                        HeightRequest = 60,
                                        BackgroundColor = Color.FromHex(Constants.BarColor),
                                        VerticalTextAlignment = TextAlignment.Center,
                                    },
                                    closeImage1
                                }
                            },
                            new Label {
                                Text = "Place your badge at the center of your camera field to scan it and log in to Meet Me.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Label {
                                Text = "You must have internet connection to login.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Label {
                                Text = "If you have no badge please contact the conference secretary for registration and more information.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },new Label {
                                Text = "If your camera freezes then use refresh button to reload the page.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Image
                            {
                                Source = Xamarin.Forms.ImageSource.FromFile("Images/help_login"),
                                HeightRequest=500,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0,10,0,0)
                            },
                            new Label {
                                Text = "Page 1 of 5",
                                FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label)),
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                Margin = new Thickness(0,0,15,15)
                            }
                        }
                    }
                }
            }
            );

            // Page 2 covers choosing a conference when the user is registered for more than one
            // event. Its layout is the same as page 1, and only its texts, its screenshot and its
            // close icon differ.
            Children.Add(new ContentPage
            {
                Content = new ScrollView
                {
                    Content = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new StackLayout
                            {
                                // This header row has the same layout as page 1's: an expanding
                                // title on the left and the fixed-height close icon pushed to the
                                // right.
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.FromHex(Constants.BarColor),
                                Children =
                                {
                                      new Label
                                    {
                                        // Large is a named size resolved per platform by
                                        // Device.GetNamedSize. The pixel size of the headers is
                                        // therefore not fixed and can differ between platforms.
                                        Text = "Select your conference.",
                                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        TextColor = Color.FromHex(Constants.MainLetterColor),
                                        HeightRequest = 60,
                                        BackgroundColor = Color.FromHex(Constants.BarColor),
                                        VerticalTextAlignment = TextAlignment.Center,
                                    },
                                    closeImage2
                                }
                            },
                            new Label {
                                Text = "You should only see this page if you are registered in more than one events at the same time.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Label {
                                Text = "Select the event you attend by clicking the box on the right. Then tap on Join Event button to continue.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Label {
                                Text = "If you do not see your event please rescan the correct badge by tapping the Scan Your Self Again button.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            }, new Image
                            {
                                Source = Xamarin.Forms.ImageSource.FromFile("Images/help_congress"),
                                HeightRequest=500,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0,10,0,0)
                            },
                            new Label {
                                Text = "Page 2 of 5",
                                FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label)),
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                Margin = new Thickness(0,0,15,15)
                            }
                        }
                    }
                }
            }
            );

            // Page 3 explains choosing which details to share. Unlike pages 1 and 2, its outer
            // stack sets no fill options and uses the StackLayout defaults, so any layout change
            // meant for every page has to be applied to each page separately.
            Children.Add(new ContentPage
            {
                Content = new ScrollView
                {
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new StackLayout
                            {
                                // A horizontal header row with the same layout as the other pages:
                                // the title takes the free width and the close icon stays at the
                                // right edge.
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.FromHex(Constants.BarColor),
                                Children =
                                {
                                      new Label
                                    {
                                        // Every header label keeps the height request of 60 and
                                        // centres its text in both directions. A shorter height
                                        // would let the bar shrink to the close icon's height of
                                        // 50.
                                        Text = "Sharing Information.",
                                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        TextColor = Color.FromHex(Constants.MainLetterColor),
                                        HeightRequest = 60,
                                        BackgroundColor = Color.FromHex(Constants.BarColor),
                                        VerticalTextAlignment = TextAlignment.Center,
                                    },
                                    closeImage3
                                }
                            },
                            new Label {
                                Text = "Select the information you want to share with other people.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Label {
                                Text = "At the top of yuor page you should see your name and your qr code. Others can scan you using this barcode or your badge.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Label {
                                Text = "Enable and disable your sharing information using the switches on the right. After setting your refferences tap on Start Meeting People to save your changes and move to meeting page.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            }, new Image
                            {
                                Source = Xamarin.Forms.ImageSource.FromFile("Images/help_me"),
                                HeightRequest=500,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0,10,0,0)
                            }, 
                            new Label {
                                Text = "Page 3 of 5",
                                FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label)),
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                Margin = new Thickness(0,0,15,15)
                            }
                        }
                    }
                }
            }
            );

            // Page 4 describes scanning another person's badge to meet them. Its outer stack, like
            // page 3's, sets no fill options. Its page counter uses a margin of 10 instead of the
            // 15 used on pages 1 to 3.
            Children.Add(new ContentPage
            {
                Content = new ScrollView
                {
                    Content = new StackLayout
                    {
                        Children =
                        {
                            new StackLayout
                            {
                                // This header row has the same layout as the others, holding the
                                // title and the fourth close icon.
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.FromHex(Constants.BarColor),
                                Children =
                                {
                                     new Label
                                    {
                                        // This title has no closing full stop, unlike the first
                                        // three headers. Only the page 4 and page 5 titles are
                                        // written this way.
                                        Text = "Meet New People",
                                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        TextColor = Color.FromHex(Constants.MainLetterColor),
                                        HeightRequest = 60,
                                        BackgroundColor = Color.FromHex(Constants.BarColor),
                                        VerticalTextAlignment = TextAlignment.Center,
                                    },
                                    closeImage4
                                }
                            },
                            new Label {
                                Text = "Place your contact's badge at the center of your camera field to scan it and get their info.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Label {
                                Text = "You must have internet connection to complete a meeting.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Label {
                                Text = "If your camera freezes then use refresh button to reload the page.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },new Image
                            {
                                Source = Xamarin.Forms.ImageSource.FromFile("Images/help_meet"),
                                HeightRequest=500,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0,10,0,0)
                            },
                            new Label {
                                Text = "Page 4 of 5",
                                FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label)),
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                Margin = new Thickness(0,0,10,10)
                            }
                        }
                    }
                }
            }
            );

            // Page 5 covers the contact list. Its outer stack fills horizontally only. The "Page n
            // of 5" counters are hard-coded strings on each page, so adding, removing or
            // reordering any Children.Add call means rewriting every counter by hand.
            Children.Add(new ContentPage
            {
                Content = new ScrollView
                {
                    Content = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Children =
                        {
                            new StackLayout
                            {
                                // This last header row has the same layout as the others, holding
                                // the title and the fifth close icon. Like every page, it offers
                                // the only in-page way shown here to leave the carousel.
                                Orientation = StackOrientation.Horizontal,
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                BackgroundColor = Color.FromHex(Constants.BarColor),
                                Children =
                                {
                                     new Label
                                    {
                                        // The title label takes all the width the close icon
                                        // leaves free, with its text centred in both directions.
                                        // As on every page, it uses the bar colour for its
                                        // background and MainLetterColor for its text.
                                        Text = "Your Contact List",
                                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                                        HorizontalOptions = LayoutOptions.FillAndExpand,
                                        HorizontalTextAlignment = TextAlignment.Center,
                                        TextColor = Color.FromHex(Constants.MainLetterColor),
                                        HeightRequest = 60,
                                        BackgroundColor = Color.FromHex(Constants.BarColor),
                                        VerticalTextAlignment = TextAlignment.Center,
                                    },
                                    closeImage5
                                }
                            },
                            new Label {
                                Text = "Check your contact list. Your contacts are grouped by the event where you met them.",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },
                            new Label {
                                Text = "By clicking the Add Contact button on the right you can add your contacts and their info to your address book",
                                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                                HorizontalOptions = LayoutOptions.Center,
                                HorizontalTextAlignment = TextAlignment.Center,
                                VerticalOptions = LayoutOptions.Center,
                                TextColor = Color.FromHex(Constants.MainLetterColor),
                                Margin = new Thickness(10, 0, 10, 0)
                            },new Image
                            {
                                Source = Xamarin.Forms.ImageSource.FromFile("Images/help_list"),
                                HeightRequest=500,
                                VerticalOptions = LayoutOptions.CenterAndExpand,
                                HorizontalOptions = LayoutOptions.CenterAndExpand,
                                Margin = new Thickness(0,10,0,0)
                            },
                            new Label {
                                Text = "Page 5 of 5",
                                FontSize = Device.GetNamedSize (NamedSize.Micro, typeof(Label)),
                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                VerticalOptions = LayoutOptions.EndAndExpand,
                                Margin = new Thickness(0,0,10,10)
                            }
                        }
                    }
                }
            }
            );
        }
    }
}
