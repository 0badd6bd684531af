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
            Xunit.Assert.True(phone.WaitFor(() => phone.Run(() => ((Xamarin.Forms.NavigationPage)phone.App.MainPage).CurrentPage) is FunctionTab));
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
