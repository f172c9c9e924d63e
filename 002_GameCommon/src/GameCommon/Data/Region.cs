using System;
using System.Linq;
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

        // No open days means open every day.
        public bool IsOpenDay(DayOfWeek day)
        {
            return OpenDays == null || OpenDays.Length == 0 || OpenDays.Contains(day);
        }
    }

    public class RegionTable : TemplateTable<int, Region>
    {
    }
}
