// Stand-in for Xamarin.Essentials, on the stand-in Android host: preferences in the device's data
// folder, the UI thread, connectivity, the manifest's app info, and email, share, browser and
// vibration requests recorded on the device's screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Host;

namespace Xamarin.Essentials
{
    // Kept in DataFolder/preferences.json: read at first use for each data folder, written on every change.
    public static class Preferences
    {
        static readonly object gate = new object();
        static Dictionary<string, JsonElement> values;
        static string loadedFile;

        static string FilePath => Path.Combine(DeviceSettings.DataFolder, "preferences.json");

        static Dictionary<string, JsonElement> Values()
        {
            if (values == null || loadedFile != FilePath)
            {
                loadedFile = FilePath;
                values = System.IO.File.Exists(loadedFile)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(loadedFile))
                    : new Dictionary<string, JsonElement>();
            }
            return values;
        }

        // A value stored as another type reads as the default.
        static T Get<T>(string key, T defaultValue)
        {
            lock (gate)
            {
                if (!Values().TryGetValue(key, out var value)) return defaultValue;
                try { return value.Deserialize<T>(); } catch (JsonException) { return defaultValue; }
            }
        }

        static void Set<T>(string key, T value)
        {
            lock (gate)
            {
                var all = Values();
                if (value == null) all.Remove(key); else all[key] = JsonSerializer.SerializeToElement(value);
                Save(all);
            }
        }

        static void Save(Dictionary<string, JsonElement> all)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(loadedFile));
            System.IO.File.WriteAllText(loadedFile, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
        }

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);
        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);
        public static void Set(string key, string value) => Set<string>(key, value);
        public static void Set(string key, int value) => Set<int>(key, value);
        public static void Set(string key, bool value) => Set<bool>(key, value);
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => UiThread.Post(action);
    }

    public enum NetworkAccess { None, Internet }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => DeviceSettings.Offline ? NetworkAccess.None : NetworkAccess.Internet;
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// In this stub it only holds the value; in Xamarin.Essentials, setting it turns the
        /// window's keep-screen-on flag on or off.
        /// </summary>
        public static bool KeepScreenOn { get; set; }
    }

    // From the <manifest> element of the app's AndroidManifest.xml.
    public static class AppInfo
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        static XElement Manifest => XDocument.Load(DeviceSettings.ManifestPath).Root;

        public static string PackageName => (string)Manifest.Attribute("package");
        public static string VersionString => (string)Manifest.Attribute(android + "versionName");
    }

    public class FeatureNotSupportedException(string message) : NotSupportedException(message);

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; } = new List<string>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            if (!DeviceSettings.HasEmailApp) throw new FeatureNotSupportedException("No email app is installed.");
            Screen.Record("email", "to " + string.Join(", ", message.To ?? new List<string>()) + " | " + message.Subject + " | " + message.Body);
            return Task.CompletedTask;
        }
    }

    public class ShareTextRequest
    {
        public string Uri { get; set; }
        public string Title { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Screen.Record("share", request.Title + " | " + request.Uri);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { SystemPreferred, External }

    public static class Browser
    {
        /// <summary>
        /// This stub ignores the launch mode and opens nothing; Xamarin.Essentials uses the mode to
        /// choose between an in-app browser and an external one.
        /// </summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Screen.Record("browser", uri.ToString());
            return Task.CompletedTask;
        }
    }

    public static class Vibration
    {
        public static void Vibrate() => Screen.Record("vibrate", "500 ms");
    }

    public static class Platform
    {
        /// <summary>
        /// Both bodies are empty in this stub, whereas Xamarin.Essentials uses Init to track the
        /// current activity and the permission callback to complete pending permission requests.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle) { }
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}
