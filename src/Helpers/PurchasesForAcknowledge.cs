/*
 * Pairs one queued purchase with its remaining retries, serialized to Preferences as JSON.
 */
using Plugin.InAppBilling;

namespace KinoStats.Helpers
{
    public class PurchasesForAcknowledge
    {
        public InAppBillingPurchase Purchase { get; set; }
        public int TimesToRetry { get; set; }
    }
}
