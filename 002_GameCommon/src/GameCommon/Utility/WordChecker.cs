using System;
using System.Text.RegularExpressions;

namespace GameCommon.Utility
{
    // Words no name may hold and chat shows masked: names that pass for the game's staff. Matching ignores case.
    public static class WordChecker
    {
        static readonly string[] ForbiddenWords = { "운영자", "관리자", "administrator", "admin", "gamemaster" };

        static readonly Regex Pattern = new Regex(
            string.Join("|", Array.ConvertAll(ForbiddenWords, Regex.Escape)),
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        public static bool IsValid(string text)
        {
            return string.IsNullOrEmpty(text) || !Pattern.IsMatch(text);
        }

        public static string Filter(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return Pattern.Replace(text, m => new string('*', m.Length));
        }
    }
}
