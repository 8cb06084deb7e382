/*
 * Application object that starts App Center analytics and crash reporting and initializes
 * current-activity tracking at launch. It also holds state shared across screens: the ad-timing
 * clock, a replaceable cancellation token, the selected date range and two settings kept in
 * Xamarin.Essentials Preferences. The date getters turn the stored dates into an ordered range
 * only when daily search is off and the date-range purchase exists. Otherwise both ends fall back
 * to DateFrom.
 */
using Android.App;
using Android.Runtime;
using KinoStats.Helpers;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.CurrentActivity;
using System;
using System.Threading;

namespace KinoStats
{
    [Application]
    public class MainApplication : Application
    {
        public bool FirstRun { get; set; } = true;
        /// <summary>
        /// Starts the minimum gap before launch, so the first ad check does not measure against a
        /// zero-minute difference.
        /// </summary>
        public DateTime LastDateTimeAdDisplayed { get; set; } = DateTime.Now.AddMinutes(-Settings.MinimumMinutesDifferenceBetweenAds);
      
        public DateTime DateFrom { get; set; } = DateTime.Now;
        public DateTime DateTo { get; set; } = DateTime.Now;

        /// <summary>
        /// The source and its token are replaced together in DisposeCancellationTokenSource; the
        /// token always comes from the current source.
        /// </summary>
        CancellationTokenSource PublicCancellationTokenSource = new CancellationTokenSource();
        CancellationToken PublicCancellationToken = CancellationToken.None;

        public MainApplication(IntPtr handle, JniHandleOwnership transer) : base(handle, transer)
        {
            PublicCancellationToken = PublicCancellationTokenSource.Token;
        }

        public CancellationToken GetCancellationToken()
        {
            return PublicCancellationToken;
        }

        /// <summary>
        /// Cancels without replacing, so later GetCancellationToken calls return the
        /// already-cancelled token until DisposeCancellationTokenSource runs.
        /// </summary>
        public void CancelCancellationTokenSource()
        {
            PublicCancellationTokenSource.Cancel();
        }

        /// <summary>
        /// A fresh source follows disposal, so new callers get an uncancelled token while tokens
        /// handed out earlier stay cancelled.
        /// </summary>
        public void DisposeCancellationTokenSource()
        {
            PublicCancellationTokenSource.Cancel();
            PublicCancellationTokenSource.Dispose();
            PublicCancellationTokenSource = new CancellationTokenSource();
            PublicCancellationToken = PublicCancellationTokenSource.Token;
        }

        public int FeaturesClickedInOneRun { get; set; }

        /// <summary>
        /// Read and written through Preferences on every access, so unlike the plain properties
        /// this value persists across app restarts.
        /// </summary>
        public bool DailySearchesColumnsNumCount
        {
            get => Xamarin.Essentials.Preferences.Get(Settings.DailySearchesColumnsNumCountKey, Settings.DailySearchesColumnsNumCountDefault);
            set => Xamarin.Essentials.Preferences.Set(Settings.DailySearchesColumnsNumCountKey, value);
        }

        public int HowManyPredictionNumbersPosition
        {
            get => Xamarin.Essentials.Preferences.Get(Settings.HowManyPredictionNumbersPositionKey, Settings.HowManyPredictionNumbersPositionDefault);
            set => Xamarin.Essentials.Preferences.Set(Settings.HowManyPredictionNumbersPositionKey, value);
        }
        public override void OnCreate()
        {
            base.OnCreate();
            AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Analytics), typeof(Crashes));
            Analytics.SetEnabledAsync(true);

            CrossCurrentActivity.Current.Init(this);
        }

        /// <summary>
        /// Returns the later of the two dates for a purchased range. For example, with DateFrom on
        /// the 10th and DateTo on the 5th it returns the 10th.
        /// </summary>
        public DateTime GetDateToIfEnabledAndPurchased(bool isDailySearchEnabled)
        {
            var userHasPurchasedShowDateRange = PurchaseFunctions.HasPurchasedDateRangeSelection();

            if (isDailySearchEnabled || !userHasPurchasedShowDateRange)
            {
                return DateFrom;
            }
            else
            {
                if (DateFrom > DateTo)
                    return DateFrom;
                else
                    return DateTo;
            }
        }
        /// <summary>
        /// Mirrors GetDateToIfEnabledAndPurchased by returning the earlier date, so a swapped pair
        /// still yields from ≤ to.
        /// </summary>
        public DateTime GetDateFrom(bool isDailySearchEnabled)
        {
            var hasUserPurchasedDateRangeSelection = PurchaseFunctions.HasPurchasedDateRangeSelection();
            if (isDailySearchEnabled || !hasUserPurchasedDateRangeSelection)
            {
                return DateFrom;
            }
            else
            {
                if (DateTo < DateFrom)
                    return DateTo;
                else
                    return DateFrom;
            }
        }

        public void SetDateTo(DateTime dateTime)
        {
            DateTo = dateTime;
        }
        /// <summary>
        /// Uses a strict comparison, so a gap exactly equal to the minimum does not yet allow
        /// another ad.
        /// </summary>
        public bool MinimumDelayInMinutesBetweenAdsPassed(DateTime currentDateTime)
        {
            return DateFunctions.CalculateTimeDifferenceInMinutes(LastDateTimeAdDisplayed, currentDateTime) > Settings.MinimumMinutesDifferenceBetweenAds;
        }
    }
}
