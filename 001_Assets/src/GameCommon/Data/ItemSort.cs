/*
 * GetComparison wraps a comparison of UserItem values for each criterion. Slot 0 comes first, ids
 * without an item come last, then the criterion decides, then CharacterId, then the id itself, so
 * two distinct ids with items never compare equal. The team and protected comparers read the same
 * user data directly.
 */
using System;
using GameCommon.Data;
using GameCommon.Model;

namespace Data
{
    // Orders of the character inventory (keys are inventory item ids, 0 is the "remove" slot that always comes first).
    public static class ItemSort
    {
        public enum Criteria
        {
            Recommended = 0,
            Acquired = 10,
            ItemType = 20,
            Rarity = 30,
            Level = 40,
            Potential = 50,
            Id = 60,
            Reservation = 70,
            Cost = 80,
            PowerLevel = 90,
            Grade = 100,
            Class = 110,
            Skill = 120,
        }

        /// <summary>
        /// False means the answer is already in result, for equal ids or a 0 slot; x 0 and y 5 give
        /// -1. True means the caller must compare further.
        /// </summary>
        public static bool CheckParameter(int x, int y, out int result)
        {
            if (x == y)
            {
                result = 0;
                return false;
            }
            if (x == 0)
            {
                result = -1;
                return false;
            }
            if (y == 0)
            {
                result = 1;
                return false;
            }
            result = 0;
            return true;
        }

        // Items in a team first.
        public static int Compare_Base_Use(int x, int y)
        {
            if (G.Uc == null)
            {
                return 0;
            }
            // A true bool is greater than false, so comparing y's value with x's puts true first.
            return G.Uc.IsItemInTeam(y).CompareTo(G.Uc.IsItemInTeam(x));
        }

        // Protected (liked) items first.
        public static int Compare_Base_Protected(int x, int y)
        {
            if (G.Uc == null)
            {
                return 0;
            }
            var itemX = G.Uc.GetItem(x);
            var itemY = G.Uc.GetItem(y);
            return (itemY != null && itemY.IsProtected).CompareTo(itemX != null && itemX.IsProtected);
        }

        // Compares inventory item ids by the items' values.
        public static Comparison<int> GetComparison(Criteria criteria)
        {
            var compare = GetItemComparison(criteria);
            return (x, y) =>
            {
                int result;
                if (!CheckParameter(x, y, out result))
                {
                    return result;
                }
                var itemX = G.Uc != null ? G.Uc.GetItem(x) : null;
                var itemY = G.Uc != null ? G.Uc.GetItem(y) : null;
                if (itemX == null || itemY == null)
                {
                    // An id without an item sorts after one with an item; two missing items
                    // compare equal.
                    return (itemX == null).CompareTo(itemY == null);
                }
                result = compare(itemX, itemY);
                // Id already compared CharacterId, so it skips that tie-break.
                if (result == 0 && criteria != Criteria.Id)
                {
                    result = itemX.CharacterId.CompareTo(itemY.CharacterId);
                }
                return result != 0 ? result : x.CompareTo(y);
            };
        }

        private static Comparison<UserItem> GetItemComparison(Criteria criteria)
        {
            switch (criteria)
            {
                case Criteria.Acquired:
                    return (x, y) => y.Time.CompareTo(x.Time);
                case Criteria.ItemType:
                    // Non-materials come before materials.
                    return (x, y) => IsMaterial(x).CompareTo(IsMaterial(y));
                case Criteria.Rarity:
                    return (x, y) => Descending(x, y, c => c.Rarity);
                case Criteria.Level:
                    return (x, y) => y.Level.CompareTo(x.Level);
                case Criteria.Potential:
                    // Highest awakening count first, then highest transcendence.
                    return (x, y) => y.AwakeningCount != x.AwakeningCount
                        ? y.AwakeningCount.CompareTo(x.AwakeningCount)
                        : y.Transcendence.CompareTo(x.Transcendence);
                case Criteria.Id:
                    return (x, y) => x.CharacterId.CompareTo(y.CharacterId);
                case Criteria.Reservation:
                    return (x, y) => y.IsProtected.CompareTo(x.IsProtected);
                case Criteria.Cost:
                    return (x, y) => Descending(x, y, c => c.SellGold);
                case Criteria.PowerLevel:
                    return (x, y) => y.PowerLevel.CompareTo(x.PowerLevel);
                case Criteria.Grade:
                    return (x, y) => Descending(x, y, c => c.Grade);
                case Criteria.Class:
                    return (x, y) => Ascending(x, y, c => (int)c.Class);
                case Criteria.Skill:
                    // Lowest active skill id first; characters without a skill get int.MaxValue
                    // and come last.
                    return (x, y) => Ascending(x, y, c => c.ActiveSkillId != 0 ? c.ActiveSkillId : int.MaxValue);
                default:
                    // Recommended, and any value outside the enum, sort by base attack power,
                    // highest first.
                    return (x, y) => GameRule.Data.GetBaseAttackPower(y).CompareTo(GameRule.Data.GetBaseAttackPower(x));
            }
        }

        private static bool IsMaterial(UserItem item)
        {
            return item.Character != null && item.Character.IsMaterial;
        }

        private static int Descending(UserItem x, UserItem y, Func<Character, int> value)
        {
            // Swapping the arguments reverses Ascending.
            return Ascending(y, x, value);
        }

        private static int Ascending(UserItem x, UserItem y, Func<Character, int> value)
        {
            var cx = x.Character;
            var cy = y.Character;
            if (cx == null || cy == null)
            {
                // An item without a Character comes after one with a Character; two such items
                // compare equal.
                return (cx == null).CompareTo(cy == null);
            }
            return value(cx).CompareTo(value(cy));
        }
    }
}
