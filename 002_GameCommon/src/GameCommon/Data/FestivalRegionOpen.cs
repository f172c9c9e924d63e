using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Model;

namespace GameCommon.Data
{
    // Opens a region (a day dungeon out of its days, a guerrilla region) while the festival runs.
    public class FestivalRegionOpen : Festival
    {
        [Ref(typeof(Region), false)]
        public int RegionId { get; set; }

        // The time left until the festival closes, or null when it is not running at that time.
        public TimeSpan? GetLeftTimeUntilClose(DateTime now)
        {
            return IsActive(now) ? EndTime - now : null;
        }
    }

    public class FestivalRegionOpenContext
    {
        readonly Dictionary<string, FestivalRegionOpen[]> _festivals;

        public FestivalRegionOpenContext(IEnumerable<FestivalRegionOpen> festivals = null)
        {
            _festivals = (festivals == null ? null : festivals.ToList()).GetCountryFestivalsTable();
        }

        public FestivalRegionOpen[] GetFestivals(TrackableUserContext uc)
        {
            return _festivals[_festivals.GetCountryKey(uc)].Where(f => f.IsActiveNow).ToArray();
        }

        // The running festival that opens the region, the one that closes last when several do.
        public FestivalRegionOpen GetFestivalRegion(TrackableUserContext uc, int regionId)
        {
            return GetFestivals(uc).Where(f => f.RegionId == regionId).OrderByDescending(f => f.EndTime).FirstOrDefault();
        }

        public bool IsRegionOpen(TrackableUserContext uc, int regionId)
        {
            return GetFestivalRegion(uc, regionId) != null;
        }
    }
}
