// Stand-in for the phone (a device and renderer are not rebuilt): the Forms platform services a
// phone's Forms.Init installs, over one main thread that runs a work queue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DeviceStandIn
{
    /// <summary>
    /// The main thread: runs posted work in order, is the SynchronizationContext there (awaits resume
    /// on it) and counts what is still to come: queued work, pending async void methods, timers.
    /// </summary>
    internal sealed class MainLoop : SynchronizationContext
    {
        private readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private long lastActivity;
        public int Queued, Operations, Timers;
        public readonly Thread Thread;
        public Action AfterEachItem;
        public Action<Exception> Crashed;

        public MainLoop()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == Thread;

        /// <summary>Milliseconds since anything was posted, ran, started or ended.</summary>
        public long QuietFor => clock.ElapsedMilliseconds - Interlocked.Read(ref lastActivity);

        public void Touch() => Interlocked.Exchange(ref lastActivity, clock.ElapsedMilliseconds);

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref Queued);
            Touch();
            queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            var done = new TaskCompletionSource<bool>();
            Post(_ => { try { d(state); done.SetResult(true); } catch (Exception e) { done.SetException(e); } }, null);
            done.Task.GetAwaiter().GetResult();
        }

        public override void OperationStarted() { Interlocked.Increment(ref Operations); Touch(); }

        public override void OperationCompleted() { Interlocked.Decrement(ref Operations); Touch(); }

        public override SynchronizationContext CreateCopy() => this;

        private void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (d, state) in queue.GetConsumingEnumerable())
            {
                try { d(state); AfterEachItem?.Invoke(); }
                catch (Exception e) { Crashed?.Invoke(e); }
                Touch();
                Interlocked.Decrement(ref Queued);
            }
        }
    }

    /// <summary>Counts HTTP requests in flight, from HttpClient's diagnostic events.</summary>
    internal sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public int InFlight;
        private readonly MainLoop loop;

        public HttpWatch(MainLoop loop) { this.loop = loop; DiagnosticListener.AllListeners.Subscribe(this); }

        public void OnNext(DiagnosticListener listener) { if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this); }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref InFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref InFlight);
            loop.Touch();
        }

        public void OnCompleted() { }

        public void OnError(Exception error) { }
    }

    internal sealed class PlatformServices : IPlatformServices
    {
        private readonly MainLoop loop;
        private readonly Action<string> print;

        public PlatformServices(MainLoop loop, Action<string> print) { this.loop = loop; this.print = print; }

        public bool IsInvokeRequired => !loop.IsCurrent;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// Always Light here, whereas a phone reports the system's current theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new LoopTicker(loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) =>
            string.Concat(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// This only prints the address and opens nothing; a phone hands it to another app.
        /// </summary>
        public void OpenUriAction(Uri uri) => print("[open] " + uri);
        /// <summary>
        /// This only prints; the app keeps running, unlike on a phone, where this closes it.
        /// </summary>
        public void QuitApplication() => print("[quit]");
        /// <summary>
        /// Every view measures as zero size here, whereas a phone's renderer measures the native
        /// control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        // Images are not downloaded or cached: the screen prints their address.
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult(Stream.Null);
        public IIsolatedStorageFile GetUserStoreForApplication() => new NoStore();

        /// <summary>
        /// This uses fixed sizes per NamedSize and ignores targetElementType and useOldSizes.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Medium or NamedSize.Body => 17,
            NamedSize.Large => 22, NamedSize.Title => 28, NamedSize.Subtitle => 16, _ => 14,
        };

        /// <summary>Each tick is posted to the main thread; a pending timer keeps the app unsettled.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Interlocked.Increment(ref loop.Timers);
            Timer timer = null;
            timer = new Timer(_ => loop.Post(__ =>
            {
                bool again = false;
                try { again = callback(); }
                finally
                {
                    if (again) timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else { timer.Dispose(); Interlocked.Decrement(ref loop.Timers); }
                }
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }
    }

    /// <summary>Animation ticks every 16 ms on the main thread while Forms wants them.</summary>
    internal sealed class LoopTicker : Ticker
    {
        private readonly MainLoop loop;
        private Timer timer;

        public LoopTicker(MainLoop loop) => this.loop = loop;

        protected override void EnableTimer()
        {
            Interlocked.Increment(ref loop.Timers);
            timer = new Timer(_ => loop.Post(__ => SendSignals(), null), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            if (timer == null) return;
            timer.Dispose();
            timer = null;
            Interlocked.Decrement(ref loop.Timers);
        }
    }

    /// <summary>The image cache's store: keeps nothing.</summary>
    internal sealed class NoStore : IIsolatedStorageFile
    {
        public Task CreateDirectoryAsync(string path) => Task.CompletedTask;
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(true);
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(false);
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(DateTimeOffset.MinValue);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new MemoryStream());
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new MemoryStream());
    }

    public sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, so Device.Styles keys such as TitleStyle resolve to nothing here,
        /// unlike a phone's provider, which fills them.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
