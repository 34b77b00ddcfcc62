// Stand-in for the phone platform that hosts the MAUI app: starts the app through its own
// MauiProgram.CreateMauiApp() on a UI thread, gives it a window, storage and dialogs, and lets a
// person (stdin) or a test read the screen and tap and type.
using System.Reflection;
using com.albedex.fendaria;
using com.albedex.fendaria.Core;
using com.albedex.fendaria.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using MauiWindow = Microsoft.Maui.Controls.Window;

namespace PhoneHost
{
    /// <summary>A dialog the app shows (alert or action sheet), open until answered.</summary>
    public sealed class Dialog
    {
        public string Title { get; init; }
        public string Message { get; init; }
        public string Accept { get; init; }
        public string Cancel { get; init; }
        /// <summary>Action sheet options (destruction first when there is one); null for an alert.</summary>
        public string[] Options { get; init; }
        internal Action<object> Answer;
        public override string ToString() => Options == null
            ? $"alert \"{Title}\" \"{Message}\"" + (Accept != null ? $" [ok: {Accept}]" : "") + (Cancel != null ? $" [cancel: {Cancel}]" : "")
            : $"sheet \"{Title}\" " + string.Join(" | ", Options.Select((o, i) => $"{i}: {o}")) + (Cancel != null ? $" [cancel: {Cancel}]" : "");
    }

    public sealed partial class Phone : IDisposable
    {
        static Phone current;
        static readonly HostBrightness brightness = new();
        static bool dependenciesRegistered;

        readonly UiThread ui = new();
        MauiWindow window;
        readonly List<Dialog> pending = new();

        public string DataDir { get; }
        public Application App { get; private set; }
        public MauiWindow Window => window;
        /// <summary>Everything the app handed to the browser, launcher or maps, and files it saved.</summary>
        public List<string> Opened { get; } = new();
        public string LastOpened => Opened.LastOrDefault();
        /// <summary>Every dialog shown so far, oldest first.</summary>
        public List<Dialog> Dialogs { get; } = new();
        public Dialog LastAlert => Dialogs.LastOrDefault();
        public Dialog PendingAlert { get { lock (pending) return pending.FirstOrDefault(); } }
        public float Brightness => brightness.Brightness;
        public IReadOnlyList<Exception> Errors => ui.Errors;

        Phone(string dataDir) { DataDir = Path.GetFullPath(dataDir); }

        public static Phone Start(string mode, string serverBaseAddress, string dataDir)
        {
            current?.Dispose();
            Directory.CreateDirectory(dataDir);
            var phone = current = new Phone(dataDir);
            phone.Boot(mode, serverBaseAddress);
            return phone;
        }

        void Boot(string mode, string server)
        {
            // the host's own waits (OnUi, Settle) hold pool threads: the app's background work (SQLite, HTTP) must not queue behind them
            ThreadPool.GetMinThreads(out var workers, out var io);
            if (workers < 16) ThreadPool.SetMinThreads(16, io);
            HttpInFlight.Start();
            HostDispatcherProvider.Instance.Current = new HostDispatcher(ui);
            if (DispatcherProvider.Current != HostDispatcherProvider.Instance)
                DispatcherProvider.SetCurrent(HostDispatcherProvider.Instance);

            SetDevice(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(DataDir, "preferences.json")));
            SetDevice(typeof(FileSystem), "SetCurrent", new HostFileSystem(DataDir));
            SetDevice(typeof(DeviceInfo), "SetCurrent", new HostDeviceInfo());
            SetDevice(typeof(AppInfo), "SetCurrent", new HostAppInfo());
            var opener = new HostOpener(this);
            SetDevice(typeof(Browser), "SetDefault", opener);
            SetDevice(typeof(Launcher), "SetDefault", opener);
            SetDevice(typeof(Microsoft.Maui.ApplicationModel.Map), "SetDefault", opener);
            SetDevice(typeof(Geolocation), "SetDefault", new HostGeolocation());
            // The brightness object is static and shared by every phone, so each start puts it
            // back to 0.5 instead of reading a real screen.
            brightness.Brightness = 0.5f;
            if (!dependenciesRegistered)
            {
                // The registration runs once per process, so later phones reuse the same font-size
                // and brightness instances.
                DependencyService.RegisterSingleton<IFontNamedSizeService>(new HostFontSizes());
                DependencyService.RegisterSingleton<IBrightnessService>(brightness);
                dependenciesRegistered = true;
            }

            OnUi(() =>
            {
                StaticState.Reset(DataDir);
                APPWorkSpace.Login = mode;
                ServiceURL.CentralURL = server;
                ServiceURL.HonestlyticsURL = server + "honestlytics/";

                var mauiApp = MauiProgram.CreateMauiApp();
                var services = new HostServices(mauiApp.Services);
                services.Add<IAccessFile>(new HostAccessFile(this));
                // Alerts and action sheets are not drawn. Each becomes a pending Dialog, and the
                // task the app awaits stays incomplete until an ok, cancel, tap or pick command
                // answers it.
                services.AddKeyed<Func<Page, AlertArguments, Task<bool>>>("Microsoft.Maui.Controls.DisplayAlert", ShowAlert);
                services.AddKeyed<Func<Page, ActionSheetArguments, Task<string>>>("Microsoft.Maui.Controls.DisplayActionSheet", ShowSheet);
                var context = new MauiContext(services);

                App = (Application)mauiApp.Services.GetRequiredService<IApplication>();
                var appHandler = new HostApplicationHandler();
                appHandler.SetMauiContext(context);
                App.Handler = appHandler;

                window = (MauiWindow)((IApplication)App).CreateWindow(null);
                var windowHandler = new HostWindowHandler();
                windowHandler.SetMauiContext(context);
                window.Handler = windowHandler;
                var alerts = typeof(MauiWindow).GetProperty("AlertManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
                alerts.GetType().GetMethod("Subscribe", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Invoke(alerts, null);

                window.DescendantAdded += (s, e) => { if (e.Element is Page) EnablePages(); };
                window.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(MauiWindow.Page)) EnablePages(); };
                EnablePages();
                window.Page?.SendAppearing();
            });
            Settle();
        }

