/*
 * Tests the master-detail sign-in: scanning on the login screen, mailing and checking a validation
 * pin, then confirming or rejecting the shown identity. The helpers chain. ToPinPage signs in with
 * a badge, swaps MainPage for the master-detail page and scans through the login icon until the
 * pin page opens. ToConfirmPage then resends the pin, reads it from the last mail, types it and
 * taps the check icon until the confirm page opens. Each test uses a fresh bed and reads the
 * stored user flags after each step.
 */
using System.Linq;
using App1.Host;
using Newtonsoft.Json;
using EventServer;
using Xamarin.Forms;
using Xunit;
using ZXing.Net.Mobile.Forms;

namespace App1.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// Images whose source is not a FileImageSource give null here and never match.
        /// </summary>
        static Image Icon(Phone phone, string file) => phone.Find<Image>(i => (i.Source as FileImageSource)?.File == file);

        static SavedUser Stored(Bed bed) => JsonConvert.DeserializeObject<SavedUser>(bed.Storage.Read("currentuser.txt"));

        /// <summary>
        /// After a badge sign-in, the master-detail sign-in up to the pin page.
        /// </summary>
        static Phone ToPinPage(Bed bed)
        {
            Phone phone = bed.SignIn("1001");
            phone.Run(() => phone.App.MainPage = new MainPageCS());
            return ScanOnLoginScreen(phone);
        }

        static Phone ScanOnLoginScreen(Phone phone)
        {
            phone.Tap(Icon(phone, "Images/qr_dots_icon_white.png"));
            Assert.True(phone.WaitFor(() => phone.Screen is ZXingScannerPage));
            Assert.True(phone.Scan("1001"));
            Assert.True(phone.WaitFor(() => phone.Screen is PinPage));
            return phone;
        }

        /// <summary>
        /// Resends the pin and types the one the server mailed.
        /// </summary>
        static Phone ToConfirmPage(Bed bed)
        {
            Phone phone = ToPinPage(bed);
            phone.Tap("Resend email");
            Assert.Equal("Success", phone.NextAlert().Title);
            // The pin is the last space-separated word of the newest mail body, matching the check
            // that the body ends with the stored pin.
            string pin = bed.Store.Outbox.Last().Body.Split(' ').Last();
            phone.Type(phone.Find<Entry>(), pin);
            phone.Tap(Icon(phone, "Images/check_icon_white.png"));
            Assert.True(phone.WaitFor(() => phone.Screen is ConfirmPage));
            return phone;
        }

        [Fact]
        public void MasterDetailSignInScansAndAsksForThePin()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.SignIn("1001");
                phone.Run(() => phone.App.MainPage = new MainPageCS());
                // The master menu must hold exactly three items.
                Assert.Equal(3, phone.Find<MasterPageCS>().ListView.ItemsSource.Cast<MasterPageItem>().Count());
                Assert.NotNull(phone.Text("Scan your badge"));

                ScanOnLoginScreen(phone);
                SavedUser stored = Stored(bed);
                Assert.Equal((1001L, true), (stored.id, stored.scanned));
                // Scanning here already stores a digits-only validation pin.
                Assert.Matches("^[0-9]+$", stored.validationPin);
            }
        }

        [Fact]
        public void MailedPinValidatesAndAWrongOneIsRefused()
        {
            using (var bed = new Bed())
            {
                Phone phone = ToPinPage(bed);
                // The filter opens a carousel, and tapping its image that has a gesture recognizer
                // must lead back to the pin page.
                phone.TapToolbar("Filter");
                Assert.True(phone.WaitFor(() => phone.Screen.Parent is CarouselPage));
                phone.Tap(phone.Find<Image>(i => i.GestureRecognizers.Count > 0));
                Assert.True(phone.WaitFor(() => phone.Screen is PinPage));

                phone.Tap("Resend email");
                var sent = phone.NextAlert();
                Assert.Equal("Success", sent.Title);
                Assert.Contains("maria.papadopoulou@example.org", sent.Message);
                // Single also asserts that one resend produced exactly one mail.
                Mail mail = bed.Store.Outbox.Single();
                Assert.Equal("maria.papadopoulou@example.org", mail.To);
                Assert.EndsWith(Stored(bed).validationPin, mail.Body);

                // Prefixing the right pin with zeros makes it wrong, so the page stays and
                // validated is only set by the real pin typed in ToConfirmPage.
                phone.Type(phone.Find<Entry>(), "0000" + Stored(bed).validationPin);
                phone.Tap(Icon(phone, "Images/check_icon_white.png"));
                Assert.Contains("correct pin", phone.NextAlert().Message);
                Assert.IsType<PinPage>(phone.Screen);

                phone = ToConfirmPage(bed);
                Assert.True(Stored(bed).validated);
            }
        }

        [Fact]
        public void ConfirmationOpensMeOrReturnsToTheScanner()
        {
            using (var bed = new Bed())
            {
                Phone phone = ToConfirmPage(bed);
                Assert.NotNull(phone.Text("Are you Papadopoulou Maria"));
                phone.Tap(Icon(phone, "Images/check_icon_white.png"));
                Assert.True(phone.WaitFor(() => phone.Screen is SharingInfoPage));
                SavedUser stored = Stored(bed);
                Assert.True(stored.confirmed && stored.shareDictionary["name"]);
                // Confirming stores sharing with the name entry turned on and shareInfo as exactly
                // this string.
                Assert.Equal("111111", stored.shareInfo);
            }
            // A second bed lets the reject path start from empty storage and an empty outbox.
            using (var bed = new Bed())
            {
                Phone phone = ToConfirmPage(bed);
                phone.Tap(Icon(phone, "Images/cancel_icon_white.png"));
                Assert.Contains("scan the correct badge", phone.NextAlert().Message);
                Assert.True(phone.WaitFor(() => phone.Screen is CustomScanPage));
                SavedUser stored = Stored(bed);
                // Rejecting clears all three flags, returning the stored user to the state before
                // any scan.
                Assert.False(stored.confirmed || stored.validated || stored.scanned);
            }
        }
    }
}
