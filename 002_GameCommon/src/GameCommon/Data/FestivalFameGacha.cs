/*
 * Holds the normal-type fame gacha festival per country key, built once from the festival list;
 * festivals of other types are filtered out at construction.
 */
using System.Collections.Generic;
using System.Linq;
using GameCommon.Model;

namespace GameCommon.Data
{
    // Raises the chance of the listed characters in the fame gacha while the festival runs
    // (GameRule.FameGachaNormalFestivalProbBias).
    public class FestivalFameGacha : Festival
    {
        public FestivalFameGachaType FestivalType { get; set; }
        public int[] CharacterIds { get; set; }
    }

    public class FestivalFameGachaContext
    {
        readonly Dictionary<string, FestivalFameGacha> _normalFestival;

        public FestivalFameGachaContext(IEnumerable<FestivalFameGacha> festivals = null)
        {
            var festivalList = festivals == null ? null : festivals.ToList();
            _normalFestival = festivalList.GetCountryFestivalTable(f => f.FestivalType == FestivalFameGachaType.Normal);
        }

        public FestivalFameGacha GetNormalFestival(TrackableUserContext uc)
        {
            // Unlike the other contexts, this does not check IsActiveNow, so the returned festival
            // may be outside its time window.
            return _normalFestival[_normalFestival.GetCountryKey(uc)];
        }
    }
}
