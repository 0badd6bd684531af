/*
 * Builds the app's tabbed page, choosing its tabs from a mode string given to the constructor.
 * "FirstTime" and "NotInCongress" each give two tabs; any other value gives three tabs with
 * MeetPage shown first and a navigation-bar title icon on each.
 */
using System;

using Xamarin.Forms;

namespace App1
{
    public class FunctionTab : TabbedPage
    {
        public FunctionTab(string type)
        {
            this.BarBackgroundColor = Color.FromHex(Constants.BarColor);
            this.Children.Clear();
            // type must not be null, since Equals is called on it; the comparison is
            // case-sensitive.
            if (type.Equals("FirstTime"))
            {
                this.Children.Add(new SharingInfoPage());
                this.Children.Add(new ListPage());
            }
            else if (type.Equals("NotInCongress"))
            {
                this.Children.Add(new SharingInfoNoCongress());
                this.Children.Add(new ListPage());
            }
            else
            {
                this.Children.Add(new MeetPage());
                this.Children.Add(new SharingInfoPage());
                this.Children.Add(new ListPage());
                // Only this branch selects the first tab and sets title icons; the two-tab
                // branches keep the TabbedPage defaults.
                CurrentPage = Children[0];
                NavigationPage.SetTitleIcon(Children[0], Constants.NavBarIcon);
                NavigationPage.SetTitleIcon(Children[1], Constants.NavBarIcon);
                NavigationPage.SetTitleIcon(Children[2], Constants.NavBarIcon);
            }

            
        }
    }
}
