/*
 * Stores each loaded interstitial ad in the static MainActivity.FullScreenAd for later display;
 * load failures only pass through to the base callback.
 */
using Android.Gms.Ads.Interstitial;
using Android.Gms.Ads;
using Android.Util;

namespace KinoStats
{
    public class InterstitialCallbackinherit : InterstitialCallback
    {
        public override void OnAdLoaded(InterstitialAd interstitialAd)
        {
            MainActivity.FullScreenAd = interstitialAd;
            base.OnAdLoaded(interstitialAd);
        }

        public override void OnAdFailedToLoad(LoadAdError p0)
        {
            base.OnAdFailedToLoad(p0);
        }
    }
}
