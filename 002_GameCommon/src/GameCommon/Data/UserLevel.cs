using TemplateTable;

namespace GameCommon.Data
{
    // A user level row (id = EidHelper.MakeUserLevelId(level)): the experience to reach the next level
    // and the core HP bonus at this level.
    public class UserLevel
    {
        [EidCategory(EidHelper.Category.UserLevel)]
        public int Id;
        public int Exp;
        public int HpBonus;

        public static UserLevelTable Table;
    }

    public class UserLevelTable : TemplateTable<int, UserLevel>
    {
    }
}
