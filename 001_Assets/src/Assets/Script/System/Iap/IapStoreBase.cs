using System.Collections;
using System.Collections.Generic;

// The platform store that InAppPurchaseManager sells cash products through: it loads the store's products, runs a
// payment and consumes a purchase once the game server has given its goods.
public abstract class IapStoreBase
{
    public abstract bool IsConnected { get; }
    public abstract bool HasProducts { get; }
    public abstract bool IsPurchasing { get; }
    public abstract bool HasUnfinishedPurchases { get; }
    public abstract IEnumerable<InAppPurchaseTemplate> UnfinishedPurchases { get; }

    public abstract IEnumerator ProcessLoadStore();
    public abstract bool IsOnSale(int productId);
    public abstract string GetStoreProductPrice(int productId);
    public abstract IEnumerator ProcessPurchase(int productId, long tid, IapBillingResult result);
    public abstract void CancelPurchase();
    public abstract IEnumerator ProcessConsume(InAppPurchaseTemplate purchase);
    public abstract void CancelResumePurchases(List<int> productIds);
}
