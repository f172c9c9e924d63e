/*
 * Holds festivals that add daily plays to one region type, and a context that totals the
 * increments of the running ones per country. Validate adds checks for a set region type and a
 * nonzero increment to the base time-window check.
 */
using System.Collections.Generic;
using System.Linq;
using GameCommon.Model;

namespace GameCommon.Data
{
    // Extra daily plays of the regions of one type while the festival runs.
    public class FestivalIncreaseRegionPlayCount : Festival
    {
        public RegionType RegionType { get; set; }
        public byte Increment { get; set; }

        public override IEnumerable<ValidationResult> Validate()
        {
            // The base results come first, so a bad time window is reported along with these.
            foreach (var v in base.Validate()) yield return v;

            if (RegionType == RegionType.None)
                yield return ValidateSingle("RegionType is required.", "RegionType");
            if (Increment == 0)
                yield return ValidateSingle("Increment must be positive.", "Increment");
        }
    }

    public class FestivalIncreaseRegionPlayCountContext
    {
        readonly Dictionary<string, FestivalIncreaseRegionPlayCount[]> _festivals;

        public FestivalIncreaseRegionPlayCountContext(IEnumerable<FestivalIncreaseRegionPlayCount> festivals = null)
        {
            var festivalList = festivals == null ? null : festivals.ToList();
            _festivals = festivalList.GetCountryFestivalsTable();
        }

        public byte GetRegionPlayCountIncrement(TrackableUserContext uc, RegionType regionType)
        {
            var country = _festivals.GetCountryKey(uc);
            // Increments of all running festivals for the type add up: festivals of 2 and 3 give
            // 5. The sum is an int and the cast keeps its low 8 bits, so a total of 300 comes back
            // as 44.
            return (byte)_festivals[country].Where(f => f.RegionType == regionType && f.IsActiveNow).Sum(f => f.Increment);
        }

        public FestivalIncreaseRegionPlayCount[] GetFestivals(TrackableUserContext uc)
        {
            var country = _festivals.GetCountryKey(uc);
            // Returns every festival of the country, running or not, unlike the total above.
            return _festivals[country];
        }
    }
}
