/*
 * Builds a two-tab page, with CongressScreen as the first tab and ListPage as the second, and
 * tints the tab bar with the shared bar color.
 */
using Newtonsoft.Json;
using PCLStorage;
using System.Net.Http;
using Xamarin.Forms;

namespace App1
{
    public class NotInCongressTab : TabbedPage
    {
        public NotInCongressTab()
        {
            BarBackgroundColor = Color.FromHex(Constants.BarColor);
            Children.Add(new CongressScreen());
            Children.Add(new ListPage());
        }
    }
}
