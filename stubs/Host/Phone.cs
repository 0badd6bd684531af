// Stand-in for the phone platform that loads the app (Forms.Init, then LoadApplication): it
// enables every page and view put under the Application, tells pages when they come on screen
// and go, shows alerts (recording them and answering from a queue, else with the accept
// button), and lets a caller find, tap and type into what is on screen, pick a tab and hold a
// badge in front of the camera.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing;
using ZXing.Net.Mobile.Forms;

namespace App1.Host
{
    public class Phone : IDisposable
    {
        public static Phone Current { get; private set; }

        internal MainThread Main { get; }
        readonly List<Timer> timers = new List<Timer>();
        readonly HashSet<Element> enabled = new HashSet<Element>();
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        readonly Queue<bool> answers = new Queue<bool>();
        int taken;
        Page shown;

        public Application App { get; private set; }
        public Vibration Vibration { get; } = new Vibration();
        public AddressBook AddressBook { get; } = new AddressBook();
        public List<Exception> Errors { get; } = new List<Exception>();

        Phone()
        {
            Main = new MainThread(e => { lock (Errors) Errors.Add(e); Console.Error.WriteLine(e); });
        }

        /// <summary>
        /// Turns the phone on and loads the application that create makes, on the main thread.
        /// The setting MEETME_SERVER, when set, points the app at that event server.
        /// </summary>
        public static Phone Start(Func<Application> create)
        {
            string server = Environment.GetEnvironmentVariable("MEETME_SERVER");
            if (!string.IsNullOrEmpty(server))
                Constants.MainURL = server.TrimEnd('/') + new Uri(Constants.MainURL).PathAndQuery;
            Current?.Dispose();
            var phone = Current = new Phone();
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.RegisterSingleton<VibrationInterface>(phone.Vibration);
            DependencyService.RegisterSingleton<SaveContactInterface>(phone.AddressBook);
            MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, phone.ShowAlert);
            phone.Run(() =>
            {
                phone.App = create();
                phone.App.DescendantAdded += (s, e) => phone.Enable(e.Element);
                phone.App.ModalPushed += (s, e) => phone.Enable(e.Modal);
                phone.App.ModalPopped += (s, e) => phone.Refresh();
                phone.App.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage") phone.Enable(phone.App.MainPage); };
                phone.Enable(phone.App.MainPage);
            });
            return phone;
        }

        public T Run<T>(Func<T> func) => Main.Invoke(func);

        public void Run(Action action) => Main.Invoke(() => { action(); return true; });

