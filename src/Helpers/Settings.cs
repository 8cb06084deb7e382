/*
 * Shared constants for the app: preference keys paired with default values of the matching type,
 * in-app purchase keys, ad pacing values and an error marker. Each Key string is the name the
 * value is saved under, so changing the string leaves values saved under the old name unread.
 * CommonErrorNoInternetConnection is returned by GetDraws in place of draw JSON, so callers have
 * to check for it before parsing.
 */
namespace KinoStats.Helpers
{
    public static class Settings
    {
        /// <summary>
        /// A double in minutes; together with the two DisplayAdAfterFeaturesClicked values, it
        /// forms the ad pacing settings.
        /// </summary>
        public const double MinimumMinutesDifferenceBetweenAds = 30;

        #region Shared Preferences
        // Stored remote purchases that need to be acknowledged
        public const string PurchasesForAcknowledgeKey = "PurchasesForAcknowledge";
        /// <summary>
        /// An empty string when nothing has been saved under PurchasesForAcknowledgeKey.
        /// </summary>
        public const string PurchasesForAcknowledgeDefault = "";

        // Retry times for acknowledging stored purchases
        public const int PurchasesForAcknowledgeRetryTimesDefault = 5;


        // Times the App has started, or the holder count
        public const string ReviewHolderHasBeenLoadedTimesKey = "ReviewHolderHasBeenLoadedTimes";
        /// <summary>
        /// The counter starts at zero and is compared with ReviewShowAfterTimesDefault, which is
        /// 12.
        /// </summary>
        public const int ReviewHolderHasBeenLoadedTimesDefault = 0;

        // How many times to start the app before recommending a review
        public const string ReviewShowAfterTimesKey = "ReviewShowAfterTimes";
        public const int ReviewShowAfterTimesDefault = 12;


        // Total times that a feature is clicked/performed
        public const string FeaturesClickedKey = "FeaturesClicked";
        /// <summary>
        /// A running counter that starts at zero; the next setting gives the interval in features,
        /// five by default.
        /// </summary>
        public const int FeaturesClickedDefault = 0;

        // Every N features being performed, display an Ad
        public const string DisplayAdAfterFeaturesClickedKey = "DisplayAdAfterFeaturesClicked";
        public const int DisplayAdAfterFeaturesClickedDefault = 5;

        // Default amount of times to display ads per run
        public const string DisplayAdAfterFeaturesClickedInOneRunKey = "DisplayAdAfterFeaturesClickedInOneRun";
        /// <summary>
        /// A per-run cap of 2, separate from the every-5-features interval above.
        /// </summary>
        public const int DisplayAdAfterFeaturesClickedInOneRunDefault = 2;


        // When clicking the review it means that the user has done something (most times rate app)
        // and wants to be ignored
        public const string ReviewClickedOrIgnoredKey = "ReviewClickedOrIgnored";
        /// <summary>
        /// False means the review prompt has been neither clicked nor ignored yet.
        /// </summary>
        public const bool ReviewClickedOrIgnoredDefault = false;

        /// <summary>
        /// Saved searches are stored under the key string Messages, not one matching the constant's
        /// name; keep that string or existing saved searches are no longer found.
        /// </summary>
        public const string SavedSearchesKey = "Messages";
        public const string SavedSearchesDefault = "";

        public const string OddEvenNotificationsSoundEnabledKey = "OddEvenNotificationsSoundEnabled";
        /// <summary>
        /// Notification sound and vibration are both on by default.
        /// </summary>
        public const bool OddEvenNotificationsSoundEnabledDefault = true;

        public const string OddEvenNotificationsVibrationEnabledKey = "OddEvenNotificationsVibrationEnabled";
        public const bool OddEvenNotificationsVibrationEnabledDefault = true;

        public const string OddEvenDelayKey = "OddEvenDelay";
        /// <summary>
        /// Integer defaults: 4 for the odd/even delay here and 12 for the draw delay below.
        /// </summary>
        public const int OddEvenDelayDefault = 4;

        public const string DrawDelayKey = "DrawDelay";
        public const int DrawDelayDefault = 12;

        public const string NumberSelectionKey = "Search_NumberSelection";
        public const string NumberSelectionDefault = "";

        public const string PendingPurchasesKey = "PendingPurchases";
        /// <summary>
        /// A separate store from PurchasesForAcknowledgeKey, with the same empty-string default.
        /// </summary>
        public const string PendingPurchasesDefault = "";

        public const string ShowColumnsPerNumbersSpinnerKey = "ShowColumnsPerNumbersSpinner";
        /// <summary>
        /// An integer default of 2 for this spinner setting.
        /// </summary>
        public const int ShowColumnsPerNumbersSpinnerDefault = 2;

        public const string IsFirstTimeUserKey = "IsFirstTimeUser";
        public const bool IsFirstTimeUserDefault = false;
        #endregion

