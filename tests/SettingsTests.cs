/*
 * Tests the settings page and the static PurchaseFunctions. Purchases go through StoreStandIn,
 * whose payment sheet closes unpaid unless LetNextPaymentThrough was called. The facts cover
 * restore with and without network, a pending payment seen at start and on settings,
 * acknowledgements retried on resume, and the draw cache that buttonDeleteDraws empties in
 * GetDrawsFunctions. The last two facts write the purchase states straight into Preferences, under
 * the product ids as keys, and call PurchaseFunctions without the UI. The acknowledgement queue is
 * kept there too, under "PurchasesForAcknowledge".
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using KinoStats.Helpers;
using Newtonsoft.Json;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xunit;

namespace KinoStats.Tests
{
    // Settings: the three products bought through the store stand-in, restoring them, the pending
    // payment snackbar, acknowledgements retried later, and deleting the cached draws.
    public class SettingsTests : PhoneTest
    {
        /// <summary>
        /// These product ids are also the Preferences keys that hold each product's purchase state.
        /// </summary>
        const string AdRemoval = "purchase_ad_removal", DateRange = "purchase_date_range_extend", OddEven = "purchase_odd_even_notification";
        /// <summary>
        /// Bought is how an owned product's button line ends: its text followed by the disabled
        /// mark.
        /// </summary>
        const string Bought = "Αγοράστηκε [disabled]", Pending = "Αναμονή πληρωμής", NoNetwork = "snackbar: Χρειάζεται σύνδεση στο Ίντερνετ.";
        const string PendingSnackbar = "snackbar: Μια αγορά σας περιμένει επιβεβαίωση πληρωμής.";

        /// <summary>
        /// Passes the guide and answers the consent prompt with personalized before opening the
        /// settings page.
        /// </summary>
        string Settings()
        {
            Phone.Do("tap OK");
            Phone.Do("consent personalized");
            return Phone.Do("drawer Nav_Settings");
        }

        /// <summary>
        /// This matches the id followed by a space, so EndsWith then checks the tail of the
        /// widget's own line.
        /// </summary>
        static string Line(string screen, string id) => screen.Split('\n').First(l => l.TrimStart().StartsWith(id + " "));

        [Fact]
        public void BuyingEndsUnpaidUnlessAPaymentIsLetThroughThenRecordsAcknowledgesAndHidesTheBanner()
        {
            string screen = Settings();
            Assert.EndsWith("(Button) 2,49 €", Line(screen, "buttonPurchaseOddEvenNotification"));
            Assert.EndsWith("(Button) 2,99 €", Line(screen, "buttonPurchaseDateRange"));
            Assert.EndsWith("(Button) 1,99 €", Line(screen, "buttonPurchaseAdRemoval"));

            screen = Phone.Do("tap buttonPurchaseAdRemoval");
            Assert.Contains("store: payment sheet for purchase_ad_removal: closed unpaid", screen);
            // An unpaid sheet records nothing: the price stays, the banner stays, and the store
            // holds no purchase.
            Assert.EndsWith("(Button) 1,99 €", Line(screen, "buttonPurchaseAdRemoval"));
            Assert.Contains("adView (AdView)", screen);
            Assert.Empty(StoreStandIn.Purchases);
            Assert.False(PurchaseFunctions.HasPurchasedAdRemoval());

            StoreStandIn.LetNextPaymentThrough();
            screen = Phone.Do("tap buttonPurchaseAdRemoval");
            Assert.Contains("store: payment sheet for purchase_ad_removal: paid", screen);
            // Only the bought product changes, and the date-range button still shows its price.
            Assert.EndsWith(Bought, Line(screen, "buttonPurchaseAdRemoval"));
            Assert.EndsWith("(Button) 2,99 €", Line(screen, "buttonPurchaseDateRange"));
            Assert.DoesNotContain("adView", screen);
            var purchase = Assert.Single(StoreStandIn.Purchases);
            // A paid purchase is acknowledged at once.
            Assert.True(purchase.IsAcknowledged);

            Phone.Do("offline");
            screen = Phone.Do("tap buttonPurchaseDateRange");
            Assert.Contains(NoNetwork, screen);
            // Offline, the purchase stops at the snackbar, before any payment sheet.
            Assert.DoesNotContain("payment sheet", screen);
        }

        [Fact]
        public void RestoreReportsNoProductsOrRecordsTheOwnedOnesAndNeedsTheNetwork()
        {
            Settings();
            string screen = Phone.Do("tap buttonRestorePurchases");
            Assert.Contains("snackbar: Δεν βρέθηκαν αγορές για επαναφορά.", screen);
            Assert.EndsWith("(Button) 2,99 €", Line(screen, "buttonPurchaseDateRange"));

            StoreStandIn.AddPurchase(DateRange, PurchaseState.Purchased, acknowledged: true);
            Phone.Do("offline");
            // The owned purchase exists in the store, but an offline restore neither reaches it
            // nor records it.
            Assert.Contains(NoNetwork, Phone.Do("tap buttonRestorePurchases"));
            Assert.False(PurchaseFunctions.HasPurchasedDateRangeSelection());

            Phone.Do("online");
            screen = Phone.Do("tap buttonRestorePurchases");
            Assert.Contains("snackbar: Οι αγορές σας επανήλθαν.", screen);
            Assert.EndsWith(Bought, Line(screen, "buttonPurchaseDateRange"));
            Assert.EndsWith("(Button) 1,99 €", Line(screen, "buttonPurchaseAdRemoval"));
            // The restore records only what the store holds, so ad removal stays unbought and the
            // banner stays.
            Assert.Contains("adView (AdView)", screen);
            Assert.True(PurchaseFunctions.HasPurchasedDateRangeSelection());
        }

        [Fact]
        public void APendingPaymentShowsPendingAtStartAndOnSettingsUntilTheStoreReportsItPaid()
        {
            Settings();
            StoreStandIn.LetNextPaymentThrough(PurchaseState.PaymentPending);
            string screen = Phone.Do("tap buttonPurchaseOddEvenNotification");
            Assert.Contains("store: payment sheet for purchase_odd_even_notification: payment pending", screen);
            Assert.EndsWith("(Button) " + Pending, Line(screen, "buttonPurchaseOddEvenNotification"));
            Assert.False(PurchaseFunctions.HasPurchasedOddEvenDelayNotification());
            // While pending, the product does not count as bought, so the notifications button
            // stays disabled.
            Assert.EndsWith("[disabled]", Line(Phone.Do("drawer Nav_OddEvenNotifications"), "buttonEnableNotifications"));

            Assert.Contains(PendingSnackbar, Phone.Do("drawer Nav_Settings"));
            Phone.Do("quit");
            // The snackbar shows both on the settings page and when the app is opened again.
            Assert.Contains(PendingSnackbar, Phone.Do("open"));

            // The buyer pays: the next start records it, acknowledges it, and shows no snackbar.
            StoreStandIn.CompletePayment(OddEven);
            Phone.Do("quit");
            screen = Phone.Do("open");
            Assert.DoesNotContain(PendingSnackbar, screen);
            Assert.True(PurchaseFunctions.HasPurchasedOddEvenDelayNotification());
            Assert.True(Assert.Single(StoreStandIn.Purchases).IsAcknowledged);
            Assert.DoesNotContain(PendingSnackbar, Phone.Do("drawer Nav_Settings"));
            Assert.EndsWith(Bought, Line(Phone.Screen(), "buttonPurchaseOddEvenNotification"));
        }

        [Fact]
        public void AFailedAcknowledgementIsRetriedOnResume()
        {
            Settings();
            StoreStandIn.FailNextAcknowledge(2);
            StoreStandIn.LetNextPaymentThrough();
            Assert.EndsWith(Bought, Line(Phone.Do("tap buttonPurchaseDateRange"), "buttonPurchaseDateRange"));
            // The purchase counts as bought even though its acknowledgement failed.
            Assert.False(Assert.Single(StoreStandIn.Purchases).IsAcknowledged);

            Phone.Do("home");
            // Going home and opening again is the resume that retries the acknowledgement.
            Phone.Do("open");
            Assert.True(Assert.Single(StoreStandIn.Purchases).IsAcknowledged);
        }

        [Fact]
        public void DeleteDrawsAsksThenEmptiesTheCacheSoTheNextSearchDownloadsAgain()
        {
            Settings();
            // Runs one results search for the picked day and returns how many requests it added.
            int Search()
            {
                int before = Phone.Server.RequestCount;
                Phone.Do("drawer Nav_OddEvenResults");
                Assert.Contains("-- dialog:", Phone.Do("tap showDrawsButton"));
                Phone.Do("tap OK");
                return Phone.Server.RequestCount - before;
            }
            Phone.Do("drawer Nav_OddEvenResults");
            Phone.Do("tap dateFromButton");
            Phone.Do("date 2024-03-05");
            Assert.Equal(2, Search());
            Assert.All(Phone.Server.Requests, r => Assert.Contains("/2024-03-05/2024-03-05", r));
            // The second search of the complete day comes from the cache.
            Assert.Equal(0, Search());

            Phone.Do("drawer Nav_Settings");
            string screen = Phone.Do("tap buttonDeleteDraws");
            Assert.Contains("-- dialog: Διαγραφή αποθηκευμένων κληρώσεων; --", screen);
            Phone.Do("tap Ακύρωση");
            // Cancelling the prompt leaves the day in the stored list.
            Assert.Contains("2024-03-05", GetDrawsFunctions.StoredDatesList);

            Phone.Do("drawer Nav_Settings");
            Phone.Do("tap buttonDeleteDraws");
            Phone.Do("tap Διαγραφή");
            Assert.Equal("", GetDrawsFunctions.StoredDatesList);
            // With the cache emptied, the same search downloads both requests again.
            Assert.Equal(2, Search());
        }

        [Fact]
        public void PurchaseStateRules()
        {
            Phone.Wait();
            // -1 (or nothing, or any other value) not bought, 0 pending, 1 bought; only 1 unlocks.
            foreach (var (value, state) in new[] { (-1, PurchaseStateEnum.NotPurchased), (0, PurchaseStateEnum.PurchasePending), (1, PurchaseStateEnum.Purchased), (2, PurchaseStateEnum.NotPurchased) })
            {
                foreach (var key in new[] { AdRemoval, DateRange, OddEven })
                    Preferences.Set(key, value);
                Assert.Equal(state, PurchaseFunctions.GetPurchaseAdRemovalPurchaseState());
                Assert.Equal(state, PurchaseFunctions.GetPurchaseDateRangeSelectionPurchaseState());
                Assert.Equal(state, PurchaseFunctions.GetPurchaseOddEvenDelayNotificationPurchaseState());
                bool bought = value == 1;
                Assert.Equal(bought, PurchaseFunctions.HasPurchasedAdRemoval());
                Assert.Equal(bought, PurchaseFunctions.HasPurchasedDateRangeSelection());
                Assert.Equal(bought, PurchaseFunctions.HasPurchasedOddEvenDelayNotification());
            }
            // Any one product pending counts as a pending purchase.
            foreach (var key in new[] { AdRemoval, DateRange, OddEven })
            {
                // Each pass leaves exactly one product at 0 and the other two at 1.
                foreach (var other in new[] { AdRemoval, DateRange, OddEven })
                    Preferences.Set(other, other == key ? 0 : 1);
                Assert.True(PurchaseFunctions.PendingPurchasesRequested());
            }
            // The last pass left OddEven pending, so setting it to 1 makes all three bought and
            // nothing pending.
            Preferences.Set(OddEven, 1);
            Assert.False(PurchaseFunctions.PendingPurchasesRequested());
        }

        [Fact]
        public async Task TheAcknowledgementQueueRetriesEachPurchaseFiveTimesThenDropsIt()
        {
            Phone.Wait();
            // Reads the queue that PurchaseFunctions keeps in Preferences as a JSON list.
            List<PurchasesForAcknowledge> Queue() => JsonConvert.DeserializeObject<List<PurchasesForAcknowledge>>(Preferences.Get("PurchasesForAcknowledge", "")) ?? new();

            // An acknowledged purchase isn't sent again nor queued.
            Assert.False(await PurchaseFunctions.AcknowledgePurchase(StoreStandIn.AddPurchase(AdRemoval, PurchaseState.Purchased, acknowledged: true)));
            Assert.Equal(0, StoreStandIn.Acknowledgements);
            Assert.Empty(Queue());

            // Refused twice: queued with five tries.
            StoreStandIn.FailNextAcknowledge(2);
            Assert.False(await PurchaseFunctions.AcknowledgePurchase(StoreStandIn.AddPurchase(DateRange, PurchaseState.Purchased)));
            // A purchase whose acknowledgement failed is queued with TimesToRetry at 5, and the
            // call returns false.
            Assert.Equal(5, Assert.Single(Queue()).TimesToRetry);

            // A retry refused again still uses up its try; the queue keeps one entry.
            StoreStandIn.FailNextAcknowledge(2);
            await PurchaseFunctions.CompletePendingAcknowledgeInPurchases();
            Assert.Equal(4, Assert.Single(Queue()).TimesToRetry);
            Assert.False(StoreStandIn.Purchases.Single(p => p.ProductId == DateRange).IsAcknowledged);

            // Each further retry lowers the count by one, down to 0, while the entry stays queued.
            // By the end the store shows the purchase acknowledged.
            for (int tries = 3; tries >= 0; tries--)
            {
                await PurchaseFunctions.CompletePendingAcknowledgeInPurchases();
                Assert.Equal(tries, Assert.Single(Queue()).TimesToRetry);
            }
            Assert.True(StoreStandIn.Purchases.Single(p => p.ProductId == DateRange).IsAcknowledged);
            // A retry made when the count is already 0 removes the entry, leaving the queue empty.
            await PurchaseFunctions.CompletePendingAcknowledgeInPurchases();
            Assert.Empty(Queue());
        }
    }
}