        /// <summary>
        /// Waits until the condition, checked on the main thread, holds; false after the timeout.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int milliseconds = 15000)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (!Run(condition))
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(50);
            }
            return true;
        }

        public AlertArguments[] Alerts => Run(() => alerts.ToArray());

        /// <summary>
        /// Answers the next alerts that offer two buttons: true taps accept, false cancel.
        /// </summary>
        public void Answer(params bool[] choices) => Run(() => { foreach (bool c in choices) answers.Enqueue(c); });

        /// <summary>
        /// Waits for the next alert not taken yet; null when none comes before the timeout.
        /// </summary>
        public AlertArguments NextAlert(int milliseconds = 15000)
        {
            return WaitFor(() => alerts.Count > taken, milliseconds) ? Run(() => alerts[taken++]) : null;
        }

        void ShowAlert(Page sender, AlertArguments args)
        {
            alerts.Add(args);
            bool choice = args.Accept == null || answers.Count == 0 || answers.Dequeue();
            Main.Post(_ => args.SetResult(choice), null);
        }

        /// <summary>
        /// The page on screen: the top modal page, else the main page, down to the shown page of
        /// each navigation, tabbed, carousel or master-detail page.
        /// </summary>
        public Page Screen => Run(() => Leaf(Root()));

        Page Root()
        {
            IReadOnlyList<Page> modals = App.MainPage?.Navigation.ModalStack;
            return modals != null && modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
        }

        static Page Leaf(Page page)
        {
            if (page is MasterDetailPage md)
                return Leaf(md.Detail);
            if (page is IPageContainer<Page> container && container.CurrentPage != null)
                return Leaf(container.CurrentPage);
            return page;
        }

        /// <summary>
        /// Every element on screen: hidden views and pages not shown are left out.
        /// </summary>
        public List<Element> OnScreen() => Run(() => Shown(Root()).ToList());

        static IEnumerable<Element> Shown(Element element)
        {
            if (element == null || (element is VisualElement v && !v.IsVisible))
                yield break;
            yield return element;
            IEnumerable<Element> children = element.LogicalChildren;
            if (element is MasterDetailPage md)
                children = new Element[] { md.Master, md.Detail };
            else if (element is IPageContainer<Page> container)
                children = new Element[] { container.CurrentPage };
            foreach (Element child in children.ToList())
                foreach (Element e in Shown(child))
                    yield return e;
        }

        public T Find<T>(Func<T, bool> match = null) where T : Element
        {
            return OnScreen().OfType<T>().FirstOrDefault(e => match == null || match(e));
        }

        /// <summary>
        /// The label or button on screen that shows this text.
        /// </summary>
        public View Text(string text)
        {
            return Find<View>(v => (v as Label)?.Text == text || (v as Button)?.Text == text);
        }

        /// <summary>
        /// Taps the element as a finger would: the innermost button or view with a tap gesture
        /// at or around it takes the tap.
        /// </summary>
        public void Tap(Element element)
        {
            Run(() =>
            {
                for (Element e = element; e != null; e = e.Parent)
                {
                    if (e is Button button)
                    {
                        ((IButtonController)button).SendClicked();
                        return;
                    }
                    var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps != null && taps.Count > 0)
                    {
                        taps.ForEach(t => t.SendTapped((View)e));
                        return;
                    }
                }
                throw new InvalidOperationException("Nothing there takes a tap");
            });
        }

        public void Tap(string text)
        {
            View view = Text(text) ?? throw new InvalidOperationException("No \"" + text + "\" on screen");
            Tap(view);
        }

        public void TapToolbar(string text)
        {
            Run(() => ((IMenuItemController)Leaf(Root()).ToolbarItems.First(t => t.Text == text)).Activate());
        }

        public void Type(Entry entry, string text) => Run(() => entry.Text = text);

        public void Toggle(Switch toggle) => Run(() => toggle.IsToggled = !toggle.IsToggled);

        public void SelectTab(string title)
        {
            Run(() =>
            {
                TabbedPage tabs = Shown(Root()).OfType<TabbedPage>().First();
                tabs.CurrentPage = tabs.Children.First(p => p.Title == title);
            });
        }

        /// <summary>
        /// Holds a badge in front of the camera: the scanner on screen gets its text, if it is
        /// scanning. False when no scanner took it.
        /// </summary>
        public bool Scan(string badge)
        {
            var result = new Result(badge, null, null, BarcodeFormat.QR_CODE);
            return Run(() =>
            {
                if (Leaf(Root()) is ZXingScannerPage page)
                    return page.RaiseScanResult(result);
                return Shown(Root()).OfType<ZXingScannerView>().FirstOrDefault()?.RaiseScanResult(result) ?? false;
            });
        }

        void Enable(Element element)
        {
            if (element == null)
                return;
            foreach (Element e in new[] { element }.Concat(element.Descendants()))
            {
                if (!enabled.Add(e))
                    continue;
                if (e is VisualElement v)
                    v.IsPlatformEnabled = true;
                if (e is NavigationPage nav)
                {
                    nav.Pushed += (s, a) => Refresh();
                    nav.Popped += (s, a) => Refresh();
                }
                if (e is Page p)
                    p.PropertyChanged += (s, a) =>
                    {
                        if (a.PropertyName == "CurrentPage" || a.PropertyName == "Detail")
                            Refresh();
                    };
            }
            Refresh();
        }

        /// <summary>
        /// After the work at hand, tells the page that left the screen and the page that came on.
        /// </summary>
        void Refresh()
        {
            Main.Post(_ =>
            {
                Page now = App.MainPage == null ? null : Leaf(Root());
                if (now == shown)
                    return;
                Page old = shown;
                shown = now;
                old?.SendDisappearing();
                now?.SendAppearing();
            }, null);
        }

        internal void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Main.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
            lock (timers)
                timers.Add(timer);
        }

        public void Dispose()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            lock (timers)
                timers.ForEach(t => t.Dispose());
            Main.Stop();
            if (Current == this)
                Current = null;
        }
    }
}
