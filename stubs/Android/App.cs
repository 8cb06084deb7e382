// Stand-in for Android's app model (Android.Content Context/Intent, Android.App Application/Activity/
// Service and their attributes, Android.OS, Android.Net.Uri, Android.Provider, Android.Util.Log,
// Android.Content.PM), on the stand-in Android host.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.Host;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification", LayoutInflaterService = "layout_inflater",
            InputMethodService = "input_method", PowerService = "power";

        public Context() { }
        public Context(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual Res.Resources Resources => Res.Resources.System;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual string PackageName => Host.Host.PackageName;
        public virtual PackageManager PackageManager => PackageManager.Instance;

        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public string GetText(int resId) => Resources.GetText(resId);

        public virtual Java.Lang.Object GetSystemService(string name) => name switch
        {
            NotificationService => Android.App.NotificationManager.Instance,
            LayoutInflaterService => new Android.Views.LayoutInflater(this),
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            PowerService => new PowerManager(),
            _ => null,
        };

        /// <summary>
        /// Only records the intent, and for a home intent posts a return home; no activity is
        /// launched and nothing throws ActivityNotFoundException, unlike Android.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            Screen.Record("intent", intent.ToString());
            if (intent.Action == Intent.ActionMain && intent.Categories.Contains(Intent.CategoryHome))
                UiThread.Post(Host.Host.Home);
        }

        public virtual ComponentName StartService(Intent service) => Host.Host.StartService(service);
        public virtual bool StopService(Intent service) => Host.Host.StopService(service.ComponentType);
    }

    public class ContextWrapper : Context
    {
        Context baseContext;
        public ContextWrapper() { }
        public ContextWrapper(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        internal void AttachBaseContext(Context context) => baseContext = context;
        /// <summary>
        /// Falls back to this object when no base context is attached, where Android's BaseContext
        /// gives null.
        /// </summary>
        public Context BaseContext => baseContext ?? this;
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string package, string className) { PackageName = package; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
    }

    [Flags]
    public enum ActivityFlags { NoHistory = 0x40000000, MultipleTask = 0x8000000, NewTask = 0x10000000, ClearTop = 0x4000000, NewDocument = 0x80000, ClearWhenTaskReset = 0x80000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionMain = "android.intent.action.MAIN", ActionView = "android.intent.action.VIEW",
            CategoryHome = "android.intent.category.HOME";

        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { ComponentType = type; }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }
        internal Type ComponentType { get; }
        internal List<string> Categories { get; } = new();

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }

        // The phone has a browser and the store app, and its system settings.
        public ComponentName ResolveActivity(PackageManager pm)
        {
            var scheme = Data?.Scheme;
            if (scheme == "http" || scheme == "https") return new ComponentName("com.android.browser", "BrowserActivity");
            if (scheme == "market") return new ComponentName("com.android.vending", "StoreActivity");
            if (Action != null && Action.StartsWith("android.settings.")) return new ComponentName("com.android.settings", "Settings");
            return null;
        }

        public override string ToString() =>
            string.Join(" ", new[] { Action, Data?.ToString(), ComponentType?.Name }.Concat(Categories).Where(s => !string.IsNullOrEmpty(s)));
    }

    public class ActivityNotFoundException : Android.Util.AndroidRuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }
}

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object { internal static readonly PackageManager Instance = new(); }
    public enum Permission { Denied = -1, Granted = 0 }
    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
    [Flags] public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }
}

namespace Android.App
{
    using Android.Content;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { public string Label { get; set; } }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute { public IntentFilterAttribute(string[] actions) { Actions = actions; } public string[] Actions { get; } }

    public class Application : ContextWrapper
    {
        public Application() { }
        public Application(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }
        public static Android.Content.Context Context { get; internal set; }
        public virtual void OnCreate() { }
    }

    public class Activity : ContextWrapper
    {
        Android.Views.View content;
        string title;

        internal void Attach(Application app, string label) { AttachBaseContext(app); title = label ?? Host.Host.Label; }

