using System;
using System.Linq;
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
        public StageMonsterBuffType[] BuffBox;
        public StageMonsterBuffType[] BossBuffBox;

        public static StageTable Table;

        [JsonIgnore]
        public Region ParentRegion
        {
            get { return Region.Table.TryGet(Id.GetRegionId()); }
        }

        [JsonIgnore]
        public Stage NextStage
        {
            get { return Table.TryGet(Id + 1); }
        }

        [JsonIgnore]
        public Stage PreviousStage
        {
            get { return Table.TryGet(Id - 1); }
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
            return (BuffBox != null && BuffBox.Contains(type)) || (BossBuffBox != null && BossBuffBox.Contains(type));
        }

        public int GetRequiredPlayTime()
        {
            return RequiredPlayTime;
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
