using Android.Gms.Ads.Initialization;

namespace KinoStats
{
    /// <summary>
    /// Handles the Mobile Ads initialization-complete callback by reading the adapter status map
    /// values.
    /// </summary>
    class MyADInit : Java.Lang.Object, IOnInitializationCompleteListener
    {
        public void OnInitializationComplete(IInitializationStatus p0)
        {
            var dic = p0.AdapterStatusMap;
            var values = dic.Values;
        }
    }
}
