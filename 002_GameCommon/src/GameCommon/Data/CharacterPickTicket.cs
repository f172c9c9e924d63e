using TemplateTable;

namespace GameCommon.Data
{
    // A character pick ticket row: the characters the user may choose one of, and its look in the post box.
    public class CharacterPickTicket
    {
        [EidCategory(EidHelper.Category.CharacterPickTicket)]
        public int Id;
        public string Name;
        public string Description;
        public int IconType;
        public int[] PickList;

        public static CharacterPickTicketTable Table;
    }

    public class CharacterPickTicketTable : TemplateTable<int, CharacterPickTicket>
    {
    }
}