        #region Revenue purchases
        // In-App purchases
        public const string HasPurchasedAdRemovalKey = "purchase_ad_removal";
        /// <summary>
        /// Purchase states are stored as int, so each default casts PurchaseStateEnum.NotPurchased
        /// to -1; PurchasePending is 0 and Purchased is 1.
        /// </summary>
        public const int HasPurchasedAdRemovalDefault = (int)PurchaseStateEnum.NotPurchased;

        /// <summary>
        /// Like the other two purchase keys, this uses a purchase_ prefix and the same NotPurchased
        /// default.
        /// </summary>
        public const string HasPurchasedDateRangeSelectionKey = "purchase_date_range_extend";
        public const int HasPurchasedDateRangeSelectionDefault = (int)PurchaseStateEnum.NotPurchased;

        public const string HasPurchasedOddEvenDelayNotificationKey = "purchase_odd_even_notification";
        public const int HasPurchasedOddEvenDelayNotificationDefault = (int)PurchaseStateEnum.NotPurchased;

        #endregion

        #region History Usin Save/Restore views
        // History Using Save/Restore views
        // Search
        public const string DailySearchesDrawsSearchKey = "DailySearchesDrawsSearch";
        /// <summary>
        /// The four daily-search flags below all default to false.
        /// </summary>
        public const bool DailySearchesDrawsSearchDefault = false;

        public const string DailySearchesDrawsNumbersFrequencyKey = "DailySearchesDrawsNumbersFrequency";
        public const bool DailySearchesDrawsNumbersFrequencyDefault = false;

        public const string DailySearchesColumnsNumCountKey = "DailySearchesColumnsNumCount";
        public const bool DailySearchesColumnsNumCountDefault = false;

        public const string DailySearchesColumnsStatisticsKey = "DailySearchesColumnsStatistics";
        public const bool DailySearchesColumnsStatisticsDefault = false;

        /// <summary>
        /// Both column statistics toggle defaults below are true.
        /// </summary>
        public const string ColummnStatisticsOptionsToggleKey = "ColummnStatisticsOptionsToggle";
        public const bool ColummnStatisticsConditionsToggleDefault = true;

        public const string ColummnStatisticsConditionsToggleKey = "ColummnStatisticsConditionsToggle";
        public const bool ColummnStatisticsOptionsToggleDefault = true;

        public const string ColummnStatisticsMoneyPerDrawTotalBetsKey = "ColummnStatisticsMoneyPerDrawTotalBets";
        /// <summary>
        /// An integer default of 10 for total bets.
        /// </summary>
        public const int ColummnStatisticsMoneyPerDrawTotalBetsDefault = 10;

        public const string MoneyPerDrawKey = "MoneyPerDraw";
        /// <summary>
        /// Money per draw is stored as a string, empty by default, and its enabled flag defaults to
        /// false.
        /// </summary>
        public const string MoneyPerDrawDefault = "";

        public const string MoneyPerDrawEnabledKey = "MoneyPerDrawEnabled";
        public const bool MoneyPerDrawEnabledDefault = false;

        // MRU List DB
        public const string HistoryListViewDefault = "";

        /// <summary>
        /// Every HistoryListView key shares the single empty-string HistoryListViewDefault declared
        /// above instead of having its own.
        /// </summary>
        public const string DrawsSearchHistoryListViewKey = "DrawsSearchHistoryListView";

        public const string DrawsNumbersFrequencyHistoryListViewKey = "DrawsNumbersFrequencyHistoryListView";

        public const string DrawsPredictionsHistoryListViewKey = "DrawsPredictionsHistoryListView";

        public const string OddEvenDelaysHistoryListViewKey = "OddEvenDelaysHistoryListView";

        public const string OddEvenResultsHistoryListViewKey = "OddEvenResultsHistoryListView";

        public const string ColumnsStatisticsHistoryListViewKey = "ColumnsStatisticsHistoryListView";

        public const string ColumnsNumCountHistoryListViewKey = "ColumnsNumCountHistoryListView";

        public const string ColumnsStatisticMinimalResultsKey = "ColumnsStatisticMinimalResults";
        /// <summary>
        /// Minimal column statistics results are off by default.
        /// </summary>
        public const bool ColumnsStatisticMinimalResultsDefault = false;

        public const string HowManyPredictionNumbersPositionKey = "HowManyPredictionNumbersPosition";
        /// <summary>
        /// An integer default of 3 for the prediction numbers position.
        /// </summary>
        public const int HowManyPredictionNumbersPositionDefault = 3;

        #endregion

        /// <summary>
        /// GetDraws returns this marker only for a date that is not cached when NetworkAccess is
        /// not Internet; a cached day is still returned offline.
        /// </summary>
        public const string CommonErrorNoInternetConnection = "Error_NoInternetConnection";
    }
}
