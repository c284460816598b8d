// Stand-in for the phone (a device, not rebuilt here): the part of the platform that
// Xamarin.Forms needs to run the app's pages without a renderer. One main thread runs every
// posted action, timers post onto it, animations end at once, and nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using PdfImageSource = MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource;

namespace RackLog.Phone
{
    /// <summary>
    /// The main thread's queue: everything posted to it runs on the thread that pumps it.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public int ThreadId { get; private set; } = Environment.CurrentManagedThreadId;

        public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == ThreadId)
                d(state);
            else
                Post(d, state);
        }

        /// <summary>
        /// Makes the calling thread the main thread.
        /// </summary>
        public void Attach()
        {
            ThreadId = Environment.CurrentManagedThreadId;
            SetSynchronizationContext(this);
            _idleWorkers = BusyWorkers();
        }

        /// <summary>
        /// Pool threads that are busy while the app does nothing (those of the host process).
        /// </summary>
        int _idleWorkers;

        static int BusyWorkers()
        {
            ThreadPool.GetMaxThreads(out var maxWorkers, out _);
            ThreadPool.GetAvailableThreads(out var availableWorkers, out _);
            return maxWorkers - availableWorkers;
        }

        /// <summary>
        /// Runs posted work until the app waits for the user: nothing is queued and no background
        /// work (database, file) is still running. An exception of a posted action comes out here.
        /// </summary>
        public void RunUntilIdle(Func<bool> waitingForUser)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            int quietRounds = 0;
            while (quietRounds < 4 && DateTime.UtcNow < deadline)
            {
                if (_queue.TryDequeue(out var item))
                {
                    item.callback(item.state);
                    quietRounds = 0;
                    continue;
                }

                if (waitingForUser() || (ThreadPool.PendingWorkItemCount == 0 && BusyWorkers() <= _idleWorkers))
                    quietRounds++;
                else
                    quietRounds = 0;
                Thread.Sleep(5);
            }
        }
    }

    /// <summary>
    /// Animations end at once: whenever one is running, the next pass of the main loop finishes it.
    /// </summary>
    sealed class InstantTicker : Ticker
    {
        bool _enabled;

        protected override void EnableTimer()
        {
            _enabled = true;
            Device.BeginInvokeOnMainThread(Tick);
        }

        protected override void DisableTimer() => _enabled = false;

        void Tick()
        {
            if (!_enabled)
                return;
            SendFinish();
            if (_enabled)
                Device.BeginInvokeOnMainThread(Tick);
        }
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// PdfSharpCore image loading that finds the images the app ships (by plain file name) in the
    /// app's install folder, as the phone finds them in the app package.
    /// </summary>
    sealed class AppImageSource : ImageSharpImageSource<Rgba32>
    {
        protected override PdfImageSource.IImageSource FromFileImpl(string path, int? quality = 75)
        {
            var installed = Path.Combine(AppContext.BaseDirectory, path);
            return base.FromFileImpl(!File.Exists(path) && File.Exists(installed) ? installed : path, quality);
        }
    }

    /// <summary>
    /// The app's own storage (the image cache of Xamarin.Forms) as a folder in the temp folder.
    /// </summary>
    sealed class FolderStorage : IIsolatedStorageFile
    {
        readonly string _root = Path.Combine(Path.GetTempPath(), "racklog-store");

        string Full(string path) => Path.Combine(_root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult((DateTimeOffset)File.GetLastWriteTime(Full(path)));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    sealed class PhonePlatformServices : IPlatformServices
    {
        readonly MainLoop _mainLoop;

        public PhonePlatformServices(MainLoop mainLoop)
        {
            _mainLoop = mainLoop;
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != _mainLoop.ThreadId;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _mainLoop.Post(_ => action(), null);

        public Ticker CreateTicker() => new InstantTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 12,
                NamedSize.Medium => 16,
                NamedSize.Large => 20,
                _ => 14
            };

        public Color GetNamedColor(string name) => Color.Default;

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            throw new NotSupportedException("The stand-in phone has no network.");

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage();

        public void OpenUriAction(Uri uri) => Console.WriteLine($"[browser] opens {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                    timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(100, 40));
    }

    /// <summary>
    /// The platform's start-up part, once per process: the app-data folder, the platform services
    /// and the image loading for PDFs.
    /// </summary>
    public static class PhonePlatform
    {
        public static MainLoop MainLoop { get; } = new MainLoop();

        static bool _initialized;

        public static void Init()
        {
            MainLoop.Attach();
            if (_initialized)
                return;
            _initialized = true;

            // A phone always has the app-data folder; a fresh home folder may not.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
            Device.PlatformServices = new PhonePlatformServices(MainLoop);
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            PdfImageSource.ImageSourceImpl = new AppImageSource();
        }
    }
}
