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
        // The form shot normally, and the one of a shifted class (null when it has none).
        public IClassShootingForm MainShootingForm;
        public IClassShootingForm SubShootingForm;

        public static ShootingSkillTable Table;
    }

    public class ShootingSkillTable : TemplateTable<int, ShootingSkill>
    {
    }
}
