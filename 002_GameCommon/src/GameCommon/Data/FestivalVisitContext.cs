/*
 * Keeps one visit festival per country, built once from the given list. Returns the festival for
 * the country that GetCountryKey resolves from a user context.
 */
using System.Collections.Generic;
using GameCommon.Model;
using System.Linq;

namespace GameCommon.Data
{
    public class FestivalVisitContext
    {
        private readonly Dictionary<string, FestivalVisit> _festivals;

        public FestivalVisitContext(IEnumerable<FestivalVisit> festivals = null)
        {
            var festivalList = festivals == null ? null : festivals.ToList();
            _festivals = festivalList.GetCountryFestivalTable();
        }

        public FestivalVisit GetFestival(TrackableUserContext uc)
        {
            var country = _festivals.GetCountryKey(uc);
            return _festivals[country];
        }
    }
}
