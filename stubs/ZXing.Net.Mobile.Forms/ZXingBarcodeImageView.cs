// Replacement for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView (not served here): encodes its
// value with ZXing.Net into the matrix a renderer would draw.
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public BarcodeFormat BarcodeFormat { get; set; }

        public EncodingOptions BarcodeOptions { get; set; } = new EncodingOptions();

        public string BarcodeValue { get; set; }

        public BitMatrix Matrix
        {
            get { return new MultiFormatWriter().encode(BarcodeValue, BarcodeFormat, BarcodeOptions.Width, BarcodeOptions.Height, BarcodeOptions.Hints); }
        }
    }
}
