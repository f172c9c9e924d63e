using TemplateTable;

namespace GameCommon.Data
{
    // A soul stone row: how many stones make one of its character (Required).
    public class SoulStone
    {
        [EidCategory(EidHelper.Category.SoulStone)]
        public int Id;
        public int Required;

        public static SoulStoneTable Table;
    }

    public class SoulStoneTable : TemplateTable<int, SoulStone>
    {
    }
}
