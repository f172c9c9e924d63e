/*
 * Holds one shop product row and works out per-user values from it. ByVip picks a VIP-level entry
 * from an optional array or falls back to the plain field. GetPrice applies the purchase index,
 * the daily first price, the repurchase discount and the VIP discount in that order.
 * GetPackageItems asks the festival manager for the items of medal character products. The table
 * class lists a stand's products on sale in display order.
 */
using System;
using System.Linq;
using GameCommon.Model;
using Newtonsoft.Json;
using TemplateTable;

namespace GameCommon.Data
{
    // A shop product row. Values, quotas and prices may vary by VIP level (Vip* arrays, indexed by
    // the level, the last entry standing for higher levels); Prices by purchase index.
    public class ShopProduct
    {
        [EidCategory(EidHelper.Category.ShopProduct)]
        public int Id;
        public string Name;
        public string ShopName;
        public string Description;
        public string SubDescription;
        public string DetailDescription;
        public string DiscountDescription;
        public string IconTextureName;
        public ShopProductType Type;
        public ShopProductPaymentOption PaymentOption;
        public ShopProductFestivalType FestivalType;
        public SaleStandType SaleStand;
        public byte PurchaseId;
        public int Value;
        public int[] VipValues;
        public Goods[] PackageItems;
        public int Price;
        public int[] Prices;
        public int OriginalPrice;
        public int DailyFirstPrice;
        public float? RepurchaseDiscountRate;
        public float[] VipDiscountRates;
        public int Quota;
        public int[] VipQuotas;
        public int MonthlyQuota;
        public int[] VipMonthlyQuotas;
        public int PurchaseCoolTimeDays;
        public int PurchaseServiceDays;
        [Ref(typeof(ShopProduct), false)]
        public int RequiredPrePurchaseProductId;
        public int BuyCountLimitAtOneTime;
        public int VipPoint;
        public short VipLevel;
        // The product's place on its sale stand, and whether the stand offers it at all.
        public int StandOrder;
        /// <summary>
        /// The initializer keeps a product on sale when its JSON row leaves OnSale out.
        /// </summary>
        public bool OnSale = true;
        // The row the product refers to (a gacha product's character class, ...), 0 for none.
        public int ReferenceId;

        public static ShopProductTable Table;

        /// <summary>
        /// The level is clamped into the array: with VipQuotas [1, 2, 3], level 5 reads 3 and level
        /// -1 reads 1. A null or empty array gives the scalar value.
        /// </summary>
        static T ByVip<T>(T[] values, T value, int vipLevel)
        {
            if (values == null || values.Length == 0)
                return value;
            return values[Math.Max(0, Math.Min(vipLevel, values.Length - 1))];
        }

        public int GetValue(int vipLevel)
        {
            return ByVip(VipValues, Value, vipLevel);
        }

        public int GetQuota(int vipLevel)
        {
            return ByVip(VipQuotas, Quota, vipLevel);
        }

        public int GetMonthlyQuota(int vipLevel)
        {
            return ByVip(VipMonthlyQuotas, MonthlyQuota, vipLevel);
        }

        public int GetPrice(int vipLevel, bool isDailyFirstPurchase, bool isRepurchaseDiscount, int index = 0)
        {
            // Prices picks by purchase index, clamped the same way: with Prices [100, 200], index
            // 3 costs 200.
            var price = Prices != null && Prices.Length > 0 ? Prices[Math.Max(0, Math.Min(index, Prices.Length - 1))] : Price;
            // The daily first price replaces only the first purchase's price.
            if (isDailyFirstPurchase && index == 0 && DailyFirstPrice > 0)
                price = DailyFirstPrice;
            // Each discount truncates toward zero: a price of 200 with a repurchase rate of 0.25
            // becomes 150, and a VIP rate of 0.5 then gives 75. With no VIP rates the discount is
            // 0.
            if (isRepurchaseDiscount && RepurchaseDiscountRate.HasValue)
                price = (int)(price * (1.0 - RepurchaseDiscountRate.Value));
            var vipDiscount = ByVip(VipDiscountRates, 0f, vipLevel);
            return (int)(price * (1.0 - vipDiscount));
        }

        // A medal character product sells the characters of the user's running festival.
        public Goods[] GetPackageItems(TrackableUserContext uc)
        {
            if (Type == ShopProductType.MedalCharacter)
                return FestivalManager.Instance.ShopProductContext.GetMedalCharacters(uc, Id);
            // Other types return their fixed items, or an empty array when none are set.
            return PackageItems ?? new Goods[0];
        }

        public bool IsGacha()
        {
            switch (Type)
            {
                case ShopProductType.RubyGacha:
                case ShopProductType.FameGacha:
                case ShopProductType.GachaMedal:
                case ShopProductType.FameGachaDiscount:
                    return true;
                default:
                    return false;
            }
        }

        public string GetDescription() { return Description ?? string.Empty; }
        public string GetSubDescription() { return SubDescription ?? string.Empty; }
        public string GetDetailDescription() { return DetailDescription ?? string.Empty; }
        public string GetDiscountDescription() { return DiscountDescription ?? string.Empty; }

        public string GetProductIconTextureName()
        {
            // Without a set name the icon is "ShopIcon/" plus the id, e.g. "ShopIcon/42" for id
            // 42.
            return IconTextureName ?? "ShopIcon/" + Id;
        }

        public string GetPriceIconSpriteName()
        {
            // Uses the payment option's enum name, so renaming an enum member changes the sprite
            // looked up.
            return "Icon_" + PaymentOption;
        }
    }

    public class ShopProductTable : TemplateTable<int, ShopProduct>
    {
        // The products the stand offers, in their stand order.
        public ShopProduct[] GetAvailableProducts(SaleStandType saleStand)
        {
            // Products with equal StandOrder are ordered by Id, so the order stays the same across
            // calls.
            return Values.Where(p => p.SaleStand == saleStand && p.OnSale).OrderBy(p => p.StandOrder).ThenBy(p => p.Id).ToArray();
        }
    }
}
