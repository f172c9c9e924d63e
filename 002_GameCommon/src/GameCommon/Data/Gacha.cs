using Core.Utility;
using TemplateTable;

namespace GameCommon.Data
{
    // A gacha row (a draw a goods can give). The ruby gacha favours one element and one class at a time: the element
    // turns every GachaElementPeriodDays over Fire, Water and Wood, the class every GachaClassPeriodDays over the five
    // fighting classes.
    public class Gacha
    {
        [EidCategory(EidHelper.Category.Gacha)]
        public int Id;
        public string Name;

        public static GachaTable Table;

        public static CharacterElement GetWeeklyElement()
        {
            int period = System.Math.Max(1, GameRule.Data.GachaElementPeriodDays);
            return (CharacterElement)((int)CharacterElement.Fire + DateHelper.DayIndex / period % 3);
        }

        public static CharacterClass GetWeeklyClass()
        {
            int period = System.Math.Max(1, GameRule.Data.GachaClassPeriodDays);
            return (CharacterClass)((int)CharacterClass.Archer + DateHelper.DayIndex / period % 5);
        }
    }

    public class GachaTable : TemplateTable<int, Gacha>
    {
    }
}
