/*
 * Each method forwards to the same-named check on TrackableUserContext, passing the product
 * itself, so both ways of calling always give the same result; the product isn't examined here.
 */
using System;
using GameCommon.Data;

namespace GameCommon.Model
{
    // The user's purchase checks (UserExtensions) asked from the product's side.
    public static class ShopProductUserExtensions
    {
        public static bool CanPurchaseProduct(this ShopProduct product, TrackableUserContext uc)
        {
            return uc.CanPurchaseProduct(product);
        }

        public static bool HasProduct(this ShopProduct product, TrackableUserContext uc)
        {
            return uc.HasProduct(product);
        }

        public static DateTime GetProductBuyTime(this ShopProduct product, TrackableUserContext uc)
        {
            return uc.GetProductBuyTime(product);
        }
    }
}
