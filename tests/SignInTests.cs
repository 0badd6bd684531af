using System.Linq;
using App1.Host;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace App1.Tests
{
    public class SignInTests
    {
        [Fact]
        public void RegisteredBadgeSignsInAndListsTheActiveEvents()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.Start();
                Assert.True(phone.WaitFor(() => phone.Screen is CustomScanPage));
                Assert.True(phone.Scan("1001"));

                Assert.Contains("Papadopoulou Maria", phone.WaitForAlert("Welcome").Message);
                Assert.True(phone.WaitFor(() => phone.Text("Athens Cardiology Congress") != null));
                var tabs = Assert.IsType<NotInCongressTab>(phone.Run(() => ((NavigationPage)phone.App.MainPage).CurrentPage));
                Assert.Equal(new[] { "Events", "List" }, tabs.Children.Select(p => p.Title));
                Assert.NotNull(phone.Text("Thessaloniki Life Sciences Forum"));
                Assert.Null(phone.Text("Patras Nursing Days"));

                SavedUser stored = JsonConvert.DeserializeObject<SavedUser>(bed.Storage.Read("currentuser.txt"));
                Assert.Equal((1001L, "Papadopoulou Maria", true), (stored.id, stored.fname, stored.scanned));
                Assert.Equal(6, stored.shareDictionary.Count(s => s.Value));
            }
        }
    }
}
