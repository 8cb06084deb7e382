/*
 * Keeps in-app purchase state in Preferences and enables or disables UI controls from it. Each
 * product flag is an int: a missing key reads as -1 (not purchased), 0 means pending and 1 means
 * purchased, and only 1 unlocks the matching controls. GetPendingPurchases asks the billing plugin
 * for in-app purchases, writes 1 under each purchased product id and acknowledges that purchase.
 * AcknowledgePurchase tries twice and, if both tries fail, queues the purchase as JSON under
 * "PurchasesForAcknowledge" with five retries. CompletePendingAcknowledgeInPurchases later spends
 * those retries one per call.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Product = Plugin.InAppBilling.InAppBillingProduct;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Android.Widget;
using Newtonsoft.Json;
using System.Linq;
using KinoStats.Helpers;

namespace KinoStats.Helpers
{
    public static class PurchaseFunctions
    {
        /// <summary>
        /// Without the date-range purchase, the end-date controls are disabled and the info button
        /// stays. Once it is bought, the info button is detached from its parent, or hidden if its
        /// parent is not a ViewGroup, and the controls are enabled. Any null argument leaves every
        /// view unchanged.
        /// </summary>
        public static void EnableDateRange(TextView dateToTextView, Button dateToButton, ImageButton infoButton)
        {
            if (dateToButton == null || dateToTextView == null || infoButton == null)
            {
                return;
            }
            if (!HasPurchasedDateRangeSelection())
            {
                dateToButton.Enabled = false;
                dateToTextView.Enabled = false;
                return;
            }
            if (infoButton.Parent is Android.Views.ViewGroup parent)
            {
                parent.RemoveView(infoButton);
            }
            else
            {
                infoButton.Visibility = Android.Views.ViewStates.Gone;
            }
            dateToButton.Enabled = true;
            dateToTextView.Enabled = true;
        }
        /// <summary>
        /// Applies the same gating as the three-argument overload, for screens that have no info
        /// button.
        /// </summary>
        public static void EnableDateRange(TextView dateToTextView, Button dateToButton)
        {
            if ((dateToButton == null) || (dateToTextView == null))
            {
                return;
            }
            if (!HasPurchasedDateRangeSelection())
            {
                dateToButton.Enabled = false;
                dateToTextView.Enabled = false;
                return;
            }
            dateToButton.Enabled = true;
            dateToTextView.Enabled = true;
        }
        /// <summary>
        /// Enables or disables all five notification controls together from one flag; a null among
        /// them returns before any control is touched.
        /// </summary>
        public static void EnableOddEvenNotifications(TextView oddEvenSpinnerDelayTextView, TextView drawSpinnerDelayTextView, Spinner oddEvenSpinnerDelaySpinner, Spinner drawSpinnerDelaySpinner, Button enableNotificationButton)
        {
            if ((oddEvenSpinnerDelayTextView == null) || (drawSpinnerDelayTextView == null) || (oddEvenSpinnerDelaySpinner == null) || (drawSpinnerDelaySpinner == null) || (enableNotificationButton ==  null))
            {
                return;
            }
            if (!HasPurchasedOddEvenDelayNotification())
            {
                oddEvenSpinnerDelayTextView.Enabled = false;
                drawSpinnerDelayTextView.Enabled = false;
                oddEvenSpinnerDelaySpinner.Enabled = false;
                drawSpinnerDelaySpinner.Enabled = false;
                enableNotificationButton.Enabled = false;
                return;
            }
            oddEvenSpinnerDelayTextView.Enabled = true;
            drawSpinnerDelayTextView.Enabled = true;
            oddEvenSpinnerDelaySpinner.Enabled = true;
            drawSpinnerDelaySpinner.Enabled = true;
            enableNotificationButton.Enabled = true;
        }
        /// <summary>
        /// A pending purchase (0) counts as not purchased here and in the two checks below, so
        /// buyers whose payment is pending stay locked out.
        /// </summary>
        public static bool HasPurchasedDateRangeSelection()
        {
            int hasPurchased = Preferences.Get("purchase_date_range_extend", -1);
            if (hasPurchased == 1)
            {
                return true;
            }
            return false;
        }
        public static bool HasPurchasedAdRemoval()
        {
            int hasPurchased = Preferences.Get("purchase_ad_removal", -1);
            if (hasPurchased == 1)
            {
                return true;
            }
            return false;
        }
        public static bool HasPurchasedOddEvenDelayNotification()
        {
            int hasPurchased = Preferences.Get("purchase_odd_even_notification", -1);
            if (hasPurchased == 1)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Maps the stored flag to a state: -1 or absent is NotPurchased, 0 is PurchasePending and
        /// 1 is Purchased, and any other value falls through to NotPurchased. The two methods below
        /// apply the same mapping to their own keys.
        /// </summary>
        public static PurchaseStateEnum GetPurchaseAdRemovalPurchaseState()
        {
            int pendingOrPurchased = Preferences.Get("purchase_ad_removal", -1);
            if (pendingOrPurchased == -1)
            {
                return PurchaseStateEnum.NotPurchased;
            }
            if (pendingOrPurchased == 0)
            {
                return PurchaseStateEnum.PurchasePending;
            }
            if (pendingOrPurchased == 1)
            {
                return PurchaseStateEnum.Purchased;
            }
            return PurchaseStateEnum.NotPurchased;
        }
        public static PurchaseStateEnum GetPurchaseOddEvenDelayNotificationPurchaseState()
        {
            int pendingOrPurchased = Preferences.Get("purchase_odd_even_notification", -1);
            if (pendingOrPurchased == -1)
            {
                return PurchaseStateEnum.NotPurchased;
            }
            if (pendingOrPurchased == 0)
            {
                return PurchaseStateEnum.PurchasePending;
            }
            if (pendingOrPurchased == 1)
            {
                return PurchaseStateEnum.Purchased;
            }
            return PurchaseStateEnum.NotPurchased;
        }
        public static PurchaseStateEnum GetPurchaseDateRangeSelectionPurchaseState()
        {
            int pendingOrPurchased = Preferences.Get("purchase_date_range_extend", -1);
            if (pendingOrPurchased == -1)
            {
                return PurchaseStateEnum.NotPurchased;
            }
            if (pendingOrPurchased == 0)
            {
                return PurchaseStateEnum.PurchasePending;
            }
            if (pendingOrPurchased == 1)
            {
                return PurchaseStateEnum.Purchased;
            }
            return PurchaseStateEnum.NotPurchased;
        }
        /// <summary>
        /// Returns true if any of the three products is pending. The else-if chain stops at the
        /// first pending one, checking date range, then ad removal, then notification.
        /// </summary>
        public static bool PendingPurchasesRequested()
        {
            bool pendingPurchase = false;
            if (GetPurchaseDateRangeSelectionPurchaseState() == PurchaseStateEnum.PurchasePending)
            {
                pendingPurchase = true;
            }
            else if (GetPurchaseAdRemovalPurchaseState() == PurchaseStateEnum.PurchasePending)
            {
                pendingPurchase = true;
            }
            else if (GetPurchaseOddEvenDelayNotificationPurchaseState() == PurchaseStateEnum.PurchasePending)
            {
                pendingPurchase = true;
            }
            return pendingPurchase;
        }
        public static async Task CompletePendingAcknowledgeInPurchases()
        {
            List<PurchasesForAcknowledge> StoredPendingAcknowledgePurchasesList = new List<PurchasesForAcknowledge>();
            string StoredPendingAcknowledgePurchasesListSerialized = Preferences.Get("PurchasesForAcknowledge", "");
            if (!String.IsNullOrEmpty(StoredPendingAcknowledgePurchasesListSerialized))
            {
                StoredPendingAcknowledgePurchasesList = JsonConvert.DeserializeObject<List<PurchasesForAcknowledge>>(StoredPendingAcknowledgePurchasesListSerialized);
            }
            if(StoredPendingAcknowledgePurchasesList.Count > 0)
            {
                // Iterates over a copy so that spent entries can be removed from the stored list
                // inside the loop. An entry with retries left gets one AcknowledgePurchase call,
                // which may itself try twice, and loses one retry whatever the result. An entry at
                // zero is dropped, so a new entry is tried on five calls and removed on the sixth.
                foreach(PurchasesForAcknowledge pendingPurchase in StoredPendingAcknowledgePurchasesList.ToList())
                {
                    if(pendingPurchase.TimesToRetry > 0)
                    {
                        await AcknowledgePurchase(pendingPurchase.Purchase).ConfigureAwait(false);
                        pendingPurchase.TimesToRetry--;
                    }
                    else
                    {
                        StoredPendingAcknowledgePurchasesList.Remove(pendingPurchase);
                    }
                }
                // The changed counts exist only in the deserialized objects, so the list must be
                // written back here for the decrements and removals to last.
                Preferences.Set("PurchasesForAcknowledge", JsonConvert.SerializeObject(StoredPendingAcknowledgePurchasesList));
            }
        }
        public static void StorePendingAcknowledgePurchase(InAppBillingPurchase purchase)
        {
            List<PurchasesForAcknowledge> StoredPendingAcknowledgePurchasesList = new List<PurchasesForAcknowledge>();
            string StoredPendingAcknowledgePurchasesListSerialized = Preferences.Get("PurchasesForAcknowledge", "");
            if (!String.IsNullOrEmpty(StoredPendingAcknowledgePurchasesListSerialized))
            {
                StoredPendingAcknowledgePurchasesList = JsonConvert.DeserializeObject<List<PurchasesForAcknowledge>>(StoredPendingAcknowledgePurchasesListSerialized);
            }
            // Skips a purchase that is already queued, compared with ==, so repeated failures do
            // not add it again; the list is saved only when something was added.
            if (!StoredPendingAcknowledgePurchasesList.Any(n => n.Purchase == purchase))
            {
                StoredPendingAcknowledgePurchasesList.Add(new PurchasesForAcknowledge()
                {
                    Purchase = purchase,
                    TimesToRetry = 5
                });
                Preferences.Set("PurchasesForAcknowledge", JsonConvert.SerializeObject(StoredPendingAcknowledgePurchasesList));
            }
        }
        /// <summary>
        /// Returns true if any purchase is awaiting payment. A purchased item is marked by writing
        /// 1 under its product id, which sets a flag above only when the id equals one of those
        /// keys, and is then acknowledged. Because of ConfigureAwait(false), code after each await
        /// may run off the UI thread.
        /// </summary>
        public static async Task<bool> GetPendingPurchases()
        {
            var billing = CrossInAppBilling.Current;
            bool PendingPurchasesFound = false;
            var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase).ConfigureAwait(false);
            foreach (var purchase in purchases)
            {
                if (purchase.State == PurchaseState.PaymentPending)
                {
                    PendingPurchasesFound = true;
                }
                else if (purchase.State == PurchaseState.Purchased)
                {
                    Preferences.Set(purchase.ProductId, 1);
                    await AcknowledgePurchase(purchase).ConfigureAwait(false);
                }
            }
            return PendingPurchasesFound;
        }
        /// <summary>
        /// A null purchase returns false at once. An already acknowledged purchase also returns
        /// false, without contacting the store or being queued.
        /// </summary>
        public static async Task<bool> AcknowledgePurchase(InAppBillingPurchase purchase)
        {
            if (purchase == null)
            {
                return false;
            }
            var billing = CrossInAppBilling.Current;
            bool finalizedPurchase = false;
            Analytics.TrackEvent("FragmentSettings.PurchaseFunctions.AcknowledgePurchase", new Dictionary<string, string> { {"purchase.IsAcknowledged", purchase.IsAcknowledged.ToString()} });
            if (!purchase.IsAcknowledged)
            {
                finalizedPurchase = await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken).ConfigureAwait(false);
                Analytics.TrackEvent("FragmentSettings.PurchaseFunctions.AcknowledgePurchase", new Dictionary<string, string> { { "billing.AcknowledgePurchaseAsync", finalizedPurchase.ToString() } });
                // Retries once after a one-second pause; if that also fails, the purchase is
                // queued for CompletePendingAcknowledgeInPurchases.
                if (!finalizedPurchase)
                {
                    await Task.Delay(1000).ConfigureAwait(false);
                    finalizedPurchase = await billing.AcknowledgePurchaseAsync(purchase.PurchaseToken).ConfigureAwait(false);
                }
                if (!finalizedPurchase)
                {
                    StorePendingAcknowledgePurchase(purchase);
                }
            }
            return finalizedPurchase;
        }
        /// <summary>
        /// Makes the same two attempts one second apart, but sends no analytics events and queues
        /// nothing on failure.
        /// </summary>
        public static async Task<bool> AcknowledgePurchase(string purchaseToken)
        {
            var billing = CrossInAppBilling.Current;
            bool finalizedPurchase = false;
            finalizedPurchase = await billing.AcknowledgePurchaseAsync(purchaseToken).ConfigureAwait(false);
            if (!finalizedPurchase)
            {
                await Task.Delay(1000).ConfigureAwait(false);
                finalizedPurchase = await billing.AcknowledgePurchaseAsync(purchaseToken).ConfigureAwait(false);
            }
            return finalizedPurchase;
        }
    }
}
