/*
 * Collapses characters into id-and-count pairs and renders one pair as text, with the name taken
 * from the Character table.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utility;

namespace GameCommon.Data
{
    // Characters counted by id (rewards of several of a kind), and their text "Name x3".
    public static class CharacterAndCountExtensions
    {
        public static IEnumerable<CharacterAndCount> GetCharacterAndCounts(this IEnumerable<Character> characters)
        {
            // Null entries are skipped. Groups keep the order in which each id first appears, so
            // ids 5, 7, 5 give (5, 2) and then (7, 1).
            return characters.Where(c => c != null).GroupBy(c => c.Id).Select(g => new CharacterAndCount { Id = g.Key, Count = g.Count() });
        }

        public static string ToLocaleString(this CharacterAndCount characterAndCount)
        {
            var character = Character.Table == null ? null : Character.Table.TryGet(characterAndCount.Id);
            // Without a table or a matching row, the numeric id is used as the name. A count of 1
            // or less drops the suffix.
            var name = character == null ? characterAndCount.Id.ToString() : Nls.Str(character.Name ?? string.Empty);
            return characterAndCount.Count > 1 ? string.Format("{0} x{1}", name, characterAndCount.Count) : name;
        }
    }
}
