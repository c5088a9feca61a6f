// Stand-in for the phone's platform under Xamarin.Forms: its platform services, its system
// resources and its single UI thread. No renderer runs here; the phone draws pages as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    class PhonePlatformServices : IPlatformServices
    {
        readonly UiThread uiThread;

        public PhonePlatformServices(UiThread uiThread, string runtimePlatform)
        {
            this.uiThread = uiThread;
            RuntimePlatform = runtimePlatform;
        }

        public string RuntimePlatform { get; }

        public bool IsInvokeRequired => !uiThread.IsCurrent;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => uiThread.Post(_ => action(), null);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => uiThread.Post(__ =>
            {
                if (!callback()) timer.Dispose();
            }, null), null, interval, interval);
        }

        public Ticker CreateTicker() => new PhoneTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Hex of string.GetHashCode, which .NET may change from one run to the next, while the
        /// platforms' hash of the same text stays fixed.
        /// </summary>
        public string GetHash(string input) => input.GetHashCode().ToString("x8");

        /// <summary>
        /// Same value as GetHash rather than an MD5 digest, which the platforms return.
        /// </summary>
        public string GetMD5Hash(string input) => GetHash(input);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 18;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Ignores the URI and hands back an empty stream, where the platforms fetch it, so images
        /// loaded from a URI come out empty here.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStorage();

        public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] opens " + uri);

        public void QuitApplication() => Environment.Exit(0);

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
    }

    /// <summary>
    /// The app's own storage (Forms keeps its image cache there): a folder under the temp folder.
    /// </summary>
    class PhoneStorage : IIsolatedStorageFile
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "dalsavo-phone");

        static string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    class PhoneTicker : Ticker
    {
        /// <summary>
        /// Both methods are empty, so this ticker never signals frames and Forms animations never
        /// step, unlike the platform tickers, which run a display timer.
        /// </summary>
        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    class PhoneResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The phone's UI thread: whatever thread pumps it. Work posted from elsewhere (await
    /// continuations, BeginInvokeOnMainThread) waits in its queue until Pump runs it, and async
    /// void methods report to it while they are running.
    /// </summary>
    class UiThread : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        int operations;
        Thread thread;

        public bool IsCurrent => Thread.CurrentThread == thread;
        public int Operations => Volatile.Read(ref operations);
        public event Action<Exception> Crashed;

        public void Attach()
        {
            thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(queue);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        /// <summary>
        /// Runs one queued piece of work, waiting up to the timeout for one; false if none came.
        /// An exception that escapes the app's code is reported, as a phone would show a crash.
        /// </summary>
        public bool RunOne(int timeoutMs)
        {
            (SendOrPostCallback callback, object state) work;
            lock (queue)
            {
                if (queue.Count == 0 && !Monitor.Wait(queue, timeoutMs)) return false;
                if (queue.Count == 0) return false;
                work = queue.Dequeue();
            }
            try
            {
                work.callback(work.state);
            }
            catch (Exception ex)
            {
                Crashed?.Invoke(ex);
            }
            return true;
        }
    }
}
