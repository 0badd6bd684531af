/*
 * UI tests of the contact list tab, seeded directly through DataHandler with events 11 and 12 of
 * two contacts each and a signed-in user file before the app starts. Contacts appear grouped under
 * their event. Tapping an event title shows its contacts. Add new contact copies contacts to the
 * phone's address book, one or the current selection, after a confirm and a success alert. The bin
 * icon deletes one contact or the whole selection from storage after a confirm. The footer opens
 * the privacy policy and the help carousel, each of which returns to the list.
 */
using System.Linq;
using App1.Host;
using Xamarin.Forms;
using Xunit;

namespace App1.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Returns only once a contact of event 12 is on screen, so callers start with event 12
        /// showing and event 11's contacts hidden.
        /// </summary>
        static Phone OpenList(Bed bed)
        {
            var dh = new DataHandler();
            // Each add is waited on, so both files are written before the app starts reading them
            // below.
            dh.AddConfIfNotExists(11, "Athens Cardiology Congress", dh.GetMyConferences()).Wait();
            dh.AddConfIfNotExists(12, "Thessaloniki Life Sciences Forum", dh.GetMyConferences()).Wait();
            foreach (var (id, name, conf) in new[] { (1001, "Papadopoulou Maria", 11), (1002, "Georgiou Nikos", 11), (1003, "Ioannou Eleni", 12), (1004, "Dimitriou Petros", 12) })
                dh.AddContactIfNotExist(conf, new Contact(id) { fname = name }, dh.GetMyAcquaintances()).Wait();
            bed.Storage.Write("currentuser.txt", Bed.SignedIn);
            Phone phone = bed.Start();
            phone.SelectTab("List");
            Assert.True(phone.WaitFor(() => phone.Text("Ioannou Eleni") != null));
            return phone;
        }

        static string[] Stored() => new DataHandler().GetMyAcquaintances().Select(c => c.fname).ToArray();

        /// <summary>
        /// Finds the tappable image that shares a StackLayout with the label of that name, which
        /// the tests use as that row's delete icon.
        /// </summary>
        static View Bin(Phone phone, string name)
        {
            return phone.Find<Image>(i => i.GestureRecognizers.Count > 0 && ((StackLayout)i.Parent).Children.OfType<Label>().Any(l => l.Text == name));
        }

        [Fact]
        public void ContactsAreListedPerEventAddedAndDeleted()
        {
            using (var bed = new Bed())
            {
                Phone phone = OpenList(bed);
                var texts = phone.OnScreen().OfType<Label>().Select(l => l.Text).ToList();
                // Event 12, added last, is drawn above event 11.
                Assert.True(texts.IndexOf("Thessaloniki Life Sciences Forum") < texts.IndexOf("Athens Cardiology Congress"));
                Assert.NotNull(phone.Text("Ioannou Eleni"));
                Assert.Null(phone.Text("Georgiou Nikos"));
                phone.Tap("Athens Cardiology Congress");
                Assert.NotNull(phone.Text("Georgiou Nikos"));

                // With no contact tapped, the confirm speaks of a single new contact, and only the
                // contact asserted below reaches the address book.
                phone.Tap("Add new contact");
                Assert.Contains("add a new contact", phone.NextAlert().Message);
                Assert.Equal("Success", phone.NextAlert().Title);
                Assert.Equal(new[] { "Ioannou Eleni" }, phone.AddressBook.Contacts.Select(c => c.fname));

                phone.Tap(Bin(phone, "Dimitriou Petros"));
                Assert.Contains("remove this contact", phone.NextAlert().Message);
                Assert.True(phone.WaitFor(() => phone.Text("Dimitriou Petros") == null));
                // Deleting also removes the contact from DataHandler's stored list, keeping the
                // order of the rest.
                Assert.Equal(new[] { "Papadopoulou Maria", "Georgiou Nikos", "Ioannou Eleni" }, Stored());

                // Tapping names selects them; the add and delete prompts then count the selection,
                // here 2.
                phone.Tap("Papadopoulou Maria");
                phone.Tap("Georgiou Nikos");
                phone.Tap("Add new contact");
                Assert.Contains("add 2 contacts", phone.NextAlert().Message);
                Assert.Equal("Success", phone.NextAlert().Title);
                // Three in all: the one added earlier plus the two selected.
                Assert.Equal(3, phone.AddressBook.Contacts.Count);

                // The bin on one selected row removes both selected contacts, so only the event-12
                // contact stays stored.
                phone.Tap(Bin(phone, "Georgiou Nikos"));
                Assert.Contains("remove 2", phone.NextAlert().Message);
                Assert.True(phone.WaitFor(() => phone.Text("Papadopoulou Maria") == null && phone.Text("Georgiou Nikos") == null));
                Assert.Equal(new[] { "Ioannou Eleni" }, Stored());
            }
        }

        [Fact]
        public void FooterOpensPrivacyPolicyAndHelp()
        {
            using (var bed = new Bed())
            {
                Phone phone = OpenList(bed);
                phone.Tap("PRIVACY POLICY");
                Assert.True(phone.WaitFor(() => phone.Screen is PrivacyPolicyPage));
                phone.Tap("< Back To Application");
                Assert.True(phone.WaitFor(() => phone.Screen is ListPage));

                phone.Tap("HELP");
                // HELP opens a CarouselPage of five pages; its tappable image closes it and
                // returns to the list.
                Assert.True(phone.WaitFor(() => phone.Screen.Parent is CarouselPage));
                Assert.Equal(5, phone.Run(() => ((CarouselPage)phone.Screen.Parent).Children.Count));
                phone.Tap(phone.Find<Image>(i => i.GestureRecognizers.Count > 0));
                Assert.True(phone.WaitFor(() => phone.Screen is ListPage));
            }
        }
    }
}
