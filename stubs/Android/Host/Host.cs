// Stand-in for the Android system itself (the device, its main looper and the activity manager), on
// the stand-in Android host: settings of the device, the UI thread, what the screen shows, and the
// lifecycle of the app's Application, Activity and Services.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;

namespace Android.Host
{
    public static class DeviceSettings
    {
        public static string DataFolder { get; set; } = Environment.GetEnvironmentVariable("KINOSTATS_DATA")
            ?? Path.Combine(Path.GetTempPath(), "kinostats-" + Environment.ProcessId);
        public static string ResourceOverlay { get; set; } = Environment.GetEnvironmentVariable("KINOSTATS_RESOURCE_OVERLAY");
        public static bool HasEmailApp { get; set; } = true;
        public static bool Offline { get; set; }
        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string ManifestPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
    }

    // The main looper: one thread running a queue; awaits on it come back to it through UiContext.
    public static class UiThread
    {
        internal sealed class Loop
        {
            public readonly BlockingCollection<(Action Work, UiContext Context)> Queue = new();
            public readonly UiContext Main, Services;
            public Thread Thread;
            public volatile bool Running;
            public int Operations;
            public Loop() { Main = new UiContext(this, false); Services = new UiContext(this, true); }
            public void Enqueue(Action a, UiContext c) { try { Queue.Add((a, c)); } catch (InvalidOperationException) { } }
        }

        internal sealed class UiContext : SynchronizationContext
        {
            readonly Loop loop; readonly bool services;
            public UiContext(Loop loop, bool services) { this.loop = loop; this.services = services; }
            public override void Post(SendOrPostCallback d, object state) => loop.Enqueue(() => d(state), this);
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override void OperationStarted() { if (!services) Interlocked.Increment(ref loop.Operations); }
            public override void OperationCompleted() { if (!services) Interlocked.Decrement(ref loop.Operations); }
            public override SynchronizationContext CreateCopy() => this;
        }

        static Loop loop;
        static readonly object gate = new();

        static Loop Current
        {
            get
            {
                lock (gate)
                {
                    if (loop != null) return loop;
                    var l = new Loop();
                    l.Thread = new Thread(() => Pump(l)) { IsBackground = true, Name = "main" };
                    loop = l;
                    l.Thread.Start();
                    return l;
                }
            }
        }

        static void Pump(Loop l)
        {
            SynchronizationContext.SetSynchronizationContext(l.Main);
            foreach (var (work, context) in l.Queue.GetConsumingEnumerable())
            {
                l.Running = true;
                SynchronizationContext.SetSynchronizationContext(context);
                // Work that throws is logged and recorded, and the loop goes on, whereas an
                // uncaught exception on Android's main thread ends the app's process.
                try { work(); }
                catch (Exception e) { Console.Error.WriteLine("Unhandled exception on the UI thread: " + e); Screen.Record("crash", e.GetType().Name + ": " + e.Message); }
                SynchronizationContext.SetSynchronizationContext(l.Main);
                l.Running = false;
            }
        }

        public static bool IsCurrent { get { var l = loop; return l != null && Thread.CurrentThread == l.Thread; } }
        public static void Post(Action a) { var l = Current; l.Enqueue(a, l.Main); }

        // Runs work that belongs to a service: async void methods it starts are not waited for.
        internal static void RunForService(Action a) => Run(() =>
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(Current.Services);
            try { a(); } finally { SynchronizationContext.SetSynchronizationContext(previous); }
        });

        public static void Run(Action a) => Run<object>(() => { a(); return null; });

        public static T Run<T>(Func<T> f)
        {
            if (IsCurrent) return f();
            var l = Current;
            T result = default; ExceptionDispatchInfo error = null;
            using var done = new ManualResetEventSlim();
            l.Enqueue(() => { try { result = f(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } finally { done.Set(); } }, l.Main);
            done.Wait();
            error?.Throw();
            return result;
        }

        public static bool WaitIdle(TimeSpan timeout)
        {
            var l = Current;
            var end = DateTime.UtcNow + timeout;
            DateTime? idleSince = null;
            while (DateTime.UtcNow < end)
            {
                bool idle = l.Queue.Count == 0 && !l.Running && Volatile.Read(ref l.Operations) <= 0;
                if (!idle) idleSince = null;
                else if (idleSince == null) idleSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - idleSince.Value >= TimeSpan.FromMilliseconds(300)) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        internal static void Stop()
        {
            Loop l;
            lock (gate) { l = loop; loop = null; }
            if (l == null) return;
            l.Queue.CompleteAdding();
            if (Thread.CurrentThread != l.Thread) l.Thread.Join(TimeSpan.FromSeconds(5));
        }
    }

    public record ScreenEvent(string Kind, string Text);
    public record PostedNotification(int Id, string Title, string Text, string SubText, bool Ongoing, bool Alerted, string Channel);

    // What the device shows besides the views.
    public static class Screen
    {
        public static List<ScreenEvent> Events { get; } = new();
        public static List<Google.Android.Material.Snackbar.Snackbar> Snackbars { get; } = new();
        public static SortedDictionary<int, PostedNotification> Notifications { get; } = new();
        public static IList<Service> Services => Host.Services;

        public static void Record(string kind, string text) { lock (Events) Events.Add(new ScreenEvent(kind, text)); }

        internal static void Reset()
        {
            lock (Events) Events.Clear();
            lock (Snackbars) Snackbars.Clear();
            lock (Notifications) Notifications.Clear();
        }
    }

    public static class Host
    {
        internal static Assembly App;
        internal static string PackageName = "", Label = "", ApplicationName, LauncherName;
        static Activity activity;
        static Application application;

        public static Activity CurrentActivity => activity;
        public static bool AtHome { get; private set; } = true;
        public static IList<Dialog> Dialogs { get; } = new SynchronizedList<Dialog>();
        public static IList<Service> Services { get; } = new SynchronizedList<Service>();

        public static void Boot(Assembly app)
        {
            App = app;
            ReadManifest();
            Android.Content.Res.Resources.Load(app);
            UiThread.Run(() =>
            {
                var appType = (ApplicationName != null ? app.GetType(ApplicationName) : null)
                    ?? app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null && typeof(Application).IsAssignableFrom(t)) ?? typeof(Application);
                application = (Application)Activator.CreateInstance(appType, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }, null);
                Application.Context = application;
                application.OnCreate();
            });
            Launch();
        }

