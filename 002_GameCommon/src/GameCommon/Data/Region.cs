using System;
using System.Linq;
using Core.Utility;
using GameCommon.Model;
using Newtonsoft.Json;
using TemplateTable;

namespace GameCommon.Data
{
    // A region row: a group of stages whose ids share the region id's leading digits.
    public class Region
    {
        [EidCategory(EidHelper.Category.Region)]
        public int Id;
        public string Name;
        public RegionType Type;
        public RegionSubType SubType;
        public byte MaxDailyPlayCount;
        public int RequiredRank;
        public int OrdinalNumber;
        public int StandOrder;
        [Ref(typeof(Character), false)]
        public int MascotCharacterId;
        public float MascotPosX;
        public float MascotPosY;
        public DayOfWeek[] OpenDays;
        public Goods[] ClearRewards;
        // The rank-up rewards of clearing the region, and the goods posted on reaching RewardRank.
        [Ref(typeof(Character), false)]
        public int RewardCid;
        public int RewardRuby;
        public int RewardStamina;
        public Goods RewardGoods;
        public int RewardRank;

        public static RegionTable Table;

        [NonSerialized]
        Stage[] _stages;

        [JsonIgnore]
        public Stage[] Stages
        {
            get
            {
                if (_stages == null)
                    _stages = Stage.Table.Values.Where(s => s.Id != Id && s.Id.GetRegionId() == Id).OrderBy(s => s.Id).ToArray();
                return _stages;
            }
        }

        public Goods[] GetClearRewards()
        {
            return ClearRewards ?? new Goods[0];
        }

        // The normal region a superior region repeats: the normal region with the same number.
        [JsonIgnore]
        public Region NormalRegion
        {
            get { return Type == RegionType.Normal ? this : Table.Values.FirstOrDefault(r => r.Type == RegionType.Normal && r.OrdinalNumber == OrdinalNumber); }
        }

        // A normal or superior region past the last one of its kind (GameRule NormalRegionMaxId,
        // SuperiorRegionMaxId) or without stages is still in preparation, except in developer mode.
        public bool IsLock(bool developerMode)
        {
            if (developerMode)
                return false;
            if (Stages.Length == 0)
                return true;
            if (Type == RegionType.Normal)
                return GameRule.Data.NormalRegionMaxId > 0 && Id > GameRule.Data.NormalRegionMaxId;
            if (Type == RegionType.Superior)
                return GameRule.Data.SuperiorRegionMaxId > 0 && Id > GameRule.Data.SuperiorRegionMaxId;
            return false;
        }

        // Normal and superior regions open in order: the one before of the same type must be cleared up to its
        // last stage. Every region needs the user's rank to reach RequiredRank.
        public bool IsEnterable(TrackableUserContext uc, int clearedMaxStage, bool developerMode)
        {
            if (developerMode)
                return true;
            if (uc.User.Rank < RequiredRank)
                return false;
            if (Type != RegionType.Normal && Type != RegionType.Superior)
                return true;
            var previous = Table.Values.Where(r => r.Type == Type && r.Id < Id).OrderByDescending(r => r.Id).FirstOrDefault();
            if (previous == null || previous.Stages.Length == 0)
                return true;
            return clearedMaxStage >= previous.Stages[previous.Stages.Length - 1].Id;
        }

        public string ToLocaleString()
        {
            return Nls.Str(Name ?? string.Empty);
        }

        // Open on this day of the week (service time); no open days means open every day.
        [JsonIgnore]
        public bool IsOpenDay
        {
            get { return OpenDays == null || OpenDays.Length == 0 || OpenDays.Contains(Clock.ServiceNow.DayOfWeek); }
        }

        // Event regions open only while a festival opens them, guerrilla regions too; day dungeons on
        // their days or while a festival opens them; the other regions always.
        public bool IsOpen(TrackableUserContext uc)
        {
            if (Type == RegionType.Event)
                return FestivalManager.Instance.EventRegionOpenContext.IsRegionOpen(uc, Id);
            if (Type == RegionType.Guerrilla)
                return FestivalManager.Instance.RegionOpenContext.IsRegionOpen(uc, Id);
            return IsOpenDay || FestivalManager.Instance.RegionOpenContext.IsRegionOpen(uc, Id);
        }

        // A running festival opens the region.
        public bool HasFestival(TrackableUserContext uc)
        {
            return FestivalManager.Instance.EventRegionOpenContext.IsRegionOpen(uc, Id) || FestivalManager.Instance.RegionOpenContext.IsRegionOpen(uc, Id);
        }

        // A running festival gives bonus loot in the region or in one of its stages.
        public bool HasEvent(TrackableUserContext uc)
        {
            return FestivalManager.Instance.RegionRewardContext.GetRegionReward(uc, Id) != null
                || FestivalManager.Instance.StageRewardContext.CheckRegionHasEventStage(uc, Id);
        }
    }

    public class RegionTable : TemplateTable<int, Region>
    {
    }
}
