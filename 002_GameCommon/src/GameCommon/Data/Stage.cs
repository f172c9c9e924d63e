using System;
using System.Linq;
using Core.Utility;
using GameCommon.Model;
using Newtonsoft.Json;
using TemplateTable;

namespace GameCommon.Data
{
    // A stage row; its region is the stage id with the last two digits cleared.
    public class Stage
    {
        [EidCategory(EidHelper.Category.Stage)]
        public int Id;
        public string Name;
        public RegionType Type;
        public CharacterElement Element;
        public int GradeId;
        public float ScoreFactor = 1f;
        public float RecommendedAttackPower = 1f;
        public float TankDamageTakenMultiplier = 1f;
        public bool TankIndestructible;
        public int RequiredStamina;
        public int DefeatRewardStamina;
        public int RequiredPlayTime;
        public int[] GradeTimeLimit;
        public int GoldDropCount;
        public int BossGrade;
        public int BossHpBarCount;
        public bool CanQuickPlay;
        public string Bgm;
        public string WavePath;
        public string DataPostfix;
        public string[] BackgroundImages;
        public RewardItem[] Rewards;
        public Goods[] ClearRewards;
        public Goods[] HordeWaveRewards;
        public Goods HordeClearReward;
        // The buffs the stage gives its monsters, and the buff boxes of its waves (the boss wave's own, if any).
        public StageMonsterBuffType[] MonsterBuffs;
        public BuffBox BuffBox;
        public BuffBox BossBuffBox;

        public static StageTable Table;

        [JsonIgnore]
        public Region ParentRegion
        {
            get { return Region.Table.TryGet(Id.GetRegionId()); }
        }

        // The next stage; after a normal region's last stage, the next region's first (as the world map's indicator reads it).
        [JsonIgnore]
        public Stage NextStage
        {
            get { return Table.TryGet(Id + 1) ?? (Type == RegionType.Normal ? Table.TryGet(Id.GetRegionId() + 101) : null); }
        }

        [JsonIgnore]
        public Stage PreviousStage
        {
            get { return Table.TryGet(Id - 1); }
        }

        // The stage's number in its region (the last two digits of its id).
        [JsonIgnore]
        public int OrdinalNumber
        {
            get { return Id - Id.GetRegionId(); }
        }

        [JsonIgnore]
        public int RequiredRank
        {
            get { var region = ParentRegion; return region != null ? region.RequiredRank : 0; }
        }

        // Dungeon stages (day and event dungeons) cost less stamina while the region's daily discount count lasts.
        public bool IsDiscountable(TrackableUserContext uc, bool developerMode = false)
        {
            if (Type != RegionType.Weekly && Type != RegionType.Event)
                return false;
            return developerMode || uc.GetRemainingRegionDiscountCount(Id.GetRegionId()) > 0;
        }

        public short GetRequiredStamina(bool coplayQuickBonus, bool discount)
        {
            double stamina = RequiredStamina;
            if (discount)
                stamina *= 1.0 - GameRule.Data.RegionDiscountRate;
            if (coplayQuickBonus)
                stamina *= 1.0 - GameRule.Data.CoplayQuickBonusRate;
            return (short)Math.Max(0, Math.Ceiling(stamina - 1e-6));
        }

        // A stage opens once the stage before it is cleared (or it is cleared itself); the first stage of a
        // region when the region is enterable. The user's rank must reach the region's required rank.
        public bool IsEnterable(TrackableUserContext uc, int maxStage, int superiorMaxStage, bool prevStageCleared, bool developerMode)
        {
            if (developerMode)
                return true;
            var region = ParentRegion;
            if (region != null && uc.User.Rank < region.RequiredRank)
                return false;
            var clearedMaxStage = Type == RegionType.Superior ? superiorMaxStage : maxStage;
            if (Id <= clearedMaxStage)
                return true;
            if (PreviousStage == null && region != null)
                return region.IsEnterable(uc, clearedMaxStage, false);
            return prevStageCleared;
        }

        public string ToLocaleString()
        {
            return Nls.Str(Name ?? string.Empty);
        }

        public string ToLocaleStringWithRegionNumber()
        {
            var region = ParentRegion;
            return region == null ? ToLocaleString() : string.Format("{0}-{1} {2}", region.OrdinalNumber, OrdinalNumber, ToLocaleString());
        }

        public float GetTankDamageTakenMultiplier()
        {
            return TankDamageTakenMultiplier > 0 ? TankDamageTakenMultiplier : 1f;
        }

        public bool GetImmuneCC()
        {
            return HasBuff(StageMonsterBuffType.ImmuneCC);
        }

        public bool GetImmuneSkill()
        {
            return HasBuff(StageMonsterBuffType.ImmuneSkill);
        }

        bool HasBuff(StageMonsterBuffType type)
        {
            return MonsterBuffs != null && MonsterBuffs.Contains(type);
        }

        // The play time within which a clear earns the grade: GradeTimeLimit (seconds) holds the limits from
        // the Excellent grade down; null for a grade without one.
        public TimeSpan? GetRequiredPlayTime(UserStageGrade grade)
        {
            var index = (int)UserStageGrade.Excellent - (int)grade;
            if (GradeTimeLimit == null || index < 0 || index >= GradeTimeLimit.Length)
                return null;
            return TimeSpan.FromSeconds(GradeTimeLimit[index]);
        }

        public string GetFullName()
        {
            var region = ParentRegion;
            return region == null ? Name : region.Name + " " + Name;
        }
    }

    public class StageTable : TemplateTable<int, Stage>
    {
    }
}
