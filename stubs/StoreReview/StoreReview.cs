// Stand-in for Plugin.StoreReview, on the stand-in Android host: the in-app review request is
// recorded on the device's screen.
using System.Threading.Tasks;
using Android.Host;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static StoreReviewImplementation Current { get; } = new StoreReviewImplementation();
    }

    public class StoreReviewImplementation
    {
        public Task RequestReview(bool testMode)
        {
            Screen.Record("review", "in-app review requested" + (testMode ? " (test mode)" : ""));
            return Task.CompletedTask;
        }
    }
}
