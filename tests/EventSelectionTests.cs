/*
 * UI tests of the event-choice step that follows sign-in, driven through Phone by tapping labelled
 * controls, setting dialog replies in advance, reading alerts in order and waiting for screens.
 * They cover the route for an attendee without a badge and a way back to scanning. They check that
 * exactly one event must be chosen before joining and that the choice is stored. They show which
 * tabs different attendees get. They also cover what is offered when no active event can be found
 * because the server has stopped.
 */
using System.Linq;
using App1.Host;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace App1.Tests
{
    public class EventSelectionTests
    {
        /// <summary>
        /// Reads the shown TabbedPage's children inside phone.Run and returns their type names in
        /// order, so tab sets compare as plain string arrays.
        /// </summary>
        static string[] Tabs(Phone phone) => phone.Run(() => ((TabbedPage)Bed.Shown(phone)).Children.Select(p => p.GetType().Name).ToArray());

        [Fact]
        public void NoBadgeRouteShowsMeAndListAndScansAgain()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.SignIn("1001");
                // The reply is set before the tap that raises the dialog; accepting the warning
                // leads back to the scan page.
                phone.Answer(true);
                phone.Tap("Scan your self again");
                Assert.Equal("Warning", phone.NextAlert().Title);
                Assert.True(phone.WaitFor(() => phone.Screen is CustomScanPage));

                // With the reply set to false, the no-badge route shows the Tip alert and ends on
                // tabs with no meet page: only the no-event sharing page and the list.
                phone.Answer(false);
                phone.Tap("I don't have a bagde. \nWhat can I do?");
                Assert.Equal("Tip!", phone.NextAlert().Title);
                Assert.True(phone.WaitFor(() => Bed.Shown(phone) is FunctionTab));
                Assert.Equal(new[] { "SharingInfoNoCongress", "ListPage" }, Tabs(phone));

                // The rescan button is still offered from those tabs, and its alert mentions a
                // rescan.
                phone.Answer(true);
                phone.Tap("Scan your self again");
                Assert.Contains("rescan", phone.NextAlert().Message);
                Assert.True(phone.WaitFor(() => phone.Screen is CustomScanPage));
            }
        }

        [Fact]
        public void JoiningOneEventStoresItAndOpensTheTabs()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.SignIn("1001");
                phone.Tap("Select an event to start meeting people");
                Assert.Contains("not select any events", phone.NextAlert().Message);

                // Choosing two events and pressing the one-event button gives an alert; the next
                // tap on the same title deselects it, leaving one event so Join succeeds.
                phone.Tap("Athens Cardiology Congress");
                phone.Tap("Thessaloniki Life Sciences Forum");
                phone.Tap("Select only one event to join");
                Assert.Contains("only one event", phone.NextAlert().Message);

                phone.Tap("Thessaloniki Life Sciences Forum");
                phone.Tap("Join event");
                Assert.True(phone.WaitFor(() => Bed.Shown(phone) is FunctionTab));
                // Attendee 1001 gets only the sharing and list tabs; event 11 is saved both in the
                // stored user's active events and in DataHandler's conference list.
                Assert.Equal(new[] { "SharingInfoPage", "ListPage" }, Tabs(phone));
                SavedUser stored = JsonConvert.DeserializeObject<SavedUser>(bed.Storage.Read("currentuser.txt"));
                Assert.Equal(new[] { 11 }, stored.myActiveConfs.Select(c => c.congressid));
                Assert.Equal(new[] { 11 }, new DataHandler().GetMyConferences().Select(c => c.congressid));
            }
            using (var bed = new Bed())
            {
                // In a fresh bed, attendee 1002 joining an event gets a MeetPage tab in front,
                // unlike 1001 above.
                Phone phone = bed.SignIn("1002");
                phone.Tap("Athens Cardiology Congress");
                phone.Tap("Join event");
                Assert.True(phone.WaitFor(() => Bed.Shown(phone) is FunctionTab));
                Assert.Equal(new[] { "MeetPage", "SharingInfoPage", "ListPage" }, Tabs(phone));
            }
        }

        [Fact]
        public void WithoutEventsTheButtonOpensTheContactList()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.SignIn("1001");
                // Two replies are set ahead for the two dialogs this route raises.
                phone.Answer(true, false);
                phone.Tap("Scan your self again");
                phone.NextAlert();
                Assert.True(phone.WaitFor(() => phone.Screen is CustomScanPage));
                // With the server stopped, the scan cannot be checked, so a warning and a
                // no-active-events alert follow and the page then offers the contact list instead.
                bed.StopServer();

                phone.Scan("not-a-badge");
                Assert.Equal("Warning!", phone.NextAlert().Title);
                Assert.Contains("not able to find any active events", phone.NextAlert().Message);
                Assert.True(phone.WaitFor(() => phone.Text("View your contact list") != null));
                phone.Tap("View your contact list");
                Assert.True(phone.WaitFor(() => phone.Screen is ListPage));
            }
        }
    }
}
