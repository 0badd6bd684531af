// Replacement for ZXing.Net.Mobile.Forms' ZXingDefaultOverlay (not served here): the texts and
// the flash button shown over the camera.
using System;
using Xamarin.Forms;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingDefaultOverlay : Grid
    {
        public event EventHandler FlashButtonClicked;

        public string TopText { get; set; }

        public string BottomText { get; set; }

        public bool ShowFlashButton { get; set; }
    }
}
