using TemplateTable;

namespace GameCommon.Data
{
    // A reward bag row: a named bundle of goods handed out together (its name shows in the post box).
    public class RewardBag
    {
        [EidCategory(EidHelper.Category.RewardBag)]
        public int Id;
        public string Name;

        public static RewardBagTable Table;
    }

    public class RewardBagTable : TemplateTable<int, RewardBag>
    {
    }
}
