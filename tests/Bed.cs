using System;
using System.Linq;
using App1.Host;
using EventServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace App1.Tests
{
    /// <summary>
    /// One test's world: a fresh storage folder and a fresh event server on 127.0.0.1 that the
    /// phone is pointed at.
    /// </summary>
    public class Bed : IDisposable
    {
        public Storage Storage { get; } = new Storage();
        public WebApplication Server { get; }
        public Store Store { get; }
        public Phone Phone { get; private set; }

        public Bed()
        {
            Server = EventServer.Server.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
            Server.StartAsync().GetAwaiter().GetResult();
            Store = Server.Services.GetRequiredService<Store>();
            Environment.SetEnvironmentVariable("MEETME_SERVER", Server.Urls.First());
        }

        /// <summary>
        /// A stored user as the badge sign-in leaves it, everything shared, no event joined.
        /// </summary>
        public const string SignedIn = "{\"id\":1001,\"fname\":\"Papadopoulou Maria\",\"scanned\":true,\"shareInfo\":\"111111\"," +
            "\"shareDictionary\":{\"name\":true,\"email\":true,\"phone\":true,\"occupation\":true,\"profession\":true,\"scientific_field\":true}}";

        /// <summary>
        /// The page in the navigation page that is the app's main page.
        /// </summary>
        public static Xamarin.Forms.Page Shown(Phone phone)
        {
            return phone.Run(() => ((Xamarin.Forms.NavigationPage)phone.App.MainPage).CurrentPage);
        }

        public Phone Start()
        {
            return Phone = Phone.Start(() => new App());
        }

        /// <summary>
        /// Starts the app and signs in with the badge, up to the loaded Events page.
        /// </summary>
        public Phone SignIn(string badge)
        {
            Phone phone = Start();
            phone.Scan(badge);
            Xunit.Assert.Equal("Welcome", phone.NextAlert()?.Title);
            Xunit.Assert.True(phone.WaitFor(() => phone.Text("Scan your self again") != null));
            return phone;
        }

        /// <summary>
        /// Signs in, joins the event and waits for the tabs it opens.
        /// </summary>
        public Phone Join(string badge, string eventName)
        {
            Phone phone = SignIn(badge);
            phone.Tap(eventName);
            phone.Tap("Join event");
            Xunit.Assert.True(phone.WaitFor(() => Shown(phone) is FunctionTab));
            return phone;
        }

        public void StopServer()
        {
            Server.StopAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            Phone?.Dispose();
            StopServer();
            Storage.Dispose();
        }
    }
}
