// Stand-in for the Xamarin.Forms Android platform (no renderer runs on this machine): one
// main-thread loop, timers, a ticker for animations, named sizes, the system resources, the
// shown pages' Appearing and Disappearing, and alerts and action sheets printed and answered,
// with answers a caller queued, else the cancel choice. An unhandled exception in main-thread
// work ends the app, as on a phone.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ValroDor.Phone
{
    public static class Platform
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static readonly HashSet<Timer> timers = new HashSet<Timer>();
        static readonly List<string> answers = new List<string>();
        static Thread mainThread;
        static int generation;

        /// <summary>Every page shown, by its type's name.</summary>
        public static List<string> Pages { get; } = new List<string>();

        /// <summary>Every alert and action sheet shown, as "title: message".</summary>
        public static List<string> Alerts { get; } = new List<string>();

        public static Application App { get; private set; }

        /// <summary>What an unhandled exception in main-thread work does; ends the app.</summary>
        public static Action<Exception> Crash = e =>
        {
            Console.WriteLine("[crash] " + e);
            Environment.Exit(1);
        };

        public static void Init()
        {
            if (mainThread != null)
                return;
            mainThread = new Thread(Loop) { IsBackground = true, Name = "main" };
            mainThread.Start();
            Device.PlatformServices = new Services();
            Device.SetIdiom(TargetIdiom.Phone);
            // The provider gives an empty dictionary, so the Device.Styles entries that the
            // Android platform supplies are missing here.
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            MessagingCenter.Subscribe<Page, AlertArguments>(typeof(Platform), Page.AlertSignalName, (page, args) =>
                Answer($"{args.Title}: {args.Message}", new[] { args.Accept, args.Cancel }, args.Cancel, a => args.SetResult(a != null && a == args.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(typeof(Platform), Page.ActionSheetSignalName, (page, args) =>
                Answer($"{args.Title}: {string.Join(" / ", args.Buttons)}", args.Buttons.Concat(new[] { args.Cancel, args.Destruction }), args.Cancel, a => args.SetResult(a)));
            PopupNavigation.Instance.Pushed += (s, page) => Show(page);
            PopupNavigation.Instance.Popped += (s, page) => page.SendDisappearing();
        }

        /// <summary>Starts the app on the main thread as MainActivity does: creates it, starts it
        /// and shows its main page.</summary>
        public static void Start(Func<Application> create) => Invoke(() =>
        {
            App = create();
            App.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) App.MainPage?.SendDisappearing(); };
            App.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(App.MainPage); };
            App.ModalPushing += (s, e) => Top()?.SendDisappearing();
            App.ModalPushed += (s, e) => Show(e.Modal);
            App.ModalPopping += (s, e) => e.Modal.SendDisappearing();
            App.ModalPopped += (s, e) => Top()?.SendAppearing();
            App.SendStart();
            Show(App.MainPage);
            return App;
        });

        /// <summary>The page the user sees: the top popup, else the top modal, else MainPage.</summary>
        public static Page Top() =>
            (Page)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? App?.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App?.MainPage;

        public static void Sleep() => Invoke(() => { App.SendSleep(); return 0; });

        public static void Resume() => Invoke(() => { App.SendResume(); return 0; });

        /// <summary>Queues the answer the user will give to the next alert or action sheet that
        /// offers it.</summary>
        public static void Queue(string answer)
        {
            lock (answers) answers.Add(answer);
        }

        /// <summary>Forgets the app that ran before: its timers stop, queued answers, alerts and
        /// popups are dropped.</summary>
        public static void Reset() => Invoke(() =>
        {
            Interlocked.Increment(ref generation);
            lock (answers) answers.Clear();
            lock (Alerts) Alerts.Clear();
            lock (Pages) Pages.Clear();
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                PopupNavigation.Instance.PopAsync();
            return 0;
        });

        public static void Post(Action action) => work.Add(action);

        public static T Invoke<T>(Func<T> func)
        {
            if (Thread.CurrentThread == mainThread)
                return func();
            var done = new TaskCompletionSource<T>();
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        static void Show(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            lock (Pages) Pages.Add(page.GetType().Name);
            Console.WriteLine("[page] " + page.GetType().Name);
            page.SendAppearing();
        }

        static void Answer(string text, IEnumerable<string> choices, string cancel, Action<string> setResult)
        {
            string answer = cancel;
            lock (answers)
            {
                int i = answers.FindIndex(a => choices.Contains(a));
                if (i >= 0)
                {
                    answer = answers[i];
                    answers.RemoveAt(i);
                }
            }
            lock (Alerts) Alerts.Add(text);
            Console.WriteLine($"[alert] {text} -> {answer}");
            Post(() => setResult(answer));
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            foreach (Action action in work.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { Crash(e); }
            }
        }

        class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Platform.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
        }

        class PhoneTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }

        class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class Services : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != mainThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// This is always Light, whatever the device's dark mode setting, unlike Android, which
            /// reads it from the system.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Post(action);

            public Ticker CreateTicker() => new PhoneTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using (var md5 = MD5.Create())
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var client = new HttpClient();
                return await client.GetStreamAsync(uri);
            }

            /// <summary>
            /// This throws where the Android platform returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => Xamarin.Essentials.Launcher.OpenAsync(uri);

            /// <summary>
            /// Unlike Device.StartTimer on Android, a timer started before the last Platform.Reset
            /// stops at its next tick without calling back, even if its callback would still return
            /// true.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                int started = generation;
                Timer timer = null;
                timer = new Timer(_ => Post(() =>
                {
                    if (started == generation && callback())
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else
                        lock (timers) { timers.Remove(timer); timer.Dispose(); }
                }));
                lock (timers) timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }

            public void QuitApplication() => Environment.Exit(0);

            /// <summary>
            /// Every view measures 100 by 20 whatever the constraints, unlike the Android platform,
            /// which measures the view's native renderer.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(100, 20));
        }
    }
}
