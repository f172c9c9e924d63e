using System;
using System.Collections.Generic;
using TemplateTable;

namespace GameCommon.Data
{
    // A tank row: its stats per tank level (StatTables[level][stat]).
    public class Tank
    {
        [EidCategory(EidHelper.Category.Tank)]
        public int Id;
        public string Name;
        public string MainDescription;
        public string SubDescription;
        public bool Enable;
        public int Price;
        public int[] RaisePrice;
        public int FreeRequiredUserLevel;
        public int[] RaiseRequiredUserLevel;
        public Dictionary<TankStatType, float>[] StatTables;

        public static TankTable Table;

        public float GetStatValue(int level, TankStatType statType)
        {
            if (StatTables == null || StatTables.Length == 0)
                return 0f;
            var stats = StatTables[Math.Max(0, Math.Min(level, StatTables.Length - 1))];
            float value;
            return stats != null && stats.TryGetValue(statType, out value) ? value : 0f;
        }

        public int GetSkillLevel(int level) { return (int)GetStatValue(level, TankStatType.SkillLevel); }
        public float GetTankArmor(int level) { return GetStatValue(level, TankStatType.Armor); }
        public float GetWaveHeal(int level) { return GetStatValue(level, TankStatType.WaveHeal); }
        public float GetNearDamageReduce(int level) { return GetStatValue(level, TankStatType.NearDamageReduce); }
        public float GetFarDamageReduce(int level) { return GetStatValue(level, TankStatType.FarDamageReduce); }
        public float GetBigDamageReduce(int level) { return GetStatValue(level, TankStatType.BigDamageReduce); }
        public float GetSmallDamageReduce(int level) { return GetStatValue(level, TankStatType.SmallDamageReduce); }
        public float GetHpDrain(int level) { return GetStatValue(level, TankStatType.HpDrain); }
        public float GetSkillDamageMultiplier(int level) { return GetStatValue(level, TankStatType.SkillDamageMultiplier); }
        public float GetSkillCoolTimeReduce(int level) { return GetStatValue(level, TankStatType.SkillCoolTimeReduce); }
    }

    public class TankTable : TemplateTable<int, Tank>
    {
    }
}
