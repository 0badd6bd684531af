// Replacement for ZXing.Net.Mobile.Forms' ZXingScannerView (not served here). The camera is a
// device: a decoded badge reaches the view through RaiseScanResult, and only while the view is
// scanning and analysing, as a camera's frames would.
using System;
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerView : View
    {
        public event Action<Result> OnScanResult;

        public bool IsScanning { get; set; }

        public bool IsAnalyzing { get; set; } = true;

        public bool IsTorchOn { get; set; }

        public bool HasTorch { get; }

        public void AutoFocus()
        {
        }

        public bool RaiseScanResult(Result result)
        {
            if (!IsScanning || !IsAnalyzing)
                return false;
            OnScanResult?.Invoke(result);
            return true;
        }
    }
}
