/*
 * Builds a comparison for friend raids that puts nulls last. Under Level it compares each raid's
 * table Rank, highest first, and breaks ties by the latest StartTime. Under Recent it compares
 * StartTime alone.
 */
using System;
using GameCommon.Message;

namespace Data
{
    // Orders of the friend-raid list: the newest raid first, or the highest raid level first.
    public static class FriendRaidSort
    {
        public enum Criteria
        {
            Recent = 0,
            Level = 10,
        }

        public static Comparison<FriendRaidData> GetComparison(Criteria criteria)
        {
            return (x, y) =>
            {
                if (x == y)
                {
                    return 0;
                }
                if (x == null || y == null)
                {
                    return x == null ? 1 : -1;
                }
                var result = criteria == Criteria.Level ? Level(y).CompareTo(Level(x)) : 0;
                return result != 0 ? result : y.StartTime.CompareTo(x.StartTime);
            };
        }

        private static int Level(FriendRaidData raid)
        {
            var friendRaid = GameCommon.Data.FriendRaid.Table != null ? GameCommon.Data.FriendRaid.Table.TryGet(raid.FriendRaidId) : null;
            // A raid with no table entry counts as rank 0.
            return friendRaid != null ? friendRaid.Rank : 0;
        }
    }
}
