/*
 * Tests DataHandler's stored conference and contact lists, each test inside its own Storage scope
 * that is disposed at the end. Three rules are covered. A contact is unique per contactid and
 * event id, and a later add updates the earlier entry in place. A conference is added only once
 * per congressid and keeps its first name. With nothing stored, both lists read back empty rather
 * than failing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace App1.Tests
{
    public class DataHandlerTests
    {
        [Fact]
        public async Task ContactIsKeyedByContactAndEvent()
        {
            using (new Storage())
            {
                var dh = new DataHandler();
                await dh.AddContactIfNotExist(1, new Contact(7) { fname = "Old", email = "old@x" }, dh.GetMyAcquaintances());
                // Same contactid 7 and event 1 as the line above, so the first entry takes the new
                // name and email and the count does not grow; event 2 on the next line makes a
                // second entry.
                await dh.AddContactIfNotExist(1, new Contact(7) { fname = "New", email = "new@x" }, dh.GetMyAcquaintances());
                await dh.AddContactIfNotExist(2, new Contact(7) { fname = "Other" }, dh.GetMyAcquaintances());

                List<Contact> stored = dh.GetMyAcquaintances();
                Assert.Equal(2, stored.Count);
                Assert.Equal(("New", "new@x", 1), (stored[0].fname, stored[0].email, stored[0].confid));
                Assert.Equal(("Other", 2), (stored[1].fname, stored[1].confid));
            }
        }

        [Fact]
        public async Task ConferenceIsAddedOnceById()
        {
            using (new Storage())
            {
                var dh = new DataHandler();
                await dh.AddConfIfNotExists(3, "Cardiology", dh.GetMyConferences());
                // Id 3 again with another name is ignored, leaving the first name; id 4 on the
                // next line reuses that name but is still added, because only the id is compared.
                await dh.AddConfIfNotExists(3, "Renamed", dh.GetMyConferences());
                await dh.AddConfIfNotExists(4, "Cardiology", dh.GetMyConferences());

                List<Conference> stored = dh.GetMyConferences();
                Assert.Equal(new[] { 3, 4 }, stored.ConvertAll(c => c.congressid));
                Assert.Equal("Cardiology", stored[0].congname);
            }
        }

        [Fact]
        public void MissingFilesReadAsEmptyLists()
        {
            using (new Storage())
            {
                var dh = new DataHandler();
                Assert.Empty(dh.GetMyConferences());
                Assert.Empty(dh.GetMyAcquaintances());
            }
        }
    }
}
