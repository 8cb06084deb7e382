// Stand-in for Plugin.InAppBilling, on the stand-in Android host: an in-memory store with the app's
// three products and the purchases made, none unless a test adds one or lets a payment through.
// A purchase asked for without that ends as a user who closes the payment sheet unpaid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Android.Host;

namespace Plugin.InAppBilling
{
    public enum ItemType { InAppPurchase }
    public enum PurchaseState { Purchased, PaymentPending }

    public enum PurchaseError
    {
        GeneralError, UserCancelled, AppStoreUnavailable, BillingUnavailable, PaymentInvalid,
        PaymentNotAllowed, ItemUnavailable, DeveloperError, AlreadyOwned
    }

    public class InAppBillingPurchaseException(PurchaseError error, string message = null)
        : Exception(message ?? "Billing error: " + error)
    {
        public PurchaseError PurchaseError => error;
    }

    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string LocalizedPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
        public string PurchaseToken { get; set; }
        public bool IsAcknowledged { get; set; }
        public DateTime TransactionDateUtc { get; set; }

        internal InAppBillingPurchase Copy() => (InAppBillingPurchase)MemberwiseClone();
    }

    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new StoreStandIn.Store();
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase);
        Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
    }

    // The store's state, and the calls tests use to set it.
    public static class StoreStandIn
    {
        static readonly object gate = new object();
        static readonly InAppBillingProduct[] catalogue =
        {
            new InAppBillingProduct { ProductId = "purchase_ad_removal", Name = "Αφαίρεση διαφημίσεων", LocalizedPrice = "1,99 €" },
            new InAppBillingProduct { ProductId = "purchase_date_range_extend", Name = "Αναζήτηση σε εύρος ημερομηνιών", LocalizedPrice = "2,99 €" },
            new InAppBillingProduct { ProductId = "purchase_odd_even_notification", Name = "Ειδοποιήσεις μονών/ζυγών", LocalizedPrice = "2,49 €" },
        };
        static readonly List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();
        static PurchaseState? nextPayment;
        static int failAcknowledgements;

        public static int Acknowledgements { get; private set; }

        public static InAppBillingPurchase AddPurchase(string productId, PurchaseState state, bool acknowledged = false)
        {
            lock (gate)
            {
                var purchase = NewPurchase(productId, state);
                purchase.IsAcknowledged = acknowledged;
                purchases.Add(purchase);
                return purchase.Copy();
            }
        }

        // The next payment goes through, paid or (as a cash payment not yet made) pending.
        public static void LetNextPaymentThrough(PurchaseState state = PurchaseState.Purchased) { lock (gate) nextPayment = state; }
        // A pending payment that the buyer completes later.
        public static void CompletePayment(string productId)
        {
            lock (gate)
                foreach (var p in purchases.Where(p => p.ProductId == productId && p.State == PurchaseState.PaymentPending))
                    p.State = PurchaseState.Purchased;
        }
        public static void FailNextAcknowledge(int times = 1) { lock (gate) failAcknowledgements = times; }

        public static IReadOnlyList<InAppBillingPurchase> Purchases { get { lock (gate) return purchases.Select(p => p.Copy()).ToList(); } }

        public static void Reset()
        {
            lock (gate)
            {
                purchases.Clear();
                nextPayment = null;
                failAcknowledgements = 0;
                Acknowledgements = 0;
            }
        }

        static InAppBillingPurchase NewPurchase(string productId, PurchaseState state) => new InAppBillingPurchase
        {
            Id = "GPA." + Guid.NewGuid().ToString("N")[..16],
            ProductId = productId,
            State = state,
            PurchaseToken = Guid.NewGuid().ToString("N"),
            TransactionDateUtc = DateTime.UtcNow,
        };

        internal class Store : IInAppBilling
        {
            // The store is reached over the network.
            public Task<bool> ConnectAsync(bool enablePendingPurchases) => Task.FromResult(!DeviceSettings.Offline);
            public Task DisconnectAsync() => Task.CompletedTask;

            public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
                Task.FromResult<IEnumerable<InAppBillingProduct>>(catalogue.Where(p => productIds.Contains(p.ProductId))
                    .Select(p => new InAppBillingProduct { ProductId = p.ProductId, Name = p.Name, LocalizedPrice = p.LocalizedPrice }).ToList());

            public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
            {
                lock (gate) return Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases.Select(p => p.Copy()).ToList());
            }

            public async Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase)
            {
                InAppBillingPurchase purchase;
                lock (gate)
                {
                    if (!catalogue.Any(p => p.ProductId == productId))
                        throw new InAppBillingPurchaseException(PurchaseError.ItemUnavailable);
                    if (purchases.Any(p => p.ProductId == productId && p.State == PurchaseState.Purchased))
                        throw new InAppBillingPurchaseException(PurchaseError.AlreadyOwned);
                    var paid = nextPayment;
                    nextPayment = null;
                    Screen.Record("store", "payment sheet for " + productId + (paid == PurchaseState.Purchased ? ": paid" : paid == PurchaseState.PaymentPending ? ": payment pending" : ": closed unpaid"));
                    if (paid == null)
                        throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);
                    purchase = NewPurchase(productId, paid.Value);
                }
                if (verifyPurchase != null)
                {
                    // Unlike the real store, each purchase starts unacknowledged, and only the
                    // shown fields go into the signed data.
                    var signedData = $"{{\"orderId\":\"{purchase.Id}\",\"productId\":\"{productId}\",\"purchaseState\":{(purchase.State == PurchaseState.Purchased ? 0 : 4)},\"purchaseToken\":\"{purchase.PurchaseToken}\"}}";
                    // The signature is a plain SHA-256 hash of the data, Base64-encoded. It is not
                    // a signature made with the app's Google Play key, as the real store gives, so
                    // a verifier that checks it against that public key turns the purchase down
                    // here.
                    var signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(signedData)));
                    if (!await verifyPurchase.VerifyPurchase(signedData, signature, productId, purchase.Id).ConfigureAwait(false))
                        throw new InAppBillingPurchaseException(PurchaseError.GeneralError, "Purchase verification failed");
                }
                lock (gate) purchases.Add(purchase);
                return purchase.Copy();
            }

            // A pending purchase can't be acknowledged.
            public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
            {
                lock (gate)
                {
                    var purchase = purchases.FirstOrDefault(p => p.PurchaseToken == purchaseToken);
                    if (failAcknowledgements > 0 || purchase == null || purchase.State != PurchaseState.Purchased)
                    {
                        if (failAcknowledgements > 0) failAcknowledgements--;
                        return Task.FromResult(false);
                    }
                    purchase.IsAcknowledged = true;
                    Acknowledgements++;
                    return Task.FromResult(true);
                }
            }
        }
    }
}
