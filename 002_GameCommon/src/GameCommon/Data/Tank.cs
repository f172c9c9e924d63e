using System;
using System.Collections.Generic;
using TemplateTable;

namespace GameCommon.Data
{
    // A tank row: its stats per tank level (StatTables[level][stat]); the stat getters (GetTankArmor, ...)
    // are TankSkillExtensions in the client.
    public class Tank
    {
        [EidCategory(EidHelper.Category.Tank)]
        public int Id;
        public string Name;
        public string MainDescription;
        public string SubDescription;
        public string TeamPageDescription;
        public bool Enable;
        public int Price;
        public int[] RaisePrice;
        public int FreeRequiredUserLevel;
        public int[] RaiseRequiredUserLevel;
        public Dictionary<TankStatType, float>[] StatTables;
        // The tank's skill in battle, or null (its level is the SkillLevel stat).
        public TankSkill Skill;

        public static TankTable Table;

        public float GetStatValue(int level, TankStatType statType)
        {
            if (StatTables == null || StatTables.Length == 0)
                return 0f;
            var stats = StatTables[Math.Max(0, Math.Min(level, StatTables.Length - 1))];
            float value;
            return stats != null && stats.TryGetValue(statType, out value) ? value : 0f;
        }
    }

    public class TankTable : TemplateTable<int, Tank>
    {
    }
}