        static void ReadManifest()
        {
            ApplicationName = LauncherName = null;
            if (!File.Exists(DeviceSettings.ManifestPath)) return;
            var root = XDocument.Load(DeviceSettings.ManifestPath).Root;
            XNamespace a = "http://schemas.android.com/apk/res/android";
            var app = root.Element("application");
            ApplicationName = (string)app?.Attribute(a + "name");
            LauncherName = (string)app?.Elements("activity").FirstOrDefault(e => e.Descendants("category").Any(c => (string)c.Attribute(a + "name") == "android.intent.category.LAUNCHER"))?.Attribute(a + "name");
            PackageName = (string)root.Attribute("package") ?? "";
            Label = (string)app?.Attribute(a + "label") ?? "";
        }

        static void Launch()
        {
            var type = (LauncherName != null ? App.GetType(LauncherName) : null)
                ?? App.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("No [Activity(MainLauncher = true)] in the app.");
            UiThread.Run(() =>
            {
                AtHome = false;
                activity = (Activity)Activator.CreateInstance(type);
                activity.Attach(application, type.GetCustomAttribute<ActivityAttribute>()?.Label);
                activity.PerformCreate();
                activity.PerformStart();
                activity.PerformResume();
            });
        }

        public static void Home() => UiThread.Run(() =>
        {
            if (AtHome || activity == null) return;
            AtHome = true;
            activity.PerformPause();
            activity.PerformStop();
        });

        public static void Open()
        {
            if (activity == null || activity.IsDestroyed) { Launch(); return; }
            UiThread.Run(() =>
            {
                if (!AtHome) return;
                AtHome = false;
                activity.PerformRestart();
                activity.PerformStart();
                activity.PerformResume();
            });
        }

        public static void Back() => UiThread.Run(() =>
        {
            if (AtHome || activity == null) return;
            var top = Dialogs.LastOrDefault();
            if (top != null) { if (top.Cancelable) top.Cancel(); return; }
            activity.OnBackPressed();
        });

        // Leaving the app through Finish (Back on the last screen): pause, stop, destroy.
        internal static void Finished(Activity a)
        {
            if (a != activity || a.IsDestroyed) return;
            if (!AtHome) { AtHome = true; a.PerformPause(); a.PerformStop(); }
            a.PerformDestroy();
            // A snackbar lives in the activity's window: it goes with it.
            lock (Screen.Snackbars) Screen.Snackbars.Clear();
            Google.Android.Material.Snackbar.Snackbar.Reset();
        }

        public static void Quit() => UiThread.Run(() =>
        {
            if (activity != null && !activity.IsDestroyed) Finished(activity);
            foreach (var s in Services.ToList()) StopService(s.GetType());
        });

        public static void Shutdown()
        {
            try { Quit(); } catch (Exception e) { Console.Error.WriteLine("Quit failed: " + e); }
            UiThread.Stop();
            activity = null; application = null; App = null; AtHome = true;
            Application.Context = null;
            Dialogs.Clear(); Services.Clear();
            Screen.Reset();
            Android.Content.Res.Resources.Reset();
            Android.App.NotificationManager.Reset();
            Google.Android.Material.Snackbar.Snackbar.Reset();
        }

        public static string IdName(int id) => Android.Content.Res.Resources.NameOf(id);

        // Services, as the activity manager runs them.
        internal static ComponentName StartService(Intent intent)
        {
            var type = intent.ComponentType ?? throw new ArgumentException("Service intent must be explicit: " + intent);
            // The service's OnCreate and OnStartCommand have run before this returns, even when it
            // is called on the UI thread, whereas Android's startService returns first and the
            // system runs them later on the main thread.
            UiThread.Run(() =>
            {
                var service = Services.FirstOrDefault(s => s.GetType() == type);
                if (service == null)
                {
                    service = (Service)Activator.CreateInstance(type);
                    service.Attach(application);
                    Services.Add(service);
                    UiThread.RunForService(service.OnCreate);
                }
                UiThread.RunForService(() => service.OnStartCommand(intent, 0, ++service.StartId));
            });
            return new ComponentName(PackageName, type.FullName);
        }

        internal static bool StopService(Type type) => UiThread.Run(() =>
        {
            var service = Services.FirstOrDefault(s => s.GetType() == type);
            if (service == null) return false;
            Services.Remove(service);
            // OnDestroy runs before this returns, while Android runs it later on the main thread,
            // after stopService has returned.
            UiThread.RunForService(service.OnDestroy);
            return true;
        });
    }

    // A list that several threads may touch, as the app does with views and dialogs.
    public class SynchronizedList<T> : System.Collections.ObjectModel.Collection<T>
    {
        readonly object gate = new();
        protected override void InsertItem(int index, T item) { lock (gate) base.InsertItem(index, item); }
        protected override void RemoveItem(int index) { lock (gate) base.RemoveItem(index); }
        protected override void ClearItems() { lock (gate) base.ClearItems(); }
        protected override void SetItem(int index, T item) { lock (gate) base.SetItem(index, item); }
    }
}
