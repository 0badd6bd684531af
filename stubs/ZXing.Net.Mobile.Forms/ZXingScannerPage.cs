// Replacement for ZXing.Net.Mobile.Forms' ZXingScannerPage (not served here): a page that scans
// while it is on screen; the camera's decoded badge arrives through RaiseScanResult.
using System;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        public event Action<Result> OnScanResult;

        public bool IsScanning { get; set; }

        public bool RaiseScanResult(Result result)
        {
            if (!IsScanning)
                return false;
            OnScanResult?.Invoke(result);
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }
    }
}
