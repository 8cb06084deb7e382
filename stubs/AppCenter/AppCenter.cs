// Stand-in for Microsoft App Center (Microsoft.AppCenter, .Analytics, .Crashes), on the stand-in
// Android host: events are recorded on the device's screen, tracked errors go to standard error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Host;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        static volatile bool enabled = true;

        public static Task SetEnabledAsync(bool enabled) { Analytics.enabled = enabled; return Task.CompletedTask; }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!enabled) return;
            Screen.Record("analytics", properties == null || properties.Count == 0 ? name
                : name + " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception) => Console.Error.WriteLine("Crashes.TrackError: " + exception);
    }
}
