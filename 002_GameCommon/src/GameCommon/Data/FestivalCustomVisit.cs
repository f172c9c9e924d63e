using System.Collections.Generic;
using System.Linq;
using GameCommon.Model;

namespace GameCommon.Data
{
    // A special attendance event: the reward of each day in order (the user's progress is
    // FestivalCustomVisitProgress), shown over the festival's own background image.
    public class FestivalCustomVisit : Festival
    {
        public class VisitReward
        {
            public Goods[] Rewards { get; set; }
            // Character rewards turn into the element of the user's first character.
            public bool ConvertToUserElement { get; set; }
            // An image under Event/ shown instead of the first reward.
            public string IconName { get; set; }
        }

        public string ImageUrl { get; set; }
        public VisitReward[] DailyRewards { get; set; }
    }

    public class FestivalCustomVisitContext
    {
        readonly Dictionary<string, FestivalCustomVisit> _festivals;

        public FestivalCustomVisitContext(IEnumerable<FestivalCustomVisit> festivals = null)
        {
            _festivals = (festivals == null ? null : festivals.ToList()).GetCountryFestivalTable();
        }

        public FestivalCustomVisit GetFestival(TrackableUserContext uc)
        {
            var festival = _festivals[_festivals.GetCountryKey(uc)];
            return festival != null && festival.IsActiveNow ? festival : null;
        }
    }
}
