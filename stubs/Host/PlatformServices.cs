// Stand-in for the Xamarin.Forms phone platform's services (Android): the main thread, timers,
// named font sizes and the app's assemblies. Nothing is drawn, so sizes and streams are plain.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace App1.Host
{
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.Current.Main.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            Phone.Current.Main.Post(_ => action(), null);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Phone.Current.StartTimer(interval, callback);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public string GetHash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public string GetMD5Hash(string input) => GetHash(input);

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Every view measures as an empty size here, whereas the Android platform measures the
        /// native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();

        /// <summary>
        /// Throws here, so animations fail; Android returns a working ticker.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException("No animations on the stand-in platform");

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("No image downloads on the stand-in platform");

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the stand-in platform");

        /// <summary>
        /// Does nothing here, whereas Xamarin.Forms on Android opens the address in another app.
        /// </summary>
        public void OpenUriAction(Uri uri)
        {
        }

        public void QuitApplication()
        {
        }
    }
}
