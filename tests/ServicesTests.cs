/*
 * Tests the meeting and acquaintance item managers directly against the running server once a user
 * is signed in. Meetings are saved, then listed in saving order with the signed-in user as
 * currentUserId, and deleted; with the server stopped, a save throws HttpRequestException.
 * Acquaintances are saved under the signed-in user, listed only for that owner, and deleted.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using App1.Host;
using Xunit;

namespace App1.Tests
{
    public class ServicesTests
    {
        [Fact]
        public async Task MeetingsAreSavedListedAndDeleted()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.Join("1002", "Athens Cardiology Congress");
                Assert.True(phone.WaitFor(() => phone.Screen is MeetPage) && phone.Scan("1001"));
                Assert.True(phone.WaitFor(() => phone.Screen is MeetComplete));
                // The managers act as this signed-in user, which is why every listed meeting
                // carries 1002 as currentUserId.
                Assert.Equal(1002L, User.id);

                var meetings = new MeetingItemManager(new MeetingRestService());
                await meetings.SaveMeetingAsync(new Meeting(11, 1004), 1004);
                var listed = await meetings.GetMeetingsAsync();
                // Saving order is kept: the scan's meeting with 1001 first, then the one saved
                // here with 1004.
                Assert.Equal(new[] { (11, 1002L, 1001L), (11, 1002L, 1004L) }, listed.Select(m => (m.conferenceId, m.currentUserId, m.secondUserId)));

                await meetings.DeleteMeetingAsync(listed[1]);
                Assert.Equal(new[] { 1001L }, (await meetings.GetMeetingsAsync()).Select(m => m.secondUserId));

                bed.StopServer();
                await Assert.ThrowsAsync<HttpRequestException>(() => meetings.SaveMeetingAsync(new Meeting(11, 1003), 1003));
            }
        }

        [Fact]
        public async Task AcquaintancesAreSavedListedAndDeleted()
        {
            using (var bed = new Bed())
            {
                // Acquaintances saved after this sign-in are filed under 1001, so a query for 1002
                // below finds none.
                bed.SignIn("1001");
                var acquaintances = new AcquaintanceItemManager(new AcquaintanceRestService());
                await acquaintances.SaveAcquaintanceAsync(new Contact(1004) { fname = "Dimitriou Petros", confid = 11 });
                var listed = await acquaintances.GetAcquaintancesAsync(1001, 1004, "1234");
                Assert.Equal(new[] { (1004L, "Dimitriou Petros", 11) }, listed.Select(c => (c.contactid, c.fname, c.confid)));
                Assert.Empty(await acquaintances.GetAcquaintancesAsync(1002, 0, "1234"));

                // Deleting the listed contact removes it on the server, so the same query comes
                // back empty.
                await acquaintances.DeleteAcquaintanceAsync(listed[0]);
                Assert.Empty(await acquaintances.GetAcquaintancesAsync(1001, 1004, "1234"));
            }
        }
    }
}
