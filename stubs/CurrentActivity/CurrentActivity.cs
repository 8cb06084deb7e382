// Stand-in for Plugin.CurrentActivity, on the stand-in Android host: the current activity is the
// one the host has in front.
using Android.App;

namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
        public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
    }

    public class CurrentActivityImplementation
    {
        // The host follows the activity lifecycle itself, so there is nothing to register.
        public void Init(Application application) { }
        public Activity Activity => Android.Host.Host.CurrentActivity;
    }
}
