using System.Collections.Generic;
using System.Linq;

namespace GameCommon.Data
{
    // The jackpot boxes sold by the shop products of one type: each box holds TotalItemCount items,
    // drawn from the jackpot and normal items; drawing a jackpot item resets the box.
    public class FestivalJackpotBox : Festival
    {
        public ShopProductType ShopProductType { get; set; }
        public RewardItem[] JackpotItems { get; set; }
        public RewardItem[] NormalItems { get; set; }
        public int TotalItemCount { get; set; }

        public FestivalJackpotBox()
        {
            JackpotItems = new RewardItem[0];
            NormalItems = new RewardItem[0];
        }
    }

    public class FestivalJackpotBoxContext
    {
        readonly Dictionary<string, FestivalJackpotBox[]> _festivals;

        public FestivalJackpotBoxContext(IEnumerable<FestivalJackpotBox> festivals = null)
        {
            _festivals = (festivals == null ? null : festivals.ToList()).GetCountryFestivalsTable();
        }

        // The running box of the product type in the country (the register country of the user).
        public FestivalJackpotBox GetFestivalJackpotBox(string country, ShopProductType type)
        {
            return _festivals[_festivals.GetCountryKey(country)].Where(f => f.ShopProductType == type && f.IsActiveNow)
                .OrderByDescending(f => f.StartTime).FirstOrDefault();
        }
    }
}
