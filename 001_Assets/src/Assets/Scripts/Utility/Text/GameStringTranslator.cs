using System.Text.RegularExpressions;
using GameCommon.Data;

// Fills the names into data texts (loading tips, chat tips, talks): {UserName} becomes the player's name (kept as it
// is while no user is signed in) and {Character:ID} the name of that character.
public static class GameStringTranslator
{
    private static readonly Regex CharacterToken = new Regex(@"\{Character:(\d+)\}");

    public static string Translate(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        if (G.Uc != null && text.Contains("{UserName}"))
        {
            text = text.Replace("{UserName}", G.Uc.User.Name);
        }

        return CharacterToken.Replace(text, m =>
        {
            var character = Character.Table != null ? Character.Table.TryGet(int.Parse(m.Groups[1].Value)) : null;
            return character != null ? character.Name : m.Value;
        });
    }
}
