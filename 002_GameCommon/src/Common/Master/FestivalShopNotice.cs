/*
 * Holds sale-stand notices (images shown for a product) and chooses one for a user's country.
 * FestivalShopNotice adds to the base Festival checks its own rules on stand type, image and
 * weight, and a market filter. FestivalShopNoticeContext groups all notices into arrays per
 * country key once, at construction. Lookups then filter that country's array by SaleStandType and
 * make a weighted random pick among the matches.
 */
using System.Collections.Generic;
using System.Linq;

using GameCommon.Model;
using TemplateTable;

namespace GameCommon.Data
{
    public class FestivalShopNotice : Festival
    {
        public SaleStandType SaleStandType { get; set; }

        public string ImageUrl { get; set; }

        public int ProductId { get; set; }

        public int VisibleWeight { get; set; }

        public string BannerImageUrl { get; set; } public string PopupImageUrl { get; set; } public string PopupImageLink { get; set; } public MarketType[] Markets { get; set; }
        /// <summary>
        /// A null or empty Markets array means the notice may show in every market. Otherwise the
        /// given market must be listed.
        /// </summary>
        public bool CanShowMarket(MarketType market) { return Markets == null || Markets.Length == 0 || Markets.Contains(market); }
        /// <summary>
        /// Yields the base results, then up to three errors: an unset SaleStandType (None), a
        /// missing ImageUrl, and a negative VisibleWeight. Zero weight is allowed; such a notice is
        /// never picked at random.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate()
        {
            foreach (var value in base.Validate())
            {
                yield return value;
            }

            if (this.SaleStandType == SaleStandType.None)
            {
                yield return new ValidationResult { ErrorMessage = "SaleStandType을 입력해주세요.", PropertyNames = new[] { "Type" } };
            }

            if (string.IsNullOrEmpty(this.ImageUrl))
            {
                yield return new ValidationResult { ErrorMessage = "이미지 URL을 입력해 주세요.", PropertyNames = new[] { "ImageUrl" } };
            }

            if (this.VisibleWeight < 0)
            {
                yield return new ValidationResult { ErrorMessage = "노출빈도는 0이상이어야 합니다.", PropertyNames = new[] { "VisibleWeight" } };
            }
        }
    }

    public class FestivalShopNoticeContext
    {
        readonly Dictionary<string, FestivalShopNotice[]> _notices;

        public FestivalShopNoticeContext(IEnumerable<FestivalShopNotice> festivals = null)
        {
            var festivalList = festivals == null ? null : festivals.ToList();
            this._notices = CountryExtension.GetCountryFestivalsTable<FestivalShopNotice>(festivalList);
        }

        /// <summary>
        /// Returns null when the country has no notice of this type, or when every matching weight
        /// is zero.
        /// </summary>
        public FestivalShopNotice GetSaleStandImageUrl(TrackableUserContext uc, SaleStandType type)
        {
            var key = this._notices.GetCountryKey(uc);
            var typeNotices = this._notices[key].Where(n => n.SaleStandType == type).ToList();

            if (typeNotices.Count == 0)
            {
                return null;
            }

            if (typeNotices.All(p => p.VisibleWeight == 0))
            {
                return null;
            }

            // Weighted pick. For example, with weights 3, 0 and 1 the sum is 4 and Next returns 0
            // to 3. The values 0 to 2 fall below the running sum 3 and pick the first notice. The
            // value 3 passes the zero-weight notice, whose running sum stays 3, and picks the
            // third.
            var random = new System.Random();
            var weight = random.Next(0, typeNotices.Sum(p => p.VisibleWeight));
            var visibleWeight = 0;
            foreach (FestivalShopNotice notice in typeNotices)
            {
                visibleWeight += notice.VisibleWeight;
                if (weight < visibleWeight)
                {
                    return notice;
                }
            }

            // When all weights are non-negative, the drawn value is below the full sum, so the
            // loop returns before reaching this line.
            return null;
        }

        /// <summary>
        /// Returns the stored array itself, so any change a caller makes to it also changes the
        /// table.
        /// </summary>
        public FestivalShopNotice[] GetFestivals(TrackableUserContext uc)
        {
            var key = this._notices.GetCountryKey(uc);
            return this._notices[key];
        }
    }
}
