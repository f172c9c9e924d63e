using Core.Utility;

namespace GameCommon.Data
{
    // The texts of the shared enums, and rows that the client shows (through Nls: "@Type.Name" keys).
    public static class EnumTextExtensions
    {
        public static string ToLocaleString(this ResultCode code) { return Nls.Str(code); }
        public static string ToLocaleString(this CharacterClass characterClass) { return Nls.Str(characterClass); }
        public static string ToLocaleString(this AwakeningGrade grade) { return Nls.Str(grade); }
        public static string ToLocaleString(this TankStatType statType) { return Nls.Str(statType); }
        public static string ToLocaleString(this EndlessLeagueType league) { return Nls.Str(league); }
        public static string ToLocaleString(this EndlessGuildLeagueType league) { return Nls.Str(league); }

        // What the battle shows when a tank stat takes effect.
        public static string GetDescription(this TankStatType statType)
        {
            return Nls.Format("{0} 발동!", statType.ToLocaleString());
        }

        // "불", or "불 속성" with the word for element.
        public static string ToLocaleString(this CharacterElement element, bool withElementWord = false)
        {
            return withElementWord ? Nls.Format("{0} 속성", Nls.Str(element)) : Nls.Str(element);
        }

        // The class, and the sub class after a slash when the character has one.
        public static string GetClassString(this Character character)
        {
            var text = character.Class.ToLocaleString();
            return character.SubClass == CharacterClass.None ? text : text + "/" + character.SubClass.ToLocaleString();
        }

        // Classes sort in their order; the material classes (experience, evolution, ...) after them.
        public static int GetSortOrder(this CharacterClass characterClass)
        {
            return characterClass == CharacterClass.None ? int.MaxValue : (int)characterClass;
        }

        // The share of the top records a league holds ("10%"): GameRule.EndlessLeagueBoundary from the
        // second league up.
        public static string GetLeagueBoundaryString(this EndlessLeagueType league)
        {
            return BoundaryString(GameRule.Data == null ? null : GameRule.Data.EndlessLeagueBoundary, (int)league - 2);
        }

        public static string GetLeagueBoundaryString(this EndlessGuildLeagueType league)
        {
            return BoundaryString(GameRule.Data == null ? null : GameRule.Data.EndlessGuildLeagueProportion, (int)league - 2);
        }

        static string BoundaryString(float[] boundaries, int index)
        {
            return boundaries == null || index < 0 || index >= boundaries.Length ? string.Empty : string.Format("{0:0.#%}", boundaries[index]);
        }

        // The name the world map shows for the regions of a type.
        public static string GetWorldMapName(this RegionType regionType)
        {
            switch (regionType)
            {
                case RegionType.Event: return Nls.Str("강림 던전");
                case RegionType.Weekly: return Nls.Str("요일 던전");
                case RegionType.Special: return Nls.Str("특수 던전");
                case RegionType.Guerrilla: return Nls.Str("게릴라 던전");
                case RegionType.Horde: return Nls.Str("도전의 땅");
                case RegionType.FriendRaid: return Nls.Str("친구 레이드");
                case RegionType.Endless: return Nls.Str("무한의 탑");
                case RegionType.Superior: return Nls.Str("상급 모험");
                default: return Nls.Str(regionType);
            }
        }
    }
}
