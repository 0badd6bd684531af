/*
 * Checks which page the app opens with, depending on the user record seeded in storage before
 * start. StartWith writes the record when one is given, starts the phone and waits for any screen.
 * It asserts no errors and reads MainPage through phone.Run before disposing the bed. A stored
 * record only skips the scanner when its scanned flag is true.
 */
using System.Linq;
using App1.Host;
using Xamarin.Forms;
using Xunit;

namespace App1.Tests
{
    public class StartTests
    {
        static Page StartWith(string storedUser)
        {
            using (var bed = new Bed())
            {
                if (storedUser != null)
                    bed.Storage.Write("currentuser.txt", storedUser);
                Phone phone = bed.Start();
                // The wait result is not asserted, so a missing screen shows up in the type checks
                // that follow.
                phone.WaitFor(() => phone.Screen != null);
                Assert.Empty(phone.Errors);
                return phone.Run(() => phone.App.MainPage);
            }
        }

        [Fact]
        public void StartShowsScannerUntilAScannedUserIsStored()
        {
            var none = Assert.IsType<NavigationPage>(StartWith(null));
            Assert.IsType<CustomScanPage>(none.CurrentPage);

            var signedIn = Assert.IsType<NavigationPage>(StartWith(Bed.SignedIn));
            var tabs = Assert.IsType<FunctionTab>(signedIn.CurrentPage);
            Assert.Equal(new[] { "Meet", "Me", "List" }, tabs.Children.Select(p => p.Title));
            Assert.IsType<MeetPage>(tabs.CurrentPage);

            // Same record with only the scanned flag flipped, which is enough to send the app back
            // to the scanner.
            var notScanned = Assert.IsType<NavigationPage>(StartWith(Bed.SignedIn.Replace("\"scanned\":true", "\"scanned\":false")));
            Assert.IsType<CustomScanPage>(notScanned.CurrentPage);
        }
    }
}
