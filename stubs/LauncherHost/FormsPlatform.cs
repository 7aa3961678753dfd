// Stand-in for the Xamarin.Forms platform of the launcher's desktop head (not shipped, not rebuilt):
// the platform services that Forms' core calls, with a main-thread queue that the host's loop (or a
// test) drains. Nothing is drawn; sizes are nominal.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LauncherHost
{
    public class FormsPlatform : IPlatformServices
    {
        private readonly BlockingCollection<Action> _mainQueue = new BlockingCollection<Action>();
        private static readonly HttpClient Http = new HttpClient();

        [ThreadStatic]
        private static bool _isMainThread;

        public static FormsPlatform Current { get; private set; }

        /// <summary>
        /// Installs the platform before any Application is made; the calling thread is the main one.
        /// </summary>
        public static FormsPlatform Init()
        {
            _isMainThread = true;
            if (Current != null)
                return Current;

            Current = new FormsPlatform();
            Device.PlatformServices = Current;
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            return Current;
        }

        /// <summary>
        /// Runs what was queued for the main thread, waiting up to the timeout for the first item.
        /// </summary>
        public void RunPending(TimeSpan wait = default)
        {
            _isMainThread = true;
            if (_mainQueue.TryTake(out var action, wait))
            {
                action();
                while (_mainQueue.TryTake(out action))
                    action();
            }
        }

        public bool IsInvokeRequired => !_isMainThread;

        public string RuntimePlatform => "LauncherHost";

        /// <summary>
        /// Always Dark here, whatever the system setting; Xamarin.Forms platforms report the
        /// operating system's current theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public void BeginInvokeOnMainThread(Action action) => _mainQueue.Add(action);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 18;
                default: return 14;
            }
        }

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(0, 0));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public Ticker CreateTicker() => new QueueTicker(this);

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        /// <summary>
        /// Every name gives Color.Default here; the real platforms map their named system colours
        /// to actual colours.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            => Http.GetStreamAsync(uri, cancellationToken);

        public IIsolatedStorageFile GetUserStoreForApplication() =>
            new FolderStore(Path.Combine(Path.GetTempPath(), "LauncherHost-store"));

        /// <summary>
        /// Only prints the address; the real platform hands it to the system to open in the default
        /// browser or app.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");

        public void QuitApplication() => Environment.Exit(0);

        private class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary, so Device.Styles keys find nothing here; the real platforms
            /// fill them with their system text styles.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>
        /// The application's storage (Forms keeps its image cache there), in a folder.
        /// </summary>
        private class FolderStore : IIsolatedStorageFile
        {
            private readonly string _root;

            public FolderStore(string root) => _root = root;

            private string Full(string path) => Path.Combine(_root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
                Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        private class QueueTicker : Ticker
        {
            private readonly FormsPlatform _platform;
            private Timer _timer;

            public QueueTicker(FormsPlatform platform) => _platform = platform;

            protected override void EnableTimer() =>
                _timer = new Timer(_ => _platform.BeginInvokeOnMainThread(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer() => _timer?.Dispose();
        }
    }
}
