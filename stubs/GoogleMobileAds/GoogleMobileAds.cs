// Stand-in for Google Mobile Ads (Android.Gms.Ads), on the stand-in Android host: banners and
// interstitials "load" and "show" by being recorded on the device's screen.
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Ads.Initialization;
using Android.Host;

namespace Android.Gms.Ads
{
    public static class MobileAds
    {
        public static void Initialize(Context context, IOnInitializationCompleteListener listener) =>
            UiThread.Post(() => listener.OnInitializationComplete(new InitializationStatus()));

        class InitializationStatus : IInitializationStatus
        {
            public IDictionary<string, object> AdapterStatusMap { get; } = new Dictionary<string, object>();
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class LoadAdError(string message)
    {
        public string Message => message;
    }

    public class AdListener
    {
        public virtual void OnAdClosed() { }
    }

    // Inflated by the host from the layout's AdView element.
    public class AdView : Android.Views.View
    {
        public AdView(Context context) : base(context) { }

        public bool Loaded { get; private set; }

        /// <summary>
        /// Unlike the real AdView, whose LoadAd finishes later and reports through its AdListener,
        /// this stub decides at once from the offline setting, records the result on the screen and
        /// calls no listener.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Loaded = !DeviceSettings.Offline;
            Screen.Record("ad", Loaded ? "banner loaded" : "banner failed to load: no network");
        }

        public void Pause() { }
        public void Resume() { }
        public void Destroy() => Loaded = false;
    }
}

namespace Android.Gms.Ads.Initialization
{
    public interface IInitializationStatus
    {
        IDictionary<string, object> AdapterStatusMap { get; }
    }

    public interface IOnInitializationCompleteListener
    {
        void OnInitializationComplete(IInitializationStatus status);
    }
}

namespace Android.Gms.Ads.Interstitial
{
    public abstract class InterstitialCallback
    {
        public virtual void OnAdLoaded(InterstitialAd interstitialAd) { }
        public virtual void OnAdFailedToLoad(LoadAdError error) { }
    }

    public class InterstitialAd
    {
        bool shown;

        public static void Load(Context context, string adUnitId, AdRequest request, InterstitialCallback callback) =>
            UiThread.Post(() =>
            {
                Screen.Record("ad", DeviceSettings.Offline ? "interstitial failed to load: no network" : "interstitial loaded");
                if (DeviceSettings.Offline) callback.OnAdFailedToLoad(new LoadAdError("no network"));
                else callback.OnAdLoaded(new InterstitialAd());
            });

        // An interstitial is shown once; showing it again does nothing, as with the real SDK.
        public void Show(Android.App.Activity activity)
        {
            if (shown) return;
            shown = true;
            Screen.Record("ad", "interstitial shown");
        }
    }
}
