/*
 * Holds the shared set of festivals and rebuilds every typed context from it whenever data is set.
 * JSON entries become Festival subclasses by looking up "GameCommon.Data.Festival" plus the
 * entry's "Type" in Festival's own assembly; each context then gets only its own subclass through
 * OfType. SetData replaces the contexts instead of updating them, so code holding an old context
 * keeps the old data. The constructor loads an empty list, so the context properties are set from
 * the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameCommon.Data
{
    // The festivals the server sent (DynData "Festival"), sorted into their contexts. Each festival
    // JSON object names its kind in "Type": "ShopProduct" is a FestivalShopProduct, and so on.
    public class FestivalManager
    {
        public static readonly FestivalManager Instance = new FestivalManager();

        public FestivalShopProductContext ShopProductContext { get; private set; }
        public FestivalShopNoticeContext NoticeContext { get; private set; }
        public FestivalRubyGachaContext RubyGachaContext { get; private set; }
        public FestivalStageRewardContext StageRewardContext { get; private set; }
        public FestivalTeamElementContext TeamElementContext { get; private set; }
        public FestivalUserSupportContext UserSupport { get; private set; }
        public FestivalVisitContext VisitContext { get; private set; }
        public FestivalIncreaseRegionPlayCountContext IncreaseRegionPlayCountContext { get; private set; }
        public FestivalRegionOpenContext RegionOpenContext { get; private set; }
        public FestivalEventRegionOpenContext EventRegionOpenContext { get; private set; }
        public FestivalRegionRewardContext RegionRewardContext { get; private set; }
        public FestivalJackpotBoxContext JackpotBoxContext { get; private set; }
        public FestivalCustomVisitContext CustomVisitContext { get; private set; }
        public FestivalFameGachaContext FameGachaContext { get; private set; }
        public FestivalInviteFriendsContext InviteFriendsContext { get; private set; }
        public FestivalAppQuitPopupContext AppQuitPopupContext { get; private set; }

        public Festival[] Festivals { get; private set; }

        public FestivalManager()
        {
            // Starting from an empty array sets every context before any server data arrives.
            SetData(new Festival[0]);
        }

        public void SetData(JArray array)
        {
            var festivals = new List<Festival>();
            // A null array is read as an empty one.
            foreach (var item in array ?? new JArray())
            {
                // Entries that are not objects, have no "Type", name no type in the assembly or
                // name a type that is not a Festival are skipped without error; "Type":
                // "RegionOpen" resolves to FestivalRegionOpen.
                var obj = item as JObject;
                var kind = obj == null ? null : (string)obj["Type"];
                var type = kind == null ? null : typeof(Festival).Assembly.GetType("GameCommon.Data.Festival" + kind);
                if (type == null || !typeof(Festival).IsAssignableFrom(type))
                    continue;
                // Uses the shared JsonHelper settings. If this throws, no context has been
                // replaced yet, since the replacement happens only in the second overload.
                festivals.Add((Festival)obj.ToObject(type, JsonSerializer.Create(JsonHelper.DeserializerSettings)));
            }
            SetData(festivals);
        }

        public void SetData(IEnumerable<Festival> festivals)
        {
            // One array is made, so each OfType below reads the same snapshot and the input is
            // enumerated once.
            Festivals = festivals.ToArray();
            // A festival whose type matches none of the contexts below is still kept in Festivals.
            ShopProductContext = new FestivalShopProductContext(Festivals.OfType<FestivalShopProduct>());
            NoticeContext = new FestivalShopNoticeContext(Festivals.OfType<FestivalShopNotice>());
            RubyGachaContext = new FestivalRubyGachaContext(Festivals.OfType<FestivalRubyGacha>());
            StageRewardContext = new FestivalStageRewardContext(Festivals.OfType<FestivalStageReward>());
            TeamElementContext = new FestivalTeamElementContext(Festivals.OfType<FestivalTeamElement>());
            UserSupport = new FestivalUserSupportContext(Festivals.OfType<FestivalUserSupport>());
            VisitContext = new FestivalVisitContext(Festivals.OfType<FestivalVisit>());
            IncreaseRegionPlayCountContext = new FestivalIncreaseRegionPlayCountContext(Festivals.OfType<FestivalIncreaseRegionPlayCount>());
            RegionOpenContext = new FestivalRegionOpenContext(Festivals.OfType<FestivalRegionOpen>());
            EventRegionOpenContext = new FestivalEventRegionOpenContext(Festivals.OfType<FestivalEventRegionOpen>());
            RegionRewardContext = new FestivalRegionRewardContext(Festivals.OfType<FestivalRegionReward>());
            JackpotBoxContext = new FestivalJackpotBoxContext(Festivals.OfType<FestivalJackpotBox>());
            CustomVisitContext = new FestivalCustomVisitContext(Festivals.OfType<FestivalCustomVisit>());
            FameGachaContext = new FestivalFameGachaContext(Festivals.OfType<FestivalFameGacha>());
            InviteFriendsContext = new FestivalInviteFriendsContext(Festivals.OfType<FestivalInviteFriends>());
            AppQuitPopupContext = new FestivalAppQuitPopupContext(Festivals.OfType<FestivalAppQuitPopup>());
        }
    }
}
