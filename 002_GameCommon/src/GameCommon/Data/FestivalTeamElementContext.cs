/*
 * Keeps one team element festival per country, built once from the given list. Returns the entry
 * for the country that GetCountryKey resolves from a user context.
 */
using System.Collections.Generic;
using GameCommon.Model;
using System.Linq;

namespace GameCommon.Data
{
    public class FestivalTeamElementContext
    {
        private readonly Dictionary<string, FestivalTeamElement> _festivals;

        public FestivalTeamElementContext(IEnumerable<FestivalTeamElement> festivals = null)
        {
            var festivalList = festivals == null ? null : festivals.ToList();
            _festivals = festivalList.GetCountryFestivalTable();
        }

        public FestivalTeamElement GetFestival(TrackableUserContext uc)
        {
            var country = _festivals.GetCountryKey(uc);
            return _festivals[country];
        }
    }
}
