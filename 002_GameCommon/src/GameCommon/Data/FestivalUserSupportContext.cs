/*
 * Groups user support festivals into one array per country. Callers can fetch the whole array for
 * a user context's country, or the first entry in it that targets new or returning users. Each
 * lookup resolves the country key first, then scans that country's array.
 */
using System.Collections.Generic;
using GameCommon.Model;
using System.Linq;

namespace GameCommon.Data
{
    public class FestivalUserSupportContext
    {
        private readonly Dictionary<string, FestivalUserSupport[]> _supports;

        public FestivalUserSupportContext(IEnumerable<FestivalUserSupport> festivals = null)
        {
            var festivalList = festivals == null ? null : festivals.ToList();
            _supports = festivalList.GetCountryFestivalsTable();
        }

        public FestivalUserSupport GetFestivalNewUserSupport(TrackableUserContext uc)
        {
            var country = _supports.GetCountryKey(uc);
            // FirstOrDefault gives null when no entry of this type exists; when there are several,
            // the earliest in the array wins.
            return _supports[country].FirstOrDefault( s => s.UserType == FestivalUserSupport.UserSupportType.NewUser );
        }
        
        public FestivalUserSupport GetFestivalReturnUserSupport(TrackableUserContext uc)
        {
            var country = _supports.GetCountryKey(uc);
            return _supports[country].FirstOrDefault( s => s.UserType == FestivalUserSupport.UserSupportType.ReturnUser );
        }

        public FestivalUserSupport[] GetFestivals(TrackableUserContext uc)
        {
            var country = _supports.GetCountryKey(uc);
            return _supports[country];
        }
    }
}
