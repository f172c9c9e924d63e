/*
 * Builds comparison delegates for sorting guild members and guilds, selected through an enum.
 * GetComparison turns a Criteria value into its position among the enum's declared values and uses
 * that position as an index into the parallel Comparisons array, so the two must stay in the same
 * order. Most member comparisons look up each member's UserDigestData through G.UserDigestCache,
 * compare one field, and break ties by name. Null entries are placed after non-null ones.
 */
using System;
using GameCommon.Message;
using UnityEngine;

namespace Data {
    public static partial class GuildMemberSort {
        #region 정렬 기준

        /// <summary>
        /// Values are spaced by ten, but only their sorted order matters: GetComparison maps each
        /// value to its rank, so a new member needs a delegate at the matching position in
        /// Comparisons.
        /// </summary>
        public enum Criteria {
            None,

            Recommended = 10,

            UserName = 20,

            OnlineTime = 30,

            Rank = 40,

            UserLevel = 50,

            Contribution = 60,

            RegisterTime = 70,

            League = 80,

            Role = 90, Level = 100, Tower = 110, ContributionMax = 120, ContributionDailyMax = 130, LastCheckIn = 140
        }

        #endregion

        /// <summary>
        /// 비교 메소드들
        /// </summary>
        public static Comparison<GuildMemberDigest>[] Comparisons = new Comparison<GuildMemberDigest>[] {
            Compare_None,
            Compare_None,
            Compare_UserName,
            Compare_OnlineTime,
            Compare_Rank,
            Compare_UserLevel,
            Compare_Contribution,
            Compare_RegisterTime,
            Compare_League,
            Compare_Role, Compare_UserLevel, Compare_League, Compare_Contribution, Compare_DailyContribution, Compare_OnlineTime
        };

        /// <summary>
        /// Returns -1 when y is null and 1 when x is null, which moves null entries toward the end;
        /// otherwise it reports a tie.
        /// </summary>
        public static int Compare_Base(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;
            return 0;
        }

        /// <summary>
        /// Enum.GetValues returns the values sorted by magnitude, and IndexOf gives the rank. For
        /// example, Rank (40) is fifth, index 4, which selects Compare_Rank. A value not declared
        /// in Criteria gives -1, and indexing the array with it throws.
        /// </summary>
        public static Comparison<GuildMemberDigest> GetComparison(Criteria criteria) {
            return Comparisons[Array.IndexOf(Enum.GetValues(typeof(Criteria)), criteria)];
        }

        /// <summary>
        /// Treats every pair as equal; both None and Recommended map here.
        /// </summary>
        public static int Compare_None(GuildMemberDigest x, GuildMemberDigest y) {
            return 0;
        }

        public static int Compare_UserName(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            UserDigestData xDigest = G.UserDigestCache.Get(x.Uid);
            UserDigestData yDigest = G.UserDigestCache.Get(y.Uid);
            // A member whose digest is missing from the cache sorts before one whose digest is
            // present. Two missing digests tie.
            if(xDigest == null)
                return yDigest == null ? 0 : -1;
            if(yDigest == null)
                return 1;
            // Ordinal comparison orders names by character code, not by culture rules. It also
            // serves as the final tie-break for most other comparisons here.
            return String.CompareOrdinal(xDigest.Name, yDigest.Name);
        }

        public static int Compare_OnlineTime(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            UserDigestData xDigest = G.UserDigestCache.Get(x.Uid);
            UserDigestData yDigest = G.UserDigestCache.Get(y.Uid);
            if(xDigest == null)
                return yDigest == null ? 0 : -1;
            if(yDigest == null)
                return 1;
            // The arguments are swapped, so the most recent LastOnlineTime comes first; equal
            // times fall through to name order.
            var result = yDigest.LastOnlineTime.CompareTo(xDigest.LastOnlineTime);
            if(result != 0)
                return result;
            return Compare_UserName(x, y);
        }

