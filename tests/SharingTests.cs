/*
 * UI tests of the Me tab, where users see their own details and a QR code and choose what to
 * share. The code must decode to the user's id. A switch change reaches the stored user and the
 * server only once Start meeting people succeeds; a rejected token leaves both unchanged. Another
 * attendee who then scans this user gets only the shared fields. A stored user missing details
 * shows a placeholder. An attendee shown no switches keeps the full mask, and an accepted rescan
 * clears the stored user's active events.
 */
using System.Linq;
using App1.Host;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;

namespace App1.Tests
{
    public class SharingTests
    {
        [Fact]
        public void SharingChoicesReachTheServerAndThoseWhoMeet()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.Join("1001", "Athens Cardiology Congress");
                Assert.True(phone.WaitFor(() => phone.Screen is SharingInfoPage));
                Assert.NotNull(phone.Text("Papadopoulou Maria"));
                Assert.NotNull(phone.Text("1001"));
                // The barcode view's bit matrix becomes a grey image, set bits black and others
                // white, and ZXing decodes it as a pure barcode to prove the code holds the id.
                var matrix = phone.Find<ZXingBarcodeImageView>().Matrix;
                var pixels = new byte[matrix.Width * matrix.Height];
                for (int i = 0; i < pixels.Length; i++)
                    pixels[i] = matrix[i % matrix.Width, i / matrix.Width] ? (byte)0 : (byte)255;
                var image = new BinaryBitmap(new HybridBinarizer(new RGBLuminanceSource(pixels, matrix.Width, matrix.Height, RGBLuminanceSource.BitmapFormat.Gray8)));
                var hints = new System.Collections.Generic.Dictionary<DecodeHintType, object> { [DecodeHintType.PURE_BARCODE] = true };
                Assert.Equal("1001", new QRCodeReader().decode(image, hints).Text);

                View email = phone.Text("Email: (maria.papadopoulou@example.org)");
                // The switch toggled is the one in the same grid row as the email label.
                phone.Toggle(phone.Find<Switch>(s => Grid.GetRow(s) == Grid.GetRow(email)));
                phone.Tap("HELP");
                Assert.True(phone.WaitFor(() => phone.Screen.Parent is CarouselPage));
                phone.Tap(phone.Find<Image>(i => i.GestureRecognizers.Count > 0));
                Assert.True(phone.WaitFor(() => phone.Screen is SharingInfoPage));
                // With the server clock ten minutes ahead, saving fails with the date-and-time
                // alert, the server mask stays 111111 and the page does not change.
                bed.Server.Configuration["ClockOffsetMinutes"] = "10";
                phone.Tap("Start meeting people");
                Assert.Contains("check your device date and time", phone.NextAlert().Message);
                Assert.Equal("111111", bed.Store.Find("1001").mask);
                Assert.IsType<SharingInfoPage>(phone.Screen);
                bed.Server.Configuration["ClockOffsetMinutes"] = "0";
                phone.Tap("Start meeting people");
                Assert.True(phone.WaitFor(() => Bed.Shown(phone) is FunctionTab tabs && tabs.Children.Count == 3));
                // Mask 111101 follows the server's field order fname, occupation, profession,
                // scientific_title, email, phone, so the cleared fifth digit withholds the email.
                Assert.Equal("111101", JsonConvert.DeserializeObject<SavedUser>(bed.Storage.Read("currentuser.txt")).shareInfo);
                Assert.Equal("111101", bed.Store.Find("1001").mask);

                // In a second Storage scope, attendee 1002 scans 1001 and stores the name but a
                // null email, as the new mask withholds it.
                using (var other = new Storage())
                {
                    phone = bed.Join("1002", "Athens Cardiology Congress");
                    Assert.True(phone.Scan("1001"));
                    Assert.True(phone.WaitFor(() => phone.Screen is MeetComplete));
                    Contact met = new DataHandler().GetMyAcquaintances().Single();
                    Assert.Equal(("Papadopoulou Maria", null), (met.fname, met.email));
                }
            }
        }

        [Fact]
        public void MissingDetailsOfTheStoredUserSayNoneAvailable()
        {
            using (var bed = new Bed())
            {
                // Adds crmcontact to the signed-in user file; the Me tab must then show the
                // no-email placeholder.
                bed.Storage.Write("currentuser.txt", Bed.SignedIn.Replace("\"scanned\":true", "\"scanned\":true,\"crmcontact\":true"));
                Phone phone = bed.Start();
                phone.SelectTab("Me");
                Assert.True(phone.WaitFor(() => phone.Text("No email available") != null));
                // False means the wait for the placeholder to vanish timed out after 2000 ms, so
                // it stayed.
                Assert.False(phone.WaitFor(() => phone.Text("No email available") == null, 2000));
            }
        }

        [Fact]
        public void WithoutCrmThereAreNoSwitchesAndRescanClearsTheEvent()
        {
            using (var bed = new Bed())
            {
                Phone phone = bed.Join("1002", "Athens Cardiology Congress");
                var first = Bed.Shown(phone);
                phone.SelectTab("Me");
                Assert.True(phone.WaitFor(() => phone.Screen is SharingInfoPage));
                // No switch is drawn for 1002; starting still opens a new FunctionTab and leaves
                // the server mask at the full 111111.
                Assert.Null(phone.Find<Switch>());
                phone.Tap("Start meeting people");
                Assert.True(phone.WaitFor(() => Bed.Shown(phone) is FunctionTab tabs && tabs != first));
                Assert.Equal("111111", bed.Store.Find("1002").mask);

                phone.SelectTab("Me");
                // The rescan is accepted in advance; afterwards the stored user's list of active
                // events is empty.
                phone.Answer(true);
                phone.Tap("Scan yourself again");
                Assert.Contains("rescan", phone.NextAlert().Message);
                Assert.True(phone.WaitFor(() => phone.Screen is CustomScanPage));
                Assert.Empty(JsonConvert.DeserializeObject<SavedUser>(bed.Storage.Read("currentuser.txt")).myActiveConfs);
            }
        }
    }
}
