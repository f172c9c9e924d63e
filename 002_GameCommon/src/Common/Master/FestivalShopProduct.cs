/*
 * Defines shop-product festivals and combines their effects per product and country. Each
 * FestivalShopProduct names a shop product, and the product's FestivalType decides which single
 * effect field the festival may set. The effect fields are daily free count, discount rate,
 * first-order bonus rewards or medal characters. FestivalShopProductContext builds per-country
 * arrays once at construction. Each getter then resolves the user's country key, filters that
 * array by product id, and merges every matching festival.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using GameCommon.Model;
using TemplateTable;

namespace GameCommon.Data
{
    public class FestivalShopProduct : Festival
    {
        public int ProductId { get; set; }

        public int DailyFreeCount { get; set; }

        public double DiscountRate { get; set; }

        public Goods[] FirstOrderBonusRewards { get; set; }

        public Goods[] MedalCharacters { get; set; }

        /// <summary>
        /// Looked up in the shop product table on each access, and kept out of JSON by JsonIgnore.
        /// </summary>
        [JsonIgnore]
        public ShopProduct Product
        {
            get { return ShopProduct.Table.TryGet(this.ProductId); }
        }

        /// <summary>
        /// After the base results, a missing product yields one error and stops, so no type checks
        /// run against a null product. Otherwise the product's FestivalType requires its own field
        /// to be set, and every other field to be left unset. For array fields, any non-null array
        /// counts as set, even an empty one. An unlisted FestivalType yields one product error.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate()
        {
            foreach (var result in base.Validate())
            {
                yield return result;
            }

            var product = ShopProduct.Table.TryGet(this.ProductId);
            if (product == null)
            {
                yield return new ValidationResult { ErrorMessage = "존재하지 않는 상품입니다.", PropertyNames = new[] { "ProductId" } };
                yield break;
            }

            // This type requires DailyFreeCount to be non-zero. Here DiscountRate is rejected only
            // when above zero.
            if (product.FestivalType == ShopProductFestivalType.DailyFreeCount)
            {
                string inputErrorMessage = "일일 무료 횟수 입력만 가능한 상품입니다.";
                string dailyFreeCnt = "일일 무료 횟수를 입력해 주세요.";

                if (this.DiscountRate > 0)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.DiscountRate));
                }

                if (this.FirstOrderBonusRewards != null)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.FirstOrderBonusRewards));
                }

                if (this.MedalCharacters != null)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.MedalCharacters));
                }

                if (this.DailyFreeCount == 0)
                {
                    yield return this.ValidateSingle(dailyFreeCnt, nameof(this.DailyFreeCount));
                }
            }
            else if (product.FestivalType == ShopProductFestivalType.DiscountRate)
            {
                string inputErrorMessage = "할인율 입력만 가능한 상품입니다.";
                string discountRate = "할인율을 입력해 주세요.";

                if (this.FirstOrderBonusRewards != null)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.FirstOrderBonusRewards));
                }

                if (this.MedalCharacters != null)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.MedalCharacters));
                }

                if (this.DailyFreeCount > 0)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.DailyFreeCount));
                }

                if (this.DiscountRate <= 0)
                {
                    yield return this.ValidateSingle(discountRate, nameof(this.DiscountRate));
                }
            }
            else if (product.FestivalType == ShopProductFestivalType.FirstOrderBonus)
            {
                string inputErrorMessage = "최초 구매 상품 입력만 가능한 상품입니다.";
                string firstOrderReward = "최초 구매 상품을 입력해 주세요.";

                if (this.DiscountRate > 0)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.DiscountRate));
                }

                if (this.MedalCharacters != null)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.MedalCharacters));
                }

                if (this.DailyFreeCount > 0)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.DailyFreeCount));
                }

                if(this.FirstOrderBonusRewards == null || this.FirstOrderBonusRewards.Length == 0)
                {
                    yield return this.ValidateSingle(firstOrderReward, nameof(this.FirstOrderBonusRewards));
                }
            }
            else if (product.FestivalType == ShopProductFestivalType.MedalCharacter)
            {
                string inputErrorMessage = "메달샵 상품만 가능한 상품입니다.";
                string medalShop = "메달샵 상품을 입력해 주세요.";

                if (this.DiscountRate > 0)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.DiscountRate));
                }

                if (this.FirstOrderBonusRewards != null)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.FirstOrderBonusRewards));
                }

                if (this.DailyFreeCount > 0)
                {
                    yield return this.ValidateSingle(inputErrorMessage, nameof(this.DailyFreeCount));
                }

                if(this.MedalCharacters == null || this.MedalCharacters.Length == 0)
                {
                    yield return this.ValidateSingle(medalShop, nameof(this.MedalCharacters));
                }
            }
            else
            {
                yield return new ValidationResult { ErrorMessage = "잘못된 상품입니다.", PropertyNames = new[] { "ProductId" } };
            }
        }
    }

    public class FestivalShopProductContext
    {
        readonly Dictionary<string, FestivalShopProduct[]> _products;

        public FestivalShopProductContext(IEnumerable<FestivalShopProduct> festivals = null)
        {
            var festivalList = festivals == null ? null : festivals.ToList();
            this._products = CountryExtension.GetCountryFestivalsTable<FestivalShopProduct>(festivalList);
        }

        /// <summary>
        /// Multiple discounts on one product compound rather than add. Rates 0.1 and 0.2 give a
        /// remaining price fraction of 0.9 × 0.8 = 0.72, so the result is 0.28. With no
        /// positive-rate festival the result is 0.
        /// </summary>
        public double GetDiscountRate(TrackableUserContext uc, int productId)
        {
            var key = this._products.GetCountryKey(uc);
            if (!this._products[key].Any(p => p.ProductId == productId && p.DiscountRate > 0))
            {
                return 0;
            }

            var total = 1.0;
            foreach (FestivalShopProduct target in this._products[key].Where(p => p.ProductId == productId && p.DiscountRate > 0))
            {
                total *= (1 - target.DiscountRate);
            }

            return (1 - total);
        }

        /// <summary>
        /// Adds up the counts of all matching festivals, for example 2 and 3 give 5. With no match
        /// the sum is 0.
        /// </summary>
        public int GetDailyFreeCount(TrackableUserContext uc, int productId)
        {
            var key = this._products.GetCountryKey(uc);
            return this._products[key].Where(p => p.ProductId == productId && p.DailyFreeCount > 0).Sum(p => p.DailyFreeCount);
        }

        /// <summary>
        /// Only festivals that started strictly after the user's last purchase count, so a purchase
        /// made after a festival began removes that festival's bonus. For example, a festival
        /// starting at hour 10 is skipped for a last purchase at hour 12 and included for one at
        /// hour 5. The rewards of all qualifying festivals are joined into one array.
        /// </summary>
        public Goods[] GetFirstOrderBonusRewards(TrackableUserContext uc, int productId, DateTime lastPurchasedTime)
        {
            var key = this._products.GetCountryKey(uc);
            return this._products[key].Where(p => p.ProductId == productId &&
                p.FirstOrderBonusRewards != null && p.StartTime > lastPurchasedTime).SelectMany(p => p.FirstOrderBonusRewards).ToArray();
        }

        /// <summary>
        /// Joins the MedalCharacters of every matching festival into one array, which is empty when
        /// none match.
        /// </summary>
        public Goods[] GetMedalCharacters(TrackableUserContext uc, int productId)
        {
            var key = this._products.GetCountryKey(uc);
            return this._products[key].Where(p => p.ProductId == productId && p.MedalCharacters != null).SelectMany(p => p.MedalCharacters).ToArray();
        }

        /// <summary>
        /// Returns the stored per-country array itself, not a copy.
        /// </summary>
        public FestivalShopProduct[] GetFestivals(TrackableUserContext uc)
        {
            var key = this._products.GetCountryKey(uc);
            return this._products[key];
        }
    }
}