        public static int Compare_Rank(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            UserDigestData xDigest = G.UserDigestCache.Get(x.Uid);
            UserDigestData yDigest = G.UserDigestCache.Get(y.Uid);
            if(xDigest == null)
                return yDigest == null ? 0 : -1;
            if(yDigest == null)
                return 1;
            // Swapped arguments sort higher Rank values first.
            var result = yDigest.Rank.CompareTo(xDigest.Rank);
            if(result != 0)
                return result;
            return Compare_UserName(x, y);
        }

        public static int Compare_UserLevel(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            UserDigestData xDigest = G.UserDigestCache.Get(x.Uid);
            UserDigestData yDigest = G.UserDigestCache.Get(y.Uid);
            if(xDigest == null)
                return yDigest == null ? 0 : -1;
            if(yDigest == null)
                return 1;
            // Descending by level. If x is 20 and y is 35, 35.CompareTo(20) is positive, so x is
            // placed after y.
            var result = yDigest.Level.CompareTo(xDigest.Level);
            if(result != 0)
                return result;
            return Compare_UserName(x, y);
        }

        public static int Compare_Contribution(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            // Reads Contribution directly from the member digest, so the cache is consulted only
            // for the name tie-break. Larger contributions come first.
            var result = y.Contribution.CompareTo(x.Contribution);
            if(result != 0)
                return result;
            return Compare_UserName(x, y);
        }

        public static int Compare_RegisterTime(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;

            if(x == null)
                return 1;

            // Not swapped, so the earliest RegisterTime comes first.
            var result = x.RegisterTime.CompareTo(y.RegisterTime);
            if(result != 0)
                return result;

            return Compare_UserName(x, y);
        }

        public static int Compare_League(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            UserDigestData xDigest = G.UserDigestCache.Get(x.Uid);
            UserDigestData yDigest = G.UserDigestCache.Get(y.Uid);
            if(xDigest == null)
                return yDigest == null ? 0 : -1;
            if(yDigest == null)
                return 1;
            // Higher EndlessLastLeagueId values come first.
            var result = yDigest.EndlessLastLeagueId.CompareTo(xDigest.EndlessLastLeagueId);
            if(result != 0)
                return result;

            return Compare_UserName(x, y);
        }
    }

    public static partial class GuildSort {
        #region 정렬 기준

        /// <summary>
        /// Comparisons is indexed by each value's rank here too: None at 0, LevelDescending at 1,
        /// OpenStatus at 2.
        /// </summary>
        public enum Criteria
        {
            None,

            LevelDescending = 10,
            OpenStatus = 20,
        }

        /// <summary>
        /// 비교 메소드들
        /// </summary>
        public static Comparison<GuildDigestData>[] Comparisons = new Comparison<GuildDigestData>[] {
            Compare_None,
            Compare_LevelDescending,
            Compare_OpenStatus,
            Compare_LevelAscending,
        };
        #endregion
        public static int Compare_Base(GuildDigestData x, GuildDigestData y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;
            return 0;
        }

        public static Comparison<GuildDigestData> GetComparison(Criteria criteria) {
            return Comparisons[Array.IndexOf(Enum.GetValues(typeof(Criteria)), criteria)];
        }

        public static int Compare_None(GuildDigestData x, GuildDigestData y) {
            return 0;
        }

        /// <summary>
        /// Ascending by level. If x.Level is 5 and y.Level is 3, the result is 1 and x goes after
        /// y.
        /// </summary>
        public static int Compare_LevelAscending(GuildDigestData x, GuildDigestData y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            if(y.Level < x.Level)
                return 1;
            else if(y.Level > x.Level)
                return -1;
            return Compare_Base(x, y);
        }

        public static int Compare_LevelDescending(GuildDigestData x, GuildDigestData y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            // Mirrors the ascending check so that higher levels come first.
            if(y.Level < x.Level)
                return -1;
            else if(y.Level > x.Level)
                return 1;

            // Both entries are non-null here, so equal levels return 0.
            return Compare_Base(x, y);
        }
    }
}
