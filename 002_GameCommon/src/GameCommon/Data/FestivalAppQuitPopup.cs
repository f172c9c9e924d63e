using System.Collections.Generic;
using System.Linq;
using GameCommon.Model;

namespace GameCommon.Data
{
    // Banners shown on the quit dialog while the festival runs (one picked at random); "%LANG%" in
    // the urls stands for the language key.
    public class FestivalAppQuitPopup : Festival
    {
        public class Item
        {
            public string ImageUrl { get; set; }
            public string LinkUrl { get; set; }
        }

        public Item[] Items { get; set; }
    }

    public class FestivalAppQuitPopupContext
    {
        readonly Dictionary<string, FestivalAppQuitPopup> _festivals;

        public FestivalAppQuitPopupContext(IEnumerable<FestivalAppQuitPopup> festivals = null)
        {
            _festivals = (festivals == null ? null : festivals.ToList()).GetCountryFestivalTable();
        }

        public FestivalAppQuitPopup GetFestival(TrackableUserContext uc)
        {
            var festival = _festivals[_festivals.GetCountryKey(uc)];
            return festival != null && festival.IsActiveNow ? festival : null;
        }
    }
}
