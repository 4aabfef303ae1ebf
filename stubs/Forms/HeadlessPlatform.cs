// Stands in for the Xamarin.Forms Android platform (Forms.Init, the activity's UI thread and the page renderers):
// a headless platform that runs the app's real pages on a main-thread queue, sends page lifecycle as a phone does,
// and captures alerts, action sheets and opened Uris so a host or a test can show and answer them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessForms
{
    /// <summary>A captured alert ("alert") or action sheet ("sheet"); Buttons in the order shown.</summary>
    public sealed class Dialog
    {
        public string Kind, Title, Message, Accept, Cancel;
        public List<string> Buttons;
        public bool Answered;
        internal Action<object> Reply;

        /// <summary>Accept (true) or cancel (false): an alert with one button only cancels, a sheet's false is its Cancel button.</summary>
        public void Answer(bool accept) =>
            Send(Kind == "alert" ? accept && Accept != null : (object)(accept ? Buttons.FirstOrDefault() : Cancel));

        /// <summary>Press the button with this text (an alert's Accept or Cancel, a sheet's button).</summary>
        public void Answer(string button)
        {
            if (!Buttons.Contains(button)) throw new ArgumentException($"No button '{button}' on {this}");
            Send(Kind == "alert" ? button == Accept : (object)button);
        }

        void Send(object result)
        {
            if (Answered) throw new InvalidOperationException("Dialog already answered: " + this);
            Answered = true;
            Reply(result);
        }

        public override string ToString() => $"{Kind} '{Title}': '{Message}' [{string.Join(", ", Buttons)}]";
    }

    public static class Platform
    {
        public static readonly List<Dialog> Dialogs = new List<Dialog>();
        public static readonly List<Uri> OpenedUris = new List<Uri>();
        public static event Action<Page> PageShown;
        public static event Action<Dialog> DialogShown;
        public static event Action<Uri> UriOpened;
        public static DateTime Now { get; private set; }

        static MainContext context = new MainContext();
        static Thread mainThread;
        static readonly List<(DateTime Due, TimeSpan Interval, Func<bool> Callback)> timers = new List<(DateTime, TimeSpan, Func<bool>)>();
        static readonly HashSet<Page> hooked = new HashSet<Page>();
        static readonly object owner = new object();
        static Page lastFront;

        /// <summary>What Forms.Init and the activity do: platform services, device info, idiom, system resources.</summary>
        public static void Init()
        {
            http ??= Listen();
            context = new MainContext();
            mainThread = Thread.CurrentThread;
            lock (timers) timers.Clear();
            Dialogs.Clear(); OpenedUris.Clear(); hooked.Clear(); lastFront = null;
            Now = new DateTime(2000, 1, 1);
            Device.PlatformServices = new Services();
            Device.Info = new Info();
            Device.SetIdiom(TargetIdiom.Phone);
            Ticker.SetDefault(new InstantTicker());
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, Deserializer>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(owner, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(owner, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(owner, Page.AlertSignalName, (p, a) => Show(new Dialog
            { Kind = "alert", Title = a.Title, Message = a.Message, Accept = a.Accept, Cancel = a.Cancel,
              Buttons = new[] { a.Accept, a.Cancel }.Where(b => b != null).ToList(), Reply = r => a.SetResult((bool)r) }));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(owner, Page.ActionSheetSignalName, (p, a) => Show(new Dialog
            { Kind = "sheet", Title = a.Title, Cancel = a.Cancel,
              Buttons = new[] { a.Destruction }.Concat(a.Buttons ?? new string[0]).Concat(new[] { a.Cancel }).Where(b => b != null).ToList(),
              Reply = r => a.SetResult((string)r) }));
        }

        static void Show(Dialog d) { Dialogs.Add(d); DialogShown?.Invoke(d); }

        /// <summary>What the activity does with a loaded application: shows its MainPage, sends start and appearing.</summary>
        public static void Start(Application app)
        {
            Run(() =>
            {
                app.DescendantAdded += (s, e) => Enable(e.Element);
                app.ModalPushed += (s, e) => { Enable(e.Modal); var m = app.MainPage.Navigation.ModalStack; (m.Count > 1 ? m[m.Count - 2] : app.MainPage).SendDisappearing(); e.Modal.SendAppearing(); Report(); };
                app.ModalPopped += (s, e) => { e.Modal.SendDisappearing(); FrontOf(app.MainPage)?.SendAppearing(); Report(); };
                app.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendDisappearing(); };
                app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage) && app.MainPage != null) { Enable(app.MainPage); app.MainPage.SendAppearing(); Report(); } };
                Enable(app.MainPage);
                app.SendStart();
                app.MainPage?.SendAppearing();
                Report();
            });
        }

        /// <summary>The page at the front: the top modal, else the MainPage, descending into navigation, tabs and detail.</summary>
        public static Page FrontPage
        {
            get
            {
                var app = Application.Current;
                var modals = app?.MainPage?.Navigation.ModalStack;
                return Descend(modals != null && modals.Count > 0 ? modals[modals.Count - 1] : app?.MainPage);
            }
        }

        static Page FrontOf(Page p) { var m = p?.Navigation.ModalStack; return m != null && m.Count > 0 ? m[m.Count - 1] : p; }

        static Page Descend(Page p)
        {
            while (true)
            {
                var next = p is IPageContainer<Page> c ? c.CurrentPage : Detail(p);
                if (next == null) return p;
                p = next;
            }
        }

        static Page Detail(Page p) => p is MasterDetailPage m ? m.Detail : p is FlyoutPage f ? f.Detail : null;

        static bool AtFront(Page p) { for (Element e = FrontPage; e != null; e = e.Parent) if (e == p) return true; return false; }

        static void Report()
        {
            var front = FrontPage;
            if (front == lastFront || front == null) return;
            lastFront = front;
            PageShown?.Invoke(front);
        }

        /// <summary>What the renderers do for each page they show: mark it platform-enabled (so alerts are sent) and follow its navigation.</summary>
        static void Enable(Element e)
        {
            if (e == null) return;
            if (e is Page p)
            {
                p.IsPlatformEnabled = true;
                if (hooked.Add(p)) Hook(p);
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList()) Enable(child);
        }

        static void Hook(Page p)
        {
            if (p is NavigationPage nav)
            {
                // As on a phone, a popped page leaves the stack only when its animation has ended (after the handler
                // that popped it), so further navigation from that handler still goes through the NavigationPage.
                ((INavigationPageController)nav).PopRequested += (s, e) => { var done = new TaskCompletionSource<bool>(); e.Task = done.Task; Device.BeginInvokeOnMainThread(() => done.SetResult(true)); };
                nav.Pushed += (s, e) => { if (AtFront(e.Page)) { var st = nav.Navigation.NavigationStack; if (st.Count > 1) st[st.Count - 2].SendDisappearing(); e.Page.SendAppearing(); } Report(); };
                nav.Popped += (s, e) => { if (AtFront(nav)) { e.Page.SendDisappearing(); nav.CurrentPage.SendAppearing(); } Report(); };
                nav.PoppedToRoot += (s, e) => { if (AtFront(nav)) { foreach (var q in ((PoppedToRootEventArgs)e).PoppedPages) q.SendDisappearing(); nav.CurrentPage.SendAppearing(); } Report(); };
            }
            else if (p is MasterDetailPage || p is FlyoutPage)
            {
                Page old = null;
                p.Appearing += (s, e) => Detail(p)?.SendAppearing();
                p.Disappearing += (s, e) => Detail(p)?.SendDisappearing();
                p.PropertyChanging += (s, e) => { if (e.PropertyName == "Detail") old = Detail(p); };
                p.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName != "Detail") return;
                    Enable(Detail(p));
                    if (AtFront(p)) { old?.SendDisappearing(); Detail(p).SendAppearing(); }
                    Report();
                };
            }
        }

        public static void OnUriOpened(Uri uri) { OpenedUris.Add(uri); UriOpened?.Invoke(uri); }

        // ---- the main thread ----

        /// <summary>Runs an action as the main thread (the host context installed), as a touch on the screen would.</summary>
        public static void Run(Action action)
        {
            var prev = SynchronizationContext.Current;
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(context);
            try { action(); }
            finally { SynchronizationContext.SetSynchronizationContext(prev); }
        }

        static bool WaitsForAnswer => Dialogs.Any(d => !d.Answered);

        /// <summary>Runs queued work until the queue is empty and no async void handler is still running (or a dialog waits); false on timeout.</summary>
        public static bool RunUntilIdle(TimeSpan? timeout = null) =>
            RunUntil(() => context.Count == 0 && (context.Pending <= 0 || WaitsForAnswer), timeout ?? TimeSpan.FromSeconds(10));

        /// <summary>Runs queued work until the condition holds; false on timeout.</summary>
        public static bool RunUntil(Func<bool> done, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            var ctx = context;
            bool result = false;
            Run(() =>
            {
                while (true)
                {
                    while (ctx.TryTake(out var work)) { work(); if (done()) break; }
                    if (done()) { result = true; return; }
                    var left = end - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero) return;
                    ctx.WaitForWork(left < TimeSpan.FromMilliseconds(50) ? left : TimeSpan.FromMilliseconds(50));
                }
            });
            return result;
        }

        static int inFlight;
        static ActivityListener http;

        static ActivityListener Listen()
        {
            // The phone's network: requests still on their way (HttpClient's own activities) keep Settle waiting for their replies.
            var listener = new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> o) => ActivitySamplingResult.PropagationData,
                ActivityStarted = a => Interlocked.Increment(ref inFlight),
                ActivityStopped = a => Interlocked.Decrement(ref inFlight),
            };
            ActivitySource.AddActivityListener(listener);
            return listener;
        }

        /// <summary>Runs until idle, no request is on its way and nothing new has come for <paramref name="quiet"/>; false after <paramref name="max"/>.</summary>
        public static bool Settle(TimeSpan quiet, TimeSpan max)
        {
            var end = DateTime.UtcNow + max;
            while (DateTime.UtcNow < end)
            {
                if (!RunUntilIdle(end - DateTime.UtcNow)) return false;
                if (!context.WaitForWork(quiet) && Volatile.Read(ref inFlight) == 0) return true;
            }
            return false;
        }

        /// <summary>Moves the virtual clock on, firing due Device.StartTimer callbacks in order on the main thread.</summary>
        public static void AdvanceTime(TimeSpan span)
        {
            var target = Now + span;
            while (true)
            {
                (DateTime Due, TimeSpan Interval, Func<bool> Callback) t;
                lock (timers)
                {
                    if (timers.Count == 0 || timers.Min(x => x.Due) > target) break;
                    t = timers.OrderBy(x => x.Due).First();
                    timers.Remove(t);
                }
                Now = t.Due;
                bool again = false;
                Run(() => again = t.Callback());
                if (again) lock (timers) timers.Add((t.Due + t.Interval, t.Interval, t.Callback));
                RunUntilIdle();
            }
            Now = target;
        }

        sealed class MainContext : SynchronizationContext
        {
            readonly Queue<Action> queue = new Queue<Action>();
            public int Pending;
            public int Count { get { lock (queue) return queue.Count; } }
            public void Enqueue(Action a) { lock (queue) { queue.Enqueue(a); Monitor.PulseAll(queue); } }
            public bool TryTake(out Action a) { lock (queue) return queue.TryDequeue(out a); }
            public bool WaitForWork(TimeSpan t) { lock (queue) return queue.Count > 0 || Monitor.Wait(queue, t) && queue.Count > 0; }
            public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == mainThread) { d(state); return; }
                var done = new TaskCompletionSource<bool>();
                Enqueue(() => { try { d(state); done.SetResult(true); } catch (Exception e) { done.SetException(e); } });
                done.Task.GetAwaiter().GetResult();
            }
            public override void OperationStarted() => Interlocked.Increment(ref Pending);
            public override void OperationCompleted() => Interlocked.Decrement(ref Pending);
            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class Services : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != mainThread;
            /// <summary>
            /// Always Light, where Android reports the phone's current theme.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Only queues the action; unlike Android's looper, nothing runs it until RunUntil,
            /// RunUntilIdle or Settle drains the queue.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => context.Enqueue(action);
            public Ticker CreateTicker() => new InstantTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => string.Concat(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
                size switch { NamedSize.Micro => 10, NamedSize.Small or NamedSize.Caption => 12, NamedSize.Medium or NamedSize.Body or NamedSize.Subtitle => 16, NamedSize.Large => 22, NamedSize.Title => 24, _ => 14 };
            /// <summary>
            /// Every name gives Color.Default, where Android looks the name up among its system
            /// colours.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// Each view measures 100 by 40 whatever its content and constraints, where Android
            /// measures the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
            /// <summary>
            /// Nothing is downloaded: the stream is null, where Android fetches the Uri over HTTP.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);
            public IIsolatedStorageFile GetUserStoreForApplication() => new NoStorage();
            /// <summary>
            /// The Uri is only recorded in OpenedUris and reported through UriOpened, where Android
            /// starts an activity to open it.
            /// </summary>
            public void OpenUriAction(Uri uri) => OnUriOpened(uri);
            /// <summary>
            /// Does nothing, where Android finishes the activity.
            /// </summary>
            public void QuitApplication() { }
            /// <summary>
            /// Timers follow the virtual clock: one fires only when AdvanceTime moves Now to its
            /// due time, never because real time passes.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) { lock (timers) timers.Add((Now + interval, interval, callback)); }
        }

        /// <summary>Animations have no frames to wait for: each one finishes at once at its end value.</summary>
        sealed class InstantTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        sealed class Info : Xamarin.Forms.Internals.DeviceInfo
        {
            /// <summary>
            /// Fixed sizes rather than the device's display: 1080 pixels wide at a scale of 2.625
            /// gives about 411 units.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(411, 731);
            public override double ScalingFactor => 2.625;
        }

        public sealed class SystemResources : ISystemResourcesProvider
        {
            /// <summary>
            /// An empty dictionary, so none of the device style keys that Android supplies are
            /// present.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        public sealed class Deserializer : IDeserializer
        {
            /// <summary>
            /// Application properties live only in memory: each load and save copies the
            /// dictionary, and nothing reaches a file as it does on Android.
            /// </summary>
            IDictionary<string, object> saved = new Dictionary<string, object>();
            public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult<IDictionary<string, object>>(new Dictionary<string, object>(saved));
            public Task SerializePropertiesAsync(IDictionary<string, object> properties) { saved = new Dictionary<string, object>(properties); return Task.CompletedTask; }
        }

        /// <summary>
        /// Nothing reaches disk: files never exist, directories always do, and each open gives a
        /// new empty MemoryStream, so written data is lost.
        /// </summary>
        sealed class NoStorage : IIsolatedStorageFile
        {
            public Task CreateDirectoryAsync(string path) => Task.CompletedTask;
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(true);
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(false);
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(DateTimeOffset.MinValue);
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(new MemoryStream());
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new MemoryStream());
        }
    }
}