        public string Title
        {
            get => title;
            set { title = value; OnTitleChanged(value); }
        }
        internal virtual void OnTitleChanged(string value) { }

        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public Android.Views.LayoutInflater LayoutInflater => new Android.Views.LayoutInflater(this);
        // The root of the activity's views: Window.DecorView.
        public Android.Views.Window Window => new Android.Views.Window(content);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        // The steps of the lifecycle that the host drives; fragment activities pass them on.
        internal virtual void PerformCreate() => OnCreate(null);
        internal virtual void PerformStart() => OnStart();
        internal virtual void PerformRestart() => OnRestart();
        internal virtual void PerformResume() => OnResume();
        internal virtual void PerformPause() => OnPause();
        internal virtual void PerformStop() => OnStop();
        internal virtual void PerformDestroy()
        {
            IsDestroyed = true;
            foreach (var d in Host.Host.Dialogs.ToList().Where(d => d.Owner == this)) Host.Host.Dialogs.Remove(d);
            OnDestroy();
        }

        public void Finish()
        {
            if (IsFinishing) return;
            IsFinishing = true;
            UiThread.Post(() => Host.Host.Finished(this));
        }

        public void SetContentView(int layoutResID) => SetContentView(LayoutInflater.Inflate(layoutResID, null));
        public void SetContentView(Android.Views.View view) => content = view;

        public Android.Views.View FindViewById(int id) => content?.FindViewById(id);
        public T FindViewById<T>(int id) where T : Android.Views.View => (T)FindViewById(id);

        // As Android: runs now on the UI thread, else is posted to it.
        public void RunOnUiThread(Action action)
        {
            if (UiThread.IsCurrent) action(); else UiThread.Post(action);
        }
    }

    public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }
    [Flags] public enum StartCommandFlags { Redelivery = 1, Retry = 2 }

    public abstract class Service : ContextWrapper
    {
        internal int StartId;
        internal void Attach(Application app) => AttachBaseContext(app);
        public virtual void OnCreate() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;
        public virtual void OnDestroy() { }
        public abstract IBinder OnBind(Intent intent);
        internal int ForegroundId { get; private set; }
        /// <summary>
        /// Only posts the notification under that id; Android also moves the service into the
        /// foreground state.
        /// </summary>
        public void StartForeground(int id, Notification notification) { ForegroundId = id; NotificationManager.Instance.Notify(id, notification); }
        public void StopForeground(bool removeNotification)
        {
            if (removeNotification && ForegroundId != 0) NotificationManager.Instance.Cancel(ForegroundId);
            ForegroundId = 0;
        }
    }

    [Flags] public enum PendingIntentFlags { UpdateCurrent = 0x8000000, Immutable = 0x4000000 }

    public sealed class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent) { Intent = intent; }
        internal Intent Intent { get; }
        /// <summary>
        /// The request code and flags are ignored and each call makes a new object, unlike Android,
        /// where UpdateCurrent reuses a matching pending intent and replaces its extras.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
    }
}

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30 }

    public static class Build
    {
        /// <summary>
        /// Always R here, whatever the device; Android reports the running device's API level.
        /// </summary>
        public static class VERSION { public static BuildVersionCodes SdkInt => BuildVersionCodes.R; }
    }

    public interface IBinder { }
    public class Binder : Java.Lang.Object, IBinder { }

    [Flags] public enum WakeLockFlags { Partial = 1, ScreenDim = 6, AcquireCausesWakeup = 0x10000000 }

    public sealed class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags flags, string tag) => new WakeLock();

        public sealed class WakeLock : Java.Lang.Object
        {
            public bool IsHeld { get; private set; }
            /// <summary>
            /// Acquire and Release only set a flag: calls are not counted and nothing keeps the CPU
            /// awake, unlike Android's reference-counted wake lock, which needs one release for
            /// each acquire.
            /// </summary>
            public void Acquire() => IsHeld = true;
            public void Release() => IsHeld = false;
        }
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme { get { int i = text.IndexOf(':'); return i > 0 ? text.Substring(0, i) : null; } }
        public override string ToString() => text;
    }
}

namespace Android.Provider
{
    public static class Settings { public const string ActionWifiSettings = "android.settings.WIFI_SETTINGS"; }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes to standard error and returns 0, unlike Android's Log, which writes to logcat and
        /// returns the number of bytes written.
        /// </summary>
        public static int Info(string tag, string msg) { Console.Error.WriteLine("I/" + tag + ": " + msg); return 0; }
        public static int Error(string tag, string msg) { Console.Error.WriteLine("E/" + tag + ": " + msg); return 0; }
    }

    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException(string message) : base(message) { }
    }
}

namespace AndroidX.Core.App { public static class ActivityCompat { } }
namespace AndroidX.Core.Content { public static class ContextCompat { } }
