/*
 * Confirmation page that names the new contact passed as meetName. It closes itself with
 * PopModalAsync three seconds after construction or when the button is pressed, whichever comes
 * first. The open flag and the CancellationTokenSource keep the two paths from both popping the
 * page.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace App1
{
    public class MeetComplete: ContentPage
    {
        StackLayout mainLayout;
        Image iconImage;

        Label greatLbl;
        Label restLbl;
        Label contactNameLbl;

        Button contBt;
        bool open;

        CancellationToken ct;
        CancellationTokenSource cts;

        public MeetComplete(string meetName)
        {
            Title = "New Meeting";
            BackgroundColor = Color.FromHex(Constants.MainBackground);
            open = true;

            iconImage = new Image { Source = ImageSource.FromFile("Images/user_icon.png"), HeightRequest = 100, HorizontalOptions = LayoutOptions.CenterAndExpand };

            greatLbl = new Label() { Text = "Great!", HorizontalOptions = LayoutOptions.CenterAndExpand };
            Formatter.LabelFormater(greatLbl, true, "Large");
            greatLbl.TextColor = Color.FromHex(Constants.MainLetterColor);

            restLbl = new Label() { Text = "You have one new contact!", HorizontalOptions = LayoutOptions.CenterAndExpand };
            restLbl.HorizontalTextAlignment = TextAlignment.Center;
            Formatter.LabelFormater(restLbl, false, "Medium");
            restLbl.TextColor = Color.FromHex(Constants.MainLetterColor);

            contactNameLbl = new Label() { Text = meetName, HorizontalOptions = LayoutOptions.CenterAndExpand };
            Formatter.LabelFormater(contactNameLbl, true, "Large");
            contactNameLbl.TextColor = Color.FromHex(Constants.MainLetterColor);

            contBt = new Button() { Text = "Keep meeting people",HorizontalOptions = LayoutOptions.CenterAndExpand};
            Formatter.ButtonFormater(contBt, false, "Large");
            contBt.Clicked += OnButtonClicked;

            mainLayout = new StackLayout() {
                Children = {
                        iconImage,greatLbl,restLbl,contactNameLbl,contBt
				},
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            Content = mainLayout;

            // Not awaited: the method runs synchronously up to Task.Delay, so cts already exists
            // before the page can receive a click.
            DelayActionAsync();
        }

        /// <summary>
        /// Confifures timer which closes popup page after delay of 3s
        /// </summary>
        public async Task DelayActionAsync()
        {
            ct = new CancellationToken();
            cts = new CancellationTokenSource();
            // If OnButtonClicked cancels cts first, Task.Delay throws TaskCanceledException here
            // and the rest never runs. The open check covers a delay that has already completed.
            await Task.Delay(3000, cts.Token);
            if (open)
            {
                open = false;
               ClosePopUp();
            }
        }

        /// <summary>
        /// Says to app to cencel delay action after buton has been pressed .
        /// </summary>
        void OnButtonClicked(object sender, EventArgs e)
        {
            // open is cleared before cancelling so that a timer whose delay has just finished
            // skips its own ClosePopUp.
            open = false;
            cts.Cancel();
            ClosePopUp();
        }

        /// <summary>
        /// Closes popup page
        /// </summary>
        async void ClosePopUp()
        {
            // Pops the top modal page, so this page must have been shown with PushModalAsync.
            await this.Navigation.PopModalAsync();
        }
    }
}
