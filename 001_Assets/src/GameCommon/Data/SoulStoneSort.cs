/*
 * GetComparison uses ItemSort's rule for slot 0 and equal ids, compares by the chosen criterion
 * and falls back to the id, so distinct ids never compare equal. Rarity and skill come from the
 * character table entry found through the soul stone id, and count comes from the user's soul
 * stones.
 */
using System;
using GameCommon.Data;
using GameCommon.Model;

namespace Data
{
    // Orders of the soul-stone inventory (keys are soul stone ids).
    public static class SoulStoneSort
    {
        public enum Criteria
        {
            Count = 0,
            Acquired = 10,
            Rarity = 20,
            Skill = 30,
        }

        public static Comparison<int> GetComparison(Criteria criteria)
        {
            return (x, y) =>
            {
                int result;
                if (!ItemSort.CheckParameter(x, y, out result))
                {
                    return result;
                }
                result = Compare(criteria, x, y);
                return result != 0 ? result : x.CompareTo(y);
            };
        }

        private static int Compare(Criteria criteria, int x, int y)
        {
            switch (criteria)
            {
                case Criteria.Rarity:
                    // Highest rarity first; a stone without a character entry gets int.MinValue
                    // and sorts last.
                    return Value(y, c => c.Rarity).CompareTo(Value(x, c => c.Rarity));
                case Criteria.Skill:
                    // Lowest skill id first, with characters that have no skill placed after those
                    // that do.
                    return Value(x, c => c.ActiveSkillId != 0 ? c.ActiveSkillId : int.MaxValue)
                        .CompareTo(Value(y, c => c.ActiveSkillId != 0 ? c.ActiveSkillId : int.MaxValue));
                case Criteria.Count:
                    // Largest count first; a stone the user does not have counts 0.
                    return Count(y).CompareTo(Count(x));
                default:
                    return 0;
            }
        }

        private static int Count(int soulStoneId)
        {
            UserSoulStone soulStone;
            return G.Uc != null && G.Uc.SoulStones.TryGetValue(soulStoneId, out soulStone) && soulStone != null ? soulStone.Count : 0;
        }

        private static int Value(int soulStoneId, Func<Character, int> value)
        {
            var character = Character.Table.TryGet(EidHelper.GetCharacterIdFromSoulStoneId(soulStoneId));
            return character != null ? value(character) : int.MinValue;
        }
    }
}
