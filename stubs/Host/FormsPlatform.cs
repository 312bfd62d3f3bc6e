// Stands in for the phone platform: what a Xamarin.Forms platform backend (the Android one, here)
// gives Xamarin.Forms: Device.PlatformServices, Device.Info, the animation ticker, the system
// resources and the app's isolated storage.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace meltetix.Host
{
    /// <summary>
    /// Device.PlatformServices: main-thread calls go to the host's UI thread.
    /// </summary>
    public class HostPlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly UiThread _ui;
        readonly Func<string> _storageFolder;

        public HostPlatformServices(UiThread ui, Func<string> storageFolder)
        {
            _ui = ui;
            _storageFolder = storageFolder;
        }

        /// <summary>The app's code takes its plain path on Android (the iOS branches are the exceptions).</summary>
        public string RuntimePlatform => Device.Android;

        public bool IsInvokeRequired => !_ui.IsCurrent;

        /// <summary>
        /// The theme is always light here, whereas the Android platform reports whether the system
        /// is in dark or light mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action)
        {
            _ui.Post(action);
        }

        public Ticker CreateTicker()
        {
            return new HostTicker(_ui);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return GetMD5Hash(input);
        }

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var sb = new StringBuilder();
                foreach (var b in bytes)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }

        /// <summary>Android's default text sizes (sp).</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new HostIsolatedStorage(_storageFolder());
        }

        public void OpenUriAction(Uri uri)
        {
            // The address is only logged. The Android platform instead starts an activity to open
            // it.
            Phone.Say("opened: " + uri);
        }

        /// <summary>The app's launch: a new launch (a new process on the phone) ends the timers of the last one.</summary>
        public static int Launch;

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            int launch = Launch;
            timer = new Timer(_ =>
            {
                _ui.Post(() =>
                {
                    bool again = false;
                    try
                    {
                        // A timer started under an earlier Launch value stops without calling its
                        // callback. The Android platform's timers make no such check.
                        again = launch == Launch && callback();
                    }
                    finally
                    {
                        if (again)
                            timer.Change(interval, Timeout.InfiniteTimeSpan);
                        else
                            timer.Dispose();
                    }
                });
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication()
        {
            Phone.Say("app closed");
        }

        /// <summary>No native views here: a view measures as it asks to be, else as a phone-wide text line.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Example: a view with no WidthRequest (the default -1) under a 1000-unit width
            // constraint measures 360 by 20. The Android platform instead measures the view's
            // native renderer.
            double width = view.WidthRequest >= 0 ? view.WidthRequest : Math.Min(widthConstraint, 360);
            double height = view.HeightRequest >= 0 ? view.HeightRequest : 20;
            return new SizeRequest(new Size(width, height));
        }
    }

    /// <summary>
    /// Device.Info: a 1080x1920 phone at 3 pixels a unit, held in portrait.
    /// </summary>
    public class HostDeviceInfo : DeviceInfo
    {
        public HostDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        /// <summary>
        /// These sizes are fixed; the Android platform reads them from the device's display. 360 by
        /// 640 is 1080 by 1920 divided by the ScalingFactor of 3.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// The animation ticker: about 60 signals a second, delivered on the UI thread.
    /// </summary>
    class HostTicker : Ticker
    {
        readonly UiThread _ui;
        Timer _timer;
        int _queued;

        /// <summary>True while animations run (Settle waits for them to end).</summary>
        internal static volatile bool Running;

        public HostTicker(UiThread ui)
        {
            _ui = ui;
        }

        protected override void EnableTimer()
        {
            _timer?.Dispose();
            Running = true;
            _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _queued, 1) == 1)
                    return;
                _ui.Post(() =>
                {
                    Interlocked.Exchange(ref _queued, 0);
                    SendSignals();
                });
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
            Running = false;
        }
    }

    /// <summary>
    /// The resources the platform gives every app (the Device.Styles keys).
    /// </summary>
    public class HostSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            resources[Device.Styles.TitleStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 24.0 } } };
            resources[Device.Styles.SubtitleStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 16.0 } } };
            resources[Device.Styles.BodyStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 16.0 } } };
            resources[Device.Styles.CaptionStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 12.0 } } };
            resources[Device.Styles.ListItemTextStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 16.0 } } };
            resources[Device.Styles.ListItemDetailTextStyleKey] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = 14.0 } } };
            return resources;
        }
    }

    /// <summary>
    /// The app's private storage, a folder in the host's data folder.
    /// </summary>
    class HostIsolatedStorage : IIsolatedStorageFile
    {
        readonly string _root;

        public HostIsolatedStorage(string root)
        {
            _root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path)
        {
            return Path.Combine(_root, path.TrimStart('/', '\\'));
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path)
        {
            return Task.FromResult(Directory.Exists(Full(path)));
        }

        public Task<bool> GetFileExistsAsync(string path)
        {
            return Task.FromResult(File.Exists(Full(path)));
        }

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path)
        {
            return Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access));
        }

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
