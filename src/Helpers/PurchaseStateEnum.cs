/*
 * Purchase states; the Settings purchase defaults all cast NotPurchased to -1.
 */
namespace KinoStats.Helpers
{
    public enum PurchaseStateEnum
    {
        NotPurchased = -1,
        PurchasePending = 0,
        Purchased = 1
    }
}