        static void SetDevice(Type type, string method, object implementation) =>
            type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Public).Invoke(null, new[] { implementation });

        /// <summary>Every page in the window is on the "platform"; the root page gets its handler.</summary>
        void EnablePages()
        {
            var root = window?.Page;
            if (root == null) return;
            if (root.Handler == null)
            {
                var handler = new HostPageHandler();
                handler.SetMauiContext(window.Handler.MauiContext);
                root.Handler = handler;
            }
            foreach (var page in AllPages()) page.IsPlatformEnabled = true;
        }

        IEnumerable<Page> AllPages()
        {
            var todo = new Stack<Page>();
            if (window?.Page != null) todo.Push(window.Page);
            foreach (var m in window?.Navigation.ModalStack ?? (IReadOnlyList<Page>)Array.Empty<Page>()) todo.Push(m);
            while (todo.Count > 0)
            {
                var p = todo.Pop();
                yield return p;
                if (p is FlyoutPage f) { if (f.Flyout != null) todo.Push(f.Flyout); if (f.Detail != null) todo.Push(f.Detail); }
                if (p is NavigationPage n) foreach (var c in n.Navigation.NavigationStack) todo.Push(c);
                if (p is TabbedPage t) foreach (var c in t.Children) todo.Push(c);
            }
        }

        Task<bool> ShowAlert(Page page, AlertArguments args)
        {
            var tcs = new TaskCompletionSource<bool>();
            // Any answer other than true completes the alert with false, including an option text.
            Add(new Dialog { Title = args.Title, Message = args.Message, Accept = args.Accept, Cancel = args.Cancel, Answer = a => tcs.TrySetResult(a is true) });
            return tcs.Task;
        }

        Task<string> ShowSheet(Page page, ActionSheetArguments args)
        {
            var tcs = new TaskCompletionSource<string>();
            var options = (args.Destruction != null ? new[] { args.Destruction } : Array.Empty<string>()).Concat(args.Buttons ?? Array.Empty<string>()).ToArray();
            Add(new Dialog { Title = args.Title, Cancel = args.Cancel, Options = options, Answer = a => tcs.TrySetResult(a as string) });
            return tcs.Task;
        }

        void Add(Dialog d)
        {
            lock (pending) pending.Add(d);
            Dialogs.Add(d);
        }

        /// <summary>Answers the dialog that is open: true/false for an alert, the option text for a sheet.</summary>
        void AnswerDialog(object answer)
        {
            Dialog d;
            // Dialogs are answered oldest first. One raised while another is open waits behind it
            // in the queue.
            lock (pending) { d = pending.FirstOrDefault(); if (d != null) pending.RemoveAt(0); }
            d?.Answer(answer);
        }

        // ---- running code on the UI thread and waiting for it to settle ----

        public void OnUi(Action action) => ui.Send(_ => action(), null);

        public T OnUi<T>(Func<T> func)
        {
            T result = default;
            ui.Send(_ => result = func(), null);
            return result;
        }

        /// <summary>Waits until no UI work is queued and no HTTP call is out, for idle time in a row (at most max).</summary>
        public void Settle(int idleMs = 150, int maxMs = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMs);
            var idle = TimeSpan.FromMilliseconds(idleMs);
            while (DateTime.UtcNow < end)
            {
                // While any HTTP call is out, idle time is never accepted. A request that outlasts
                // maxMs ends the wait with no error while the app is still busy.
                if (HttpInFlight.Count > 0) ui.Touch();
                else if (ui.IsIdleFor(idle)) return;
                Thread.Sleep(15);
            }
        }

        /// <summary>The page the user sees now.</summary>
        public Page CurrentPage => OnUi(VisiblePage);

        Page VisiblePage()
        {
            var modal = window?.Navigation.ModalStack.LastOrDefault();
            Page p = modal ?? window?.Page;
            while (true)
            {
                switch (p)
                {
                    // An open flyout counts as the visible page; when it is closed, its detail
                    // does.
                    case FlyoutPage f: p = f.IsPresented ? f.Flyout : f.Detail; break;
                    case NavigationPage n: p = n.CurrentPage; break;
                    case TabbedPage t: p = t.CurrentPage; break;
                    default: return p;
                }
            }
        }

        /// <summary>Returns the screen once it contains text; throws with the screen after the timeout.</summary>
        public string WaitFor(string text, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            string screen;
            while (!(screen = Screen()).Contains(text))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException($"\"{text}\" not shown. Screen:\n{screen}");
                Settle(50, 500);
            }
            return screen;
        }

        /// <summary>Waits until the condition (run on the UI thread) holds; throws with the screen after the timeout.</summary>
        public bool WaitUntil(Func<bool> condition, int timeoutMs = 10000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!OnUi(condition))
            {
                if (DateTime.UtcNow > end) throw new TimeoutException("Condition not met. Screen:\n" + Screen());
                Settle(50, 500);
            }
            return true;
        }

        public void Dispose()
        {
            if (current == this) current = null;
            var end = DateTime.UtcNow.AddSeconds(3);
            while (HttpInFlight.Count > 0 && DateTime.UtcNow < end) Thread.Sleep(20);
            ui.Dispose();
        }
    }
}
