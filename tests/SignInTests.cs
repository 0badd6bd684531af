/*
 * Drives the app through badge sign-in and its failure paths on a test bed, checking alerts, the
 * pages shown and the stored user record. The first test scans a registered badge and expects a
 * welcome alert and a two-tab event list. It also expects a saved user whose id, name, scanned
 * flag and six shared fields are set. The error test keeps one bed for all its steps and restarts
 * the phone when needed. Before a scan that raises a prompt it calls Answer, then it shifts the
 * server clock and finally stops the server.
 */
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
                // The scanned id comes back unchanged as the stored id checked at the end of this
                // test.
                Assert.True(phone.Scan("1001"));

                var welcome = phone.NextAlert();
                Assert.Equal("Welcome", welcome.Title);
                Assert.Contains("Papadopoulou Maria", welcome.Message);
                Assert.True(phone.WaitFor(() => phone.Text("Athens Cardiology Congress") != null));
                var tabs = Assert.IsType<NotInCongressTab>(Bed.Shown(phone));
                // Only these two tabs, in this order, which sets this page apart from the
                // three-tab page a stored signed-in user starts on.
                Assert.Equal(new[] { "Events", "List" }, tabs.Children.Select(p => p.Title));
                Assert.NotNull(phone.Text("Thessaloniki Life Sciences Forum"));
                // This event is asserted absent, so the list is filtered and not simply every
                // event the server knows.
                Assert.Null(phone.Text("Patras Nursing Days"));

                SavedUser stored = JsonConvert.DeserializeObject<SavedUser>(bed.Storage.Read("currentuser.txt"));
                Assert.Equal((1001L, "Papadopoulou Maria", true), (stored.id, stored.fname, stored.scanned));
                // Counts only the entries set to true, so exactly six fields must be shared right
                // after sign-in.
                Assert.Equal(6, stored.shareDictionary.Count(s => s.Value));
            }
        }

        /// <summary>
        /// Takes the next alert, matching its title exactly and its message only as a substring.
        /// </summary>
        static void ExpectAlert(Phone phone, string title, string text)
        {
            var alert = phone.NextAlert();
            Assert.Equal(title, alert.Title);
            Assert.Contains(text, alert.Message);
        }

        [Fact]
        public void SignInErrorsAlertAndOfferTheirWayOut()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.Start();
                // Answering false to the unregistered-badge prompt leads to the not-in-congress
                // tabs instead of a new scanner.
                phone.Answer(false);
                Assert.True(phone.Scan("9999"));
                ExpectAlert(phone, "Badge Error", "not registered");
                Assert.True(phone.WaitFor(() => Bed.Shown(phone) is NotInCongressTab));

                // Restarting on the same bed keeps its storage and server, and first is kept so a
                // newly pushed scanner can be told apart from it.
                phone = bed.Start();
                var first = Bed.Shown(phone);
                phone.Answer(true);
                Assert.True(phone.Scan("1003"));
                ExpectAlert(phone, "Warning", "no active congress");
                Assert.True(phone.WaitFor(() => Bed.Shown(phone) is CustomScanPage page && page != first));

                var second = Bed.Shown(phone);
                phone.Answer(true);
                // The scan is only sent once the second page is on screen again after the alert.
                Assert.True(phone.WaitFor(() => phone.Screen == second) && phone.Scan("not-a-badge"));
                ExpectAlert(phone, "Warning!", "not a valid badge");
                Assert.True(phone.WaitFor(() => Bed.Shown(phone) is CustomScanPage page && page != second));

                var third = Bed.Shown(phone);
                // A ten-minute server clock offset makes the sign-in warn about device time, here
                // without navigating and without saving a user.
                bed.Server.Configuration["ClockOffsetMinutes"] = "10";
                Assert.True(phone.WaitFor(() => phone.Screen == third) && phone.Scan("1001"));
                ExpectAlert(phone, "Warning", "check your device date and time");
                Assert.Same(third, Bed.Shown(phone));
                Assert.True(phone.WaitFor(() => phone.Scan("1001")));
                ExpectAlert(phone, "Warning", "check your device date and time");
                Assert.False(bed.Storage.Exists("currentuser.txt"));

                // Refresh must push a fresh scanner before the server is stopped, so the next scan
                // fails with a network alert.
                phone.Tap("Refresh");
                Assert.True(phone.WaitFor(() => Bed.Shown(phone) is CustomScanPage page && page != third && phone.Screen == page));
                bed.StopServer();
                Assert.True(phone.Scan("1001"));
                ExpectAlert(phone, "Network error", "network connection");
                // Every failure above surfaced as an alert, none as a recorded error.
                Assert.Empty(phone.Errors);
            }
        }
    }
}
