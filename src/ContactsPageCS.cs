/*
 * Shows a page with a fixed title and a single logo image loaded from a bundled file, centred
 * vertically.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace App1
{
	public class ContactsPageCS : ContentPage
	{
		public ContactsPageCS()
		{
            // AspectFit scales the logo to fit the available space without cropping or changing
            // its proportions.
            Image icon = new Image()
            {
                Aspect = Aspect.AspectFit,
            };

            icon.Source = ImageSource.FromFile("logoOBSAVIO.jpg");
            this.Title = "Obsavio S.A.";
            StackLayout stackLayout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Center
            };

            stackLayout.Children.Add(icon);
            Content = stackLayout;


       
        }
	}
}
