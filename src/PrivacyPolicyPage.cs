/*
 * Shows a web page in a WebView below a tappable back label that closes this modal page. A loading
 * label is shown when the WebView starts a navigation and hidden when the navigation finishes,
 * through the Navigating and Navigated events. Everything sits in a ScrollView.
 */
using System;
using Xamarin.Forms;

namespace App1
{
    public class PrivacyPolicyPage : ContentPage
    {
        public StackLayout mainLayout;
        private Label guideLbl;
        WebView browser;
        private Label loadingLabel;

        public PrivacyPolicyPage()
        {
            guideLbl = new Label();
            guideLbl.Text = "< Back To Application";
            Formatter.LabelFormater(guideLbl, true, "Large");

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (s, e) => {
                // PopModalAsync assumes the page was opened with PushModalAsync.
                await Navigation.PopModalAsync();
            };
            guideLbl.GestureRecognizers.Add(tapGestureRecognizer);

            loadingLabel = new Label();
            loadingLabel.Text = "Loading...";
            Formatter.LabelFormater(loadingLabel, false, "Large");
            loadingLabel.HorizontalOptions = LayoutOptions.Center;
            loadingLabel.Margin = new Thickness(0, 20, 0, 20);

            browser = new WebView { Source = "https://www.ralbevo.example/meet-me" };
            // Navigating fires for every navigation, including links followed inside the page, so
            // the loading label shows again each time.
            browser.Navigating += webOnNavigating;
            browser.Navigated += webOnEndNavigating;

            mainLayout = new StackLayout();
            mainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            mainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            mainLayout.Padding = new Thickness(10, 10, 10, 10);
            mainLayout.Children.Add(guideLbl);
            mainLayout.Children.Add(loadingLabel);
            mainLayout.Children.Add(browser);

            ScrollView sw = new ScrollView();
            sw.Content = mainLayout;

            this.Content = sw;
        }

        void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            loadingLabel.IsVisible = true;
        }

        void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            // Navigated fires when a navigation ends, whether it succeeded or failed, so the label
            // is hidden in both cases.
            loadingLabel.IsVisible = false;
            browser.IsVisible = true;
        }
    }
}
