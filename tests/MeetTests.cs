/*
 * UI tests of scanning another attendee's badge on MeetPage. A good scan shows the MeetComplete
 * popup and stores the contact under the joined event with the email the server shares. It also
 * records a meeting on the server. The popup closes by itself within two to six seconds, or at
 * once on Keep meeting people. Failures each raise an alert: scanning with no joined event, an
 * unknown badge, a server clock ten minutes behind, and a stopped server, after which nothing is
 * stored.
 */
using System.Diagnostics;
using System.Linq;
using App1.Host;
using Xamarin.Forms;
using Xunit;

namespace App1.Tests
{
    public class MeetTests
    {
        static bool PopupShown(Phone phone) => phone.Screen is MeetComplete;

        [Fact]
        public void ScanningAnAttendeeStoresTheContactUnderTheEvent()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.Join("1002", "Athens Cardiology Congress");
                Assert.True(phone.WaitFor(() => phone.Screen is MeetPage));
                Assert.True(phone.Scan("1001"));
                Assert.True(phone.WaitFor(() => PopupShown(phone)));
                // The stopwatch starts once the popup is seen, so the 2000 to 6000 ms range below
                // bounds how long it stays before closing itself.
                var shown = Stopwatch.StartNew();
                Assert.NotNull(phone.Text("Papadopoulou Maria"));
                Contact met = new DataHandler().GetMyAcquaintances().Single();
                Assert.Equal((1001L, 11, "maria.papadopoulou@example.org"), (met.contactid, met.confid, met.email));
                // The server's Store now holds a meeting for event 11 with the scanned attendee
                // 1001 as second user.
                Assert.Contains(bed.Store.Meetings, m => (int)m["conferenceId"] == 11 && (long)m["secondUserId"] == 1001);

                Assert.True(phone.WaitFor(() => !PopupShown(phone), 6000));
                Assert.InRange(shown.ElapsedMilliseconds, 2000, 6000);

                Assert.True(phone.WaitFor(() => phone.Screen is MeetPage) && phone.Scan("1004"));
                Assert.True(phone.WaitFor(() => PopupShown(phone)));
                phone.Tap("Keep meeting people");
                // The button closes the popup within one second, far sooner than the automatic
                // close, and the second contact is stored.
                Assert.True(phone.WaitFor(() => !PopupShown(phone), 1000));
                Assert.Equal(2, new DataHandler().GetMyAcquaintances().Count);
            }
        }

        [Fact]
        public void MeetErrorsAlert()
        {
            using (var bed = new Bed())
            {
                // A signed-in user file with no joined event: each scan, the first and a repeat,
                // is refused with the congress alert.
                bed.Storage.Write("currentuser.txt", Bed.SignedIn);
                Phone phone = bed.Start();
                Assert.True(phone.WaitFor(() => phone.Screen is MeetPage) && phone.Scan("1001"));
                Assert.Contains("only during a congress", phone.NextAlert().Message);
                Assert.True(phone.WaitFor(() => phone.Scan("1001")));
                Assert.Contains("only during a congress", phone.NextAlert().Message);
                // The stored files are disposed before signing in again as 1002 and joining event
                // 11.
                bed.Storage.Dispose();

                phone = bed.Join("1002", "Athens Cardiology Congress");
                Assert.True(phone.WaitFor(() => phone.Screen is MeetPage) && phone.Scan("9999"));
                Assert.Contains("not able to find this contact", phone.NextAlert().Message);

                // Moving the server clock back ten minutes makes it reject the scan's token; both
                // scans must raise the date-and-time alert.
                bed.Server.Configuration["ClockOffsetMinutes"] = "-10";
                Assert.True(phone.WaitFor(() => phone.Scan("1001")));
                Assert.Contains("check your device date and time", phone.NextAlert().Message);
                Assert.True(phone.WaitFor(() => phone.Scan("1001")));
                Assert.Contains("check your device date and time", phone.NextAlert().Message);

                // After the server stops, a scan ends in a Network error alert and the contact
                // list stays empty.
                bed.StopServer();
                phone.Tap("Refresh");
                Assert.True(phone.WaitFor(() => phone.Scan("1001")));
                Assert.Equal("Network error", phone.NextAlert().Title);
                Assert.Empty(new DataHandler().GetMyAcquaintances());
            }
        }
    }
}
