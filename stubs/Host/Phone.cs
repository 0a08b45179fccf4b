// Stand-in for the phone's operating system and the Xamarin.Forms platform head: the main thread (a loop with a
// SynchronizationContext, timers and posted work), Device.PlatformServices, the system resources, and the dialogs
// that a renderer would draw (alerts, action sheets, prompts), which wait for an answer on the text screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Obvodor.Host
{
    /// <summary>
    /// The phone: one app running on a headless Xamarin.Forms, shown as text and driven by typed commands.
    /// </summary>
    public partial class Phone
    {
        public static Phone Current { get; private set; }

        public Application App { get; private set; }

        /// <summary>
        /// After a command the app runs until nothing is posted for this long and no timer is due soon.
        /// </summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// While the app keeps posting work, it has settled once the screen is unchanged for this long.
        /// </summary>
        public TimeSpan Stable { get; set; } = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// A timer due within this time is waited for before the screen is shown.
        /// </summary>
        public TimeSpan TimerWindow { get; set; } = TimeSpan.FromSeconds(2);

        /// <summary>
        /// The longest a command runs before the screen is shown anyway (an endless poll never settles).
        /// </summary>
        public TimeSpan MaxRun { get; set; } = TimeSpan.FromSeconds(8);

        public bool QuitRequested { get; private set; }

        /// <summary>
        /// The screen as the app opened, before it was started (OnStart).
        /// </summary>
        public string LaunchScreen { get; private set; }

        /// <summary>
        /// Open alerts, action sheets and prompts, the oldest first: the screen shows the first one.
        /// </summary>
        readonly List<object> dialogs = new List<object>();
        readonly MainLoop loop = new MainLoop();
        List<Page> shown = new List<Page>();

        /// <summary>
        /// Sets up the headless platform, creates the app on the main thread and starts it, as the platform
        /// head does; the theme is the phone's light or dark mode.
        /// </summary>
        public static Phone Start(Func<Application> createApp, bool darkTheme = false)
        {
            Current?.Stop();
            var phone = Current = new Phone();
            Device.PlatformServices = new PlatformServices(phone, darkTheme);
            Device.Info = new ScreenInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new NoAnimationTicker());
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (p, a) => phone.dialogs.Add(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(phone, Page.ActionSheetSignalName, (p, a) => phone.dialogs.Add(a));
            MessagingCenter.Subscribe<Page, PromptArguments>(phone, Page.PromptSignalName, (p, a) => phone.dialogs.Add(a));
            CrossMedia.Current.PickFile = () => phone.AskFileAsync("Pick a photo");
            CrossMedia.Current.TakeFile = () => phone.AskFileAsync("Take a photo");
            phone.Do(() => phone.App = createApp());
            phone.LaunchScreen = phone.Screen();
            phone.Do(phone.App.SendStart);
            return phone;
        }

        /// <summary>
        /// Stopped apps are kept, as a phone keeps one app for good: SupportPopup's finalizer reads App.Instance's
        /// AuthManager, which a later app has not set while it builds its XAML.
        /// </summary>
        static readonly List<Application> stopped = new List<Application>();

        /// <summary>
        /// The app is gone: its popups close and the dialogs are no longer answered. Application.Current keeps it
        /// until the next app starts.
        /// </summary>
        public void Stop()
        {
            stopped.Add(App);
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, Page.PromptSignalName);
            foreach (var popup in PopupNavigation.Instance.PopupStack.ToList())
                PopupNavigation.Instance.RemovePageAsync(popup);
            if (Current == this)
                Current = null;
        }

        /// <summary>
        /// Runs the action on the main thread, then lets the app run until it settles.
        /// </summary>
        public void Do(Action action)
        {
            loop.Post(_ => action(), null);
            loop.RunUntilSettled(this);
        }

        /// <summary>
        /// Opens a dialog of the host's own (the platform's account chooser, the photo picker) and gives the answer.
        /// </summary>
        internal Task<string> AskAsync(string title, string message, string accept = "OK", string cancel = "Cancel")
        {
            var prompt = new PromptArguments(title, message, accept, cancel, "", -1, Keyboard.Default, "");
            dialogs.Add(prompt);
            return prompt.Result.Task;
        }

        /// <summary>
        /// The gallery or camera: the photo is a file whose path is typed; none when cancelled.
        /// </summary>
        async Task<string> AskFileAsync(string title)
        {
            var path = await AskAsync(title, "The photo's file path");
            return string.IsNullOrWhiteSpace(path) ? null : path.Trim();
        }

        /// <summary>
        /// The renderer's part: the pages on the screen are enabled, the page on top gets Appearing, the one it covers
        /// Disappearing.
        /// </summary>
        void SyncAppearing()
        {
            var now = new List<Page>();
            for (var page = BasePage(); page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                now.Add(page);
            // A page on the screen has its renderer: its dialogs are shown from then on.
            foreach (var page in now.Concat(PopupNavigation.Instance.PopupStack))
                page.IsPlatformEnabled = true;
            if (now.SequenceEqual(shown))
                return;
            foreach (var page in Enumerable.Reverse(shown).Except(now))
                page.SendDisappearing();
            var old = shown;
            shown = now;
            foreach (var page in now.Except(old))
                page.SendAppearing();
        }

        /// <summary>
        /// The top modal page, else the main page (popups are drawn above it and don't cover it).
        /// </summary>
        Page BasePage()
        {
            var main = App?.MainPage;
            var modals = main?.Navigation.ModalStack;
            return modals?.Count > 0 ? modals[modals.Count - 1] : main;
        }

        static void Report(Exception e)
        {
            Console.WriteLine($"! The app failed: {e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
        }

        /// <summary>
        /// The main thread: work posted from anywhere and timers, run by the thread that pumps it.
        /// </summary>
        class MainLoop : SynchronizationContext
        {
            class Timer
            {
                public long Due;
                public TimeSpan Interval;
                public Func<bool> Callback;
            }

            readonly Queue<Action> queue = new Queue<Action>();
            readonly List<Timer> timers = new List<Timer>();
            readonly AutoResetEvent signal = new AutoResetEvent(false);
            readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            int thread = -1;

            public bool IsMainThread => Thread.CurrentThread.ManagedThreadId == thread;

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                    queue.Enqueue(() => d(state));
                signal.Set();
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                Post(_ => { try { d(state); } finally { done.Set(); } }, null);
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                lock (queue)
                    timers.Add(new Timer { Due = clock.ElapsedMilliseconds + (long)interval.TotalMilliseconds, Interval = interval, Callback = callback });
                signal.Set();
            }

            public void RunUntilSettled(Phone phone)
            {
                var previous = Current;
                SetSynchronizationContext(this);
                thread = Thread.CurrentThread.ManagedThreadId;
                var end = clock.ElapsedMilliseconds + (long)phone.MaxRun.TotalMilliseconds;
                var repeated = new HashSet<Timer>();
                // Work the app handed to the thread pool (Task.Run, the database's async calls) is waited for too:
                // none queued, and no more worker threads busy than the fewest seen since the command began (work
                // left from before, such as an earlier test's, that ends meanwhile must not hide the app's own).
                ThreadPool.GetAvailableThreads(out var mostIdle, out _);
                bool PoolQuiet()
                {
                    ThreadPool.GetAvailableThreads(out var idle, out _);
                    mostIdle = Math.Max(mostIdle, idle);
                    return ThreadPool.PendingWorkItemCount == 0 && idle >= mostIdle;
                }
                string lastScreen = null;
                long looked = -100, stableSince = 0, fired = -1;
                try
                {
                    while (clock.ElapsedMilliseconds < end)
                    {
                        Action work = null;
                        Timer next;
                        lock (queue)
                        {
                            if (queue.Count > 0)
                                work = queue.Dequeue();
                            next = timers.OrderBy(t => t.Due).FirstOrDefault();
                            if (work == null && next != null && next.Due <= clock.ElapsedMilliseconds)
                            {
                                timers.Remove(next);
                                work = () =>
                                {
                                    fired = clock.ElapsedMilliseconds;
                                    if (next.Callback())
                                    {
                                        repeated.Add(next);
                                        next.Due = clock.ElapsedMilliseconds + (long)next.Interval.TotalMilliseconds;
                                        lock (queue)
                                            timers.Add(next);
                                    }
                                };
                            }
                        }
                        if (work != null)
                        {
                            try
                            {
                                work();
                            }
                            catch (Exception e)
                            {
                                Report(e);
                            }
                            continue;
                        }
                        phone.SyncAppearing();
                        PoolQuiet();
                        lock (queue)
                        {
                            if (queue.Count > 0)
                                continue;
                        }
                        var now = clock.ElapsedMilliseconds;
                        // A one-shot timer due soon is waited for (an animation that ends), unless one has run
                        // without changing the screen (an animation that loops).
                        var forTimer = next != null && !repeated.Contains(next) && next.Due - now <= phone.TimerWindow.TotalMilliseconds && fired <= stableSince;
                        // An app that polls (await Task.Delay in a loop) never goes quiet: it has settled once the
                        // screen stays the same.
                        if (now - looked >= 100)
                        {
                            looked = now;
                            var screen = phone.Screen();
                            if (screen != lastScreen)
                                (lastScreen, stableSince) = (screen, now);
                            else if (!forTimer && now - stableSince >= phone.Stable.TotalMilliseconds && now - fired >= phone.Quiet.TotalMilliseconds && PoolQuiet())
                                break;
                        }
                        var wait = forTimer ? Math.Min(100, Math.Max(0, next.Due - now)) : (long)phone.Quiet.TotalMilliseconds;
                        if (!signal.WaitOne((int)Math.Min(wait, Math.Max(0, end - now))) && !forTimer && PoolQuiet())
                            break;
                    }
                }
                finally
                {
                    thread = -1;
                    SetSynchronizationContext(previous);
                }
            }
        }

        class PlatformServices : IPlatformServices
        {
            readonly Phone phone;
            readonly bool dark;

            public PlatformServices(Phone phone, bool dark)
            {
                this.phone = phone;
                this.dark = dark;
            }

            public bool IsInvokeRequired => !phone.loop.IsMainThread;

            public string RuntimePlatform => Device.Android;

            public OSAppTheme RequestedTheme => dark ? OSAppTheme.Dark : OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => phone.loop.Post(_ => action(), null);

            public void StartTimer(TimeSpan interval, Func<bool> callback) => phone.loop.StartTimer(interval, callback);

            public Ticker CreateTicker() => new NoAnimationTicker();

            /// <summary>
            /// The assemblies loaded so far: the app's, its libraries' and the stand-ins', for attribute scans.
            /// </summary>
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            /// <summary>
            /// Android's text sizes.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 14,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                NamedSize.Caption => 12,
                _ => 14
            };

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using var client = new HttpClient();
                return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }

            public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorage();

            public void OpenUriAction(Uri uri) => Console.WriteLine($"Browser opens {uri.AbsoluteUri}");

            public void QuitApplication() => phone.QuitRequested = true;

            /// <summary>
            /// Nothing is drawn: a view measures as a line of text.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));
        }

        /// <summary>
        /// The app's isolated storage (where Xamarin.Forms caches downloaded images): a folder under the temp folder.
        /// </summary>
        class IsolatedStorage : IIsolatedStorageFile
        {
            static readonly string Root = Path.Combine(Path.GetTempPath(), "obvodor-phone-isolated");

            static string Full(string path) => Path.Combine(Root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        class ScreenInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 2160);

            public override Size ScaledScreenSize => new Size(411, 822);

            public override double ScalingFactor => 2.625;
        }

        /// <summary>
        /// Animations are off, as when the phone's animator scale is 0: each one ends at once.
        /// </summary>
        class NoAnimationTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void DisableTimer()
            {
            }

            protected override void EnableTimer()
            {
            }
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
