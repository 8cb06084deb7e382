using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace KinoStats.Helpers
{
    /// <summary>
    /// Purchase verification handed to the billing plugin; the app has no server of its own to
    /// check the signed data against, so each purchase the store reports is accepted.
    /// </summary>
    public class InAppBillingVerify : IInAppBillingVerifyPurchase
    {
        public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            return Task.FromResult(true);
        }
    }
}
