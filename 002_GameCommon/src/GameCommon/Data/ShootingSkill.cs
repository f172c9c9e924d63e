using TemplateTable;

namespace GameCommon.Data
{
    // The basic shot of a character class at a shooting level (id data = class * 10 + level).
    public class ShootingSkill
    {
        [EidCategory(EidHelper.Category.ShootingSkill)]
        public int Id;
        public string Name;
        public string Description;

        public static ShootingSkillTable Table;
    }

    public class ShootingSkillTable : TemplateTable<int, ShootingSkill>
    {
    }
}
