// Stands in for the phone platform: boots the platform part (UI thread, Xamarin.Forms platform
// services, the app's platform services, the device stand-ins' state), starts the app, shows its
// pages (appearing, platform enabled) and waits for it to settle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace meltetix.Host
{
    /// <summary>
    /// The phone: Boot sets up the platform, StartApp starts the app on it.
    /// </summary>
    public static class Phone
    {
        static readonly object sayLock = new object();
        static readonly List<string> messages = new List<string>();
        static bool booted;
        static bool started;
        static Page shownRoot;
        static Page shownPage;
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Page, object> seenPages = new System.Runtime.CompilerServices.ConditionalWeakTable<Page, object>();

        /// <summary>The phone's UI thread (Xamarin.Forms' main thread).</summary>
        public static UiThread Ui { get; private set; }

        /// <summary>The data folder: the user's home (documents under it) and the device stand-ins' files.</summary>
        public static string DataDir { get; private set; }

        /// <summary>The company server's address, without a final slash.</summary>
        public static string ServerUrl { get; private set; }

        /// <summary>The running app, after StartApp.</summary>
        public static App App { get; private set; }

        /// <summary>The folders of the app (IAppFileSystem).</summary>
        public static HostAppFileSystem Files { get; private set; }

        /// <summary>When true (the default), what the phone says is also written to the console.</summary>
        public static bool Echo { get; set; } = true;

        /// <summary>Raised for each line the phone says (dialogs, opened URLs, the stand-ins' log, errors).</summary>
        public static event Action<string> Said;

        /// <summary>
        /// Sets up the platform: culture it-IT, the UI thread, Device.PlatformServices and
        /// Device.Info, the dialogs, the DependencyService implementations, the data folder (HOME
        /// and the device stand-ins' files) and the server settings. Can be called again (tests)
        /// to point the phone at another data folder or server; the UI thread stays.
        /// </summary>
        public static void Boot(string dataDir, string serverUrl)
        {
            var culture = new CultureInfo("it-IT");
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;

            DataDir = Path.GetFullPath(dataDir);
            ServerUrl = serverUrl.TrimEnd('/');
            Directory.CreateDirectory(DataDir);
            // The user's documents folder (SpecialFolder.MyDocuments, used by the app directly)
            // is HOME/Documents, and .NET only gives it when the folder exists.
            Environment.SetEnvironmentVariable("HOME", DataDir);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Directory.CreateDirectory(Path.Combine(DataDir, "Documents"));

            if (!booted)
            {
                booted = true;
                Out = Console.Out;
                Console.SetOut(new ConsoleCapture(Out));
                Console.SetError(new ConsoleCapture(Console.Error));
                Ui = new UiThread(culture);
                Ui.Unhandled = ex => Say("crash: " + ex);
                Ui.AfterWork = SyncPages;
                AppDomain.CurrentDomain.UnhandledException += (s, e) => Say("crash: " + e.ExceptionObject);
                HttpWatch.Start();
                Device.PlatformServices = new HostPlatformServices(Ui, () => Path.Combine(DataDir, "isolated"));
                Device.Info = new HostDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Dialogs.Subscribe();
            }

            Files = new HostAppFileSystem(DataDir);
            Ui.Invoke(() =>
            {
                DependencyService.Register<ISystemResourcesProvider, HostSystemResourcesProvider>();
                DependencyService.RegisterSingleton<IUpdateAppDependency>(new HostUpdateApp());
                DependencyService.RegisterSingleton<INotificationService>(new HostNotificationService());
                DependencyService.RegisterSingleton<IDeviceOrientation>(new HostDeviceOrientation());
                DependencyService.RegisterSingleton<IAppFileSystem>(Files);
            });

            StandIns.Boot(DataDir);

            meltetix.Helpers.Settings.CustomServerSelected = true;
            meltetix.Helpers.Settings.CustomServerUrl = ServerUrl;
            meltetix.Helpers.Settings.VersionApiUrl = ServerUrl + "/api/app.php";
            meltetix.Helpers.Settings.VisirunServerUrl = ServerUrl + "/public/Server.php";
        }

        /// <summary>
        /// Starts the app as the phone's launcher does: creates `new meltetix.App()` on the UI
        /// thread, sends it start and shows its main page; then waits for it to settle. A second
        /// call starts a new app instance (the old one's popups and dialogs are dropped).
        /// </summary>
        public static App StartApp()
        {
            if (!booted)
                throw new InvalidOperationException("Phone.Boot first");
            // A new launch, as a new process of the app: the stores read their files again and
            // VersionTracking counts this launch.
            Xamarin.Essentials.Platform.DataFolder = DataDir;
            Ui.Invoke(() =>
            {
                started = false;
                shownRoot = null;
                shownPage = null;
                Dialogs.Clear();
                Commands.Restart();
                Screen.Forget();
                StandIns.ClearPopups();
                App.ScreenWidth = 360;
                App.ScreenHeight = 640;
                HostPlatformServices.Launch++;
                App = new App();
                App.SendStart();
                started = true;
                SyncPages();
            });
            Settle();
            return App;
        }

        /// <summary>
        /// Waits until the app is quiet: nothing queued on the UI thread for quietMs, no animation
        /// running, no HTTP request in flight; at most maxMs.
        /// </summary>
        public static void Settle(int quietMs = 300, int maxMs = 5000)
        {
            var clock = Stopwatch.StartNew();
            while (clock.ElapsedMilliseconds < maxMs)
            {
                if (Ui.IsIdle && Ui.QuietMs >= quietMs && !HostTicker.Running && HttpWatch.InFlight == 0)
                    return;
                Thread.Sleep(10);
            }
        }

        /// <summary>Lets the phone run for the time given (timers, continuations), then settles.</summary>
        public static void Wait(TimeSpan time)
        {
            Thread.Sleep(time);
            Settle();
        }

        /// <summary>
        /// Shows a line besides the screen (dialogs, opened URLs, errors): kept in Messages,
        /// raised as Said and, with Echo, written to the console as "* LINE". Lines the device
        /// stand-ins write to the console are kept the same way.
        /// </summary>
        public static void Say(string line)
        {
            Record(line);
            if (Echo)
                Out.WriteLine("* " + line);
        }

        internal static void Record(string line)
        {
            lock (sayLock)
                messages.Add(line);
            Said?.Invoke(line);
        }

        /// <summary>The real standard output (the console's own, before the host captured it).</summary>
        public static TextWriter Out { get; private set; } = Console.Out;

        /// <summary>Everything the phone said since the last TakeMessages.</summary>
        public static IReadOnlyList<string> Messages
        {
            get { lock (sayLock) return messages.ToList(); }
        }

        /// <summary>Returns and forgets what the phone said so far.</summary>
        public static List<string> TakeMessages()
        {
            lock (sayLock)
            {
                var taken = messages.ToList();
                messages.Clear();
                return taken;
            }
        }

        /// <summary>
        /// What the platform does for the pages it shows (run on the UI thread after each work
        /// item): every page on the stacks is platform enabled (so its dialogs reach the host), the
        /// main page and the shown page get Appearing, those no longer shown Disappearing.
        /// Popups send their own Appearing/Disappearing (the popup stand-in).
        /// </summary>
        public static void SyncPages()
        {
            if (!started)
                return;
            var app = Application.Current;
            if (app == null)
                return;
            foreach (var each in AllPages(app))
            {
                if (!each.IsPlatformEnabled)
                    each.IsPlatformEnabled = true;
                if (!seenPages.TryGetValue(each, out _))
                {
                    seenPages.Add(each, null);
                    // Text fields take the focus when the app asks (Focus()), as native ones do.
                    foreach (var element in ((IElementController)each).Descendants())
                        if (element is InputView input)
                            Screen.Focusable(input);
                    each.DescendantAdded += (sender, e) =>
                    {
                        if (e.Element is InputView input)
                            Screen.Focusable(input);
                    };
                }
            }

            var root = app.MainPage;
            var modals = root?.Navigation.ModalStack;
            if (root != shownRoot)
            {
                var oldRoot = shownRoot;
                shownRoot = root;
                if (oldRoot != null)
                    ((IPageController)oldRoot).SendDisappearing();
                if (root != null && modals.Count == 0)
                    ((IPageController)root).SendAppearing();
            }
            Page page = null;
            if (root != null)
                page = Screen.Shown(modals.Count > 0 ? modals[modals.Count - 1] : root);
            if (page != shownPage)
            {
                var old = shownPage;
                shownPage = page;
                if (old != null)
                    ((IPageController)old).SendDisappearing();
                if (page != null)
                    ((IPageController)page).SendAppearing();
            }
        }

        /// <summary>The pages on the screen's stacks: the main page and its pages, the modal pages, the popups.</summary>
        public static IEnumerable<Page> AllPages(Application app)
        {
            var result = new List<Page>();
            if (app.MainPage != null)
            {
                AddPages(app.MainPage, result);
                foreach (var modal in app.MainPage.Navigation.ModalStack)
                    AddPages(modal, result);
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack)
                AddPages(popup, result);
            return result;
        }

        static void AddPages(Page page, List<Page> into)
        {
            if (page == null || into.Contains(page))
                return;
            into.Add(page);
            if (page is NavigationPage navigation)
            {
                foreach (var child in ((IPageController)navigation).InternalChildren.OfType<Page>())
                    AddPages(child, into);
            }
            else if (page is IPageContainer<Page> container)
            {
                AddPages(container.CurrentPage, into);
            }
            if (page is MultiPage<Page> multi)
                foreach (var child in multi.Children)
                    AddPages(child, into);
            if (page is FlyoutPage flyout)
            {
                AddPages(flyout.Flyout, into);
                AddPages(flyout.Detail, into);
            }
        }
    }
}
