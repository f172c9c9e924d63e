using TemplateTable;

namespace GameCommon.Data
{
    // A user level row (id = EidHelper.MakeUserLevelId(level)): the experience to reach the next level
    // and the bonuses at this level (core HP, stamina cap, group friend count).
    public class UserLevel
    {
        [EidCategory(EidHelper.Category.UserLevel)]
        public int Id;
        public int Exp;
        public int HpBonus;
        public int StaminaBonus;
        public int GroupFriendCountBonus;

        public static UserLevelTable Table;
    }

    public class UserLevelTable : TemplateTable<int, UserLevel>
    {
    }
}
