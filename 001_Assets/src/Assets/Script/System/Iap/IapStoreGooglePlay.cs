/*
 * ProcessLoadStore only marks the store connected, and the product queries read the ShopProduct
 * table afresh on each call, so they follow whatever the table holds at the time. ProcessPurchase
 * keeps IsPurchasing set for one frame and then writes its outcome into the caller's
 * IapBillingResult. A paid purchase stays in the unfinished list until ProcessConsume or
 * CancelResumePurchases takes it out.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;

// Google Play billing, a plain stand-in: the store connects and offers the cash products of the ShopProduct table,
// but a payment answers "not paid" unless a test sets PaymentSucceeds, in which case it returns a purchase of the
// product for the server to check.
public class IapStoreGooglePlay : IapStoreBase
{
    /// <summary>
    /// The result code for a payment that fails; a successful payment reports 0 instead.
    /// </summary>
    public const int NotPaidCode = -1;

    /// <summary>
    /// Static, so it applies to every instance; it starts false, so every purchase fails until it
    /// is set.
    /// </summary>
    public static bool PaymentSucceeds;

    private bool _isConnected;
    private bool _isPurchasing;
    /// <summary>
    /// Purchases that have been paid but not yet consumed.
    /// </summary>
    private readonly List<InAppPurchaseTemplate> _unfinished = new List<InAppPurchaseTemplate>();

    public override bool IsConnected
    {
        get { return _isConnected; }
    }

    public override bool HasProducts
    {
        get { return CashProducts().Any(); }
    }

    public override bool IsPurchasing
    {
        get { return _isPurchasing; }
    }

    public override bool HasUnfinishedPurchases
    {
        get { return _unfinished.Count > 0; }
    }

    public override IEnumerable<InAppPurchaseTemplate> UnfinishedPurchases
    {
        // ToList hands out a snapshot, so a caller can consume purchases while it walks the
        // result.
        get { return _unfinished.ToList(); }
    }

    public override IEnumerator ProcessLoadStore()
    {
        _isConnected = true;
        yield break;
    }

    public override bool IsOnSale(int productId)
    {
        return CashProducts().Any(p => p.Id == productId);
    }

    public override string GetStoreProductPrice(int productId)
    {
        var product = CashProducts().FirstOrDefault(p => p.Id == productId);
        // The price uses thousands grouping, so 12000 becomes "12,000" under a culture that groups
        // with commas; an id that is not a cash product gives an empty string.
        return product != null ? string.Format("{0:#,##0}", product.Price) : string.Empty;
    }

    public override IEnumerator ProcessPurchase(int productId, long tid, IapBillingResult result)
    {
        _isPurchasing = true;
        // Waits one frame, which is the only span during which IsPurchasing reads true.
        yield return null;
        _isPurchasing = false;

        var product = CashProducts().FirstOrDefault(p => p.Id == productId);
        // A product id that is unknown or not sold for cash fails in the same way as an unpaid
        // payment.
        if (!PaymentSucceeds || product == null)
        {
            result.Response = new IapResponse { Code = NotPaidCode, Message = "not paid" };
            yield break;
        }

        // The tid fills two fields: it is the transaction id and, as text, the receipt key.
        var purchase = new InAppPurchaseTemplate
        {
            ProductId = productId,
            Tid = tid,
            Price = product.Price.ToString(),
            PriceCurrencyCode = "KRW",
            ReceiptKey = tid.ToString(),
            StoreProductId = productId.ToString(),
            IsResumable = true,
            Date = System.DateTime.UtcNow.ToString("o"),
        };
        _unfinished.Add(purchase);
        result.Purchase = purchase;
        result.Response = new IapResponse { Code = 0 };
    }

    public override void CancelPurchase()
    {
        _isPurchasing = false;
    }

    public override IEnumerator ProcessConsume(InAppPurchaseTemplate purchase)
    {
        _unfinished.Remove(purchase);
        yield break;
    }

    public override void CancelResumePurchases(List<int> productIds)
    {
        // Removes every unfinished purchase whose product is in the list; ids with no purchase
        // have no effect.
        _unfinished.RemoveAll(p => productIds.Contains(p.ProductId));
    }

    private static IEnumerable<ShopProduct> CashProducts()
    {
        // A table that is not loaded yet yields no products rather than throwing.
        return ShopProduct.Table == null
            ? Enumerable.Empty<ShopProduct>()
            : ShopProduct.Table.Values.Where(p => p.PaymentOption == ShopProductPaymentOption.Cash);
    }
}
