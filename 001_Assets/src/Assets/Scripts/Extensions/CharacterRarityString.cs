using Core.Utility;

// The name of a character rarity (Character.Rarity, its base star count), localized: "3성" (3 stars).
public static class CharacterRarityString
{
    public static string GetLocaleString(this int rarity)
    {
        return Nls.Format("{0}성", rarity);
    }
}
