// The start: the stand-in phone loads the app (against the event server MEETME_SERVER names); each argument is then scanned as a badge. After
// each step it prints the alerts shown and the page on screen.
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using App1;
using App1.Host;
using Xamarin.Forms;

using Phone phone = Phone.Start(() => new App());
int printed = 0;
Settle();
foreach (string badge in args)
{
    Console.WriteLine("scan " + badge + (phone.Scan(badge) ? "" : ": no scanner on screen"));
    Settle();
}

// Waits until nothing has changed for a while, then prints what came up.
void Settle()
{
    string last = null;
    var quiet = Stopwatch.StartNew();
    var total = Stopwatch.StartNew();
    while (quiet.ElapsedMilliseconds < 1500 && total.ElapsedMilliseconds < 20000)
    {
        Thread.Sleep(100);
        string now = phone.Alerts.Length + Describe();
        if (now != last)
        {
            last = now;
            quiet.Restart();
        }
    }
    foreach (var alert in phone.Alerts.Skip(printed))
        Console.WriteLine("alert: " + alert.Title + ": " + alert.Message.Replace("\n", " "));
    printed = phone.Alerts.Length;
    Console.WriteLine(Describe());
}

string Describe()
{
    return phone.Run(() =>
    {
        string path = "screen:";
        for (Page page = phone.App.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
        {
            path += " " + page.GetType().Name + (string.IsNullOrEmpty(page.Title) ? "" : " \"" + page.Title + "\"");
            if (page is TabbedPage tabs)
                path += " [" + string.Join(", ", tabs.Children.Select(t => t == tabs.CurrentPage ? t.Title + "*" : t.Title)) + "]";
        }
        var texts = phone.OnScreen().Select(e => (e as Label)?.Text ?? (e as Button)?.Text).Where(t => !string.IsNullOrWhiteSpace(t));
        return path + "\n  shows: " + string.Join(" | ", texts.Select(t => t.Replace("\n", " ")));
    });
}
