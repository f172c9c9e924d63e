using System.Collections.Generic;
using System.Linq;
using GameCommon.Model;

namespace GameCommon.Data
{
    // Bonus loot in the listed regions while the festival runs: a chance of an extra jackpot key and
    // a gold bonus (1 + GoldBonusRatio times the gold), as FestivalStageReward does for one stage.
    public class FestivalRegionReward : Festival
    {
        public int[] RegionIds { get; set; }
        public float KeyBonusProbability { get; set; }
        public float GoldBonusRatio { get; set; }

        public FestivalRegionReward()
        {
            RegionIds = new int[0];
        }
    }

    public class FestivalRegionRewardContext
    {
        readonly Dictionary<string, FestivalRegionReward[]> _festivals;

        public FestivalRegionRewardContext(IEnumerable<FestivalRegionReward> festivals = null)
        {
            _festivals = (festivals == null ? null : festivals.ToList()).GetCountryFestivalsTable();
        }

        public FestivalRegionReward[] GetFestivals(TrackableUserContext uc)
        {
            return _festivals[_festivals.GetCountryKey(uc)].Where(f => f.IsActiveNow && f.RegionIds != null).ToArray();
        }

        // The running festival of the region with the best bonus, or null.
        public FestivalRegionReward GetRegionReward(TrackableUserContext uc, int regionId)
        {
            return GetFestivals(uc).Where(f => f.RegionIds.Contains(regionId))
                .OrderByDescending(f => f.KeyBonusProbability).ThenByDescending(f => f.GoldBonusRatio).FirstOrDefault();
        }
    }
}
