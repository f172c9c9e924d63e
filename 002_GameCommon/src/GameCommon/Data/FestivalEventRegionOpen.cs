using System;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Model;

namespace GameCommon.Data
{
    // Opens an event region (a descent dungeon) while the festival runs, with its ranking rewards:
    // TopRankRewards[i] down to rank TopRankRewardsGrade[i], then RankRewards[i] down to the top
    // RankRewardsGradePercent[i] of the players (as the horde rankings in GameRule).
    public class FestivalEventRegionOpen : Festival
    {
        [Ref(typeof(Region), false)]
        public int RegionId { get; set; }
        public Goods[] TopRankRewards { get; set; }
        public int[] TopRankRewardsGrade { get; set; }
        public Goods[] RankRewards { get; set; }
        public float[] RankRewardsGradePercent { get; set; }

        public FestivalEventRegionOpen()
        {
            TopRankRewards = new Goods[0];
            TopRankRewardsGrade = new int[0];
            RankRewards = new Goods[0];
            RankRewardsGradePercent = new float[0];
        }

        public TimeSpan? GetLeftTimeUntilClose(DateTime now)
        {
            return IsActive(now) ? EndTime - now : null;
        }
    }

    public class FestivalEventRegionOpenContext
    {
        readonly Dictionary<string, FestivalEventRegionOpen[]> _festivals;

        public FestivalEventRegionOpenContext(IEnumerable<FestivalEventRegionOpen> festivals = null)
        {
            _festivals = (festivals == null ? null : festivals.ToList()).GetCountryFestivalsTable();
        }

        // The running event regions, in the order they close.
        public FestivalEventRegionOpen[] GetFestivals(TrackableUserContext uc)
        {
            return _festivals[_festivals.GetCountryKey(uc)].Where(f => f.IsActiveNow).OrderBy(f => f.EndTime).ThenBy(f => f.RegionId).ToArray();
        }

        public FestivalEventRegionOpen GetFestivalRegion(TrackableUserContext uc, int regionId)
        {
            return GetFestivals(uc).LastOrDefault(f => f.RegionId == regionId);
        }

        public bool IsRegionOpen(TrackableUserContext uc, int regionId)
        {
            return GetFestivalRegion(uc, regionId) != null;
        }
    }
}
