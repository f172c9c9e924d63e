/*
 * Supplies sort comparers for lists of users, where each entry is either a digest paired with one
 * of that user's items or a bare digest. GetComparison and GetSimpleComparison turn a sort
 * criterion into a comparer by its position in two parallel arrays. Every comparer first runs
 * CheckParameter, which places null or incomplete entries first and returns early. Otherwise the
 * comparer orders by its own key and, on a tie, falls back to Compare_Base, which ranks by
 * character stats. Each _Simple variant requires the digest to carry a MainItem, then pairs the
 * digest with it to reuse the tuple comparer. Cooldown and team-power orders read shared state
 * through G.Uc, G.MainContext and Clock.ServiceNow, so results depend on what is loaded there when
 * the sort runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

namespace Data
{
    public static class UserFilter
    {
        // 지정된 기준에 따른 유저 비교자입니다.
        public static Comparison<Tuple<UserDigestData, UserItem>>[] Comparisons = new Comparison<Tuple<UserDigestData, UserItem>>[]
        {
            Compare_None,
            Compare_TotalAttackPower,
            Compare_CoolTime,
            Compare_Name,
            Compare_LastOnlineTime,
            Compare_RankAscending,
            Compare_RankDescending,
            Compare_MainStage,
            Compare_CharacterGrade,
            Compare_CharacterElement,
            Compare_CharacterClass,
            Compare_CharacterLevelDescending,
            Compare_CharacterAttackPower,
            Compare_Npc,
        };

        // 지정된 기준에 따른 유저 비교자입니다.
        public static Comparison<UserDigestData>[] SimpleComparisons = new Comparison<UserDigestData>[]
        {
            Compare_None_Simple,
            Compare_TotalAttackPower_Simple,
            Compare_CoolTime_Simple,
            Compare_Name_Simple,
            Compare_LastOnlineTime_Simple,
            Compare_RankAscending_Simple,
            Compare_RankDescending_Simple,
            Compare_MainStage_Simple,
            Compare_CharacterGrade_Simple,
            Compare_CharacterElement_Simple,
            Compare_CharacterClass_Simple,
            Compare_CharacterLevelDescending_Simple,
            Compare_CharacterAttackPower_Simple,
            Compare_Npc_Simple,
        };

        // 지정된 기준에 따른 유저 비교자를 얻는다.
        public static Comparison<Tuple<UserDigestData, UserItem>> GetComparison(UserSort.Criteria criteria)
        {
            // The position of criteria in Enum.GetValues picks the entry. Enum.GetValues lists
            // members sorted by underlying value, not by declaration order, so Comparisons must
            // list its comparers in that same sorted order. A value not defined in
            // UserSort.Criteria gives index -1, and the array access then throws
            // IndexOutOfRangeException.
            return Comparisons[Array.IndexOf(Enum.GetValues(typeof(UserSort.Criteria)), criteria)];
        }

        public static Comparison<UserDigestData> GetSimpleComparison(UserSort.Criteria criteria)
        {
            // This is the same lookup against SimpleComparisons, which must keep the same order as
            // Comparisons so that one criterion selects matching comparers in both arrays.
            return SimpleComparisons[Array.IndexOf(Enum.GetValues(typeof(UserSort.Criteria)), criteria)];
        }

        // 코플레이 가능한 유저순으로 정렬한다.
        public static int Compare_CoplayActivate(UserDigestData x, UserDigestData y)
        {
            int result;
            // This uses the digest overload of CheckParameter, so a digest without MainItem sorts
            // first even though this comparer never reads MainItem.
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }

            // 영웅 게임으로인해 본인 것이 누락되는 경우가 발생함.
            // 이러한 경우 -1 을 반환 하도록 변경합니다.
            var friend_X = G.Uc.GetFriend(x.Uid);

            // x is looked up before y, so when neither user is in the friend list the result is
            // still -1.
            if (friend_X == null)
                return -1;

            // 대상이 유효하지 않을 경우도 동일 현상 발생.
            var friend_Y = G.Uc.GetFriend(y.Uid);
            if (friend_Y == null)
                return 1;

            // A remaining cooldown of 0 means coplay is available now. Each value is computed from
            // the friend's last coplay time and cooldown, measured against Clock.ServiceNow.
            var lefttime_X = G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, friend_X.CoplayLastTime, friend_X.CoplayCoolTime);
            var lefttime_Y = G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, friend_Y.CoplayLastTime, friend_Y.CoplayCoolTime);

            // x만 가능할 경우
            if (lefttime_X == 0 && lefttime_Y > 0)
            {
                return -1;
            }
            // y만 가능할 경우
            else if (lefttime_Y == 0 && lefttime_X > 0)
            {
                return 1;
            }

            // If both users are available, or both are still cooling down, they count as equal.
            // The remaining times themselves are not compared here, unlike in Compare_CoolTime.
            return 0;
        }

        public static int Compare_None(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            // Treats every pair as equal, so choosing this criterion imposes no order of its own.
            return 0;
        }

        public static int Compare_None_Simple(UserDigestData x, UserDigestData y)
        {
            return 0;
        }

        // 캐릭터 능력을 기준으로 정렬합니다.
        public static int Compare_Base(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // Sorts by base attack power, descending. y minus x is negative when x is stronger;
            // for example, x 120 and y 100 give -20, so x sorts first.
            result = GameRule.Data.GetBaseAttackPower(y.Item2) - GameRule.Data.GetBaseAttackPower(x.Item2);
            if (result != 0)
            {
                return result;
            }
            // Ties are broken by the character descriptor: grade descending, then element
            // ascending by its integer value, then class descending, then Id descending.
            var char1 = x.Item2.GetDescriptor();
            var char2 = y.Item2.GetDescriptor();
            if (char1.Grade != char2.Grade)
            {
                // 등급 내림차순
                return char2.Grade - char1.Grade;
            }
            if (char1.Element != char2.Element)
            {
                return (int)char1.Element - (int)char2.Element;
            }
            if (char1.Class != char2.Class)
            {
                // 클래스 내림차순
                return char2.Class - char1.Class;
            }

            // 도감 번호 역순
            return char2.Id - char1.Id;
        }

        // 이름을 문자 오름차순으로 정렬한다.
        public static int Compare_Name(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // A null name sorts first. x is checked before y, so two null names return -1.
            if (x.Item1.Name == null)
            {
                return -1;
            }
            if (y.Item1.Name == null)
            {
                return 1;
            }
            // An ordinal comparison orders by UTF-16 code unit values without regard to culture,
            // so uppercase ASCII letters come before lowercase ones.
            result = string.CompareOrdinal(x.Item1.Name, y.Item1.Name);
            if (result != 0)
            {
                return result;
            }
            return Compare_Base(x, y);
        }

        public static int Compare_Name_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // CheckParameter has already rejected a null MainItem, so both tuples are complete and
            // the tuple check inside Compare_Name passes.
            return Compare_Name(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        // 총 공격력으로 내림차순 정렬한다.
        public static int Compare_TotalAttackPower(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }

            // 팀공격력
            int t1_leaderId = G.Uc.Teams[G.MainContext.TeamId].Members[0];
            // The current team is G.Uc.Teams indexed by G.MainContext.TeamId, and its first member
            // id is taken as the leader. Member ids of 0 are empty slots and are skipped, so only
            // filled slots contribute items.
            var t1_Items = new List<UserItem>();
            foreach (var m in G.Uc.Teams[G.MainContext.TeamId].Members)
            {
                if (m != 0)
                {
                    t1_Items.Add(G.Uc.Items[m]);
                }
            }

            LeaderSkillItem[] leaderSkillItem1 = null;
            if (t1_leaderId != 0)
            {
                leaderSkillItem1 = G.Uc.Items[t1_leaderId].LeaderSkillItems;
            }

            // Each candidate is scored as the current team plus that character. ToList makes a
            // separate copy for x and for y, so adding one candidate's item does not show up in
            // the other's list.
            var char1_Items = t1_Items.ToList();
            char1_Items.Add(x.Item2);

            var char2_Items = t1_Items.ToList();
            char2_Items.Add(y.Item2);
            // The team leader's skills are joined with the candidate's own leader skills. When the
            // leader slot is empty, leaderSkillItem1 stays null.
            var leaderSkillItems = GameRule.ConcatenateLeaderSkillItems(leaderSkillItem1, x.Item2.LeaderSkillItems);
            var char1_Power = GameRule.Data.GetTeamAttackPower(leaderSkillItems, char1_Items.ToArray());

            var leaderSkillItems2 = GameRule.ConcatenateLeaderSkillItems(leaderSkillItem1, y.Item2.LeaderSkillItems);
            var char2_Power = GameRule.Data.GetTeamAttackPower(leaderSkillItems2, char2_Items.ToArray());

            // Higher team power sorts first; for example, 5000 for x and 4800 for y give -200, so
            // x comes first.
            result = char2_Power - char1_Power;
            return result != 0 ? result : Compare_Base(x, y);
        }

        public static int Compare_TotalAttackPower_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_TotalAttackPower(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        public static int Compare_CoolTime(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // 영웅 게임으로인해 본인 것이 누락되는 경우가 발생함.
            // 이러한 경우 -1 을 반환 하도록 변경합니다.
            var friend_X = G.Uc.GetFriend(x.Item1.Uid);
            // A user missing from the friend list sorts first. x is checked before y is looked up,
            // so if both are missing the result is -1.
            if (friend_X == null)
                return -1;

            var char1_Coplay = G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, friend_X.CoplayLastTime, friend_X.CoplayCoolTime);
            var friend_Y = G.Uc.GetFriend(y.Item1.Uid);
            if (friend_Y == null)
                return 1;

            var char2_Coplay = G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, friend_Y.CoplayLastTime, friend_Y.CoplayCoolTime);
            // Sorts by remaining coplay cooldown, ascending, so users who are ready sooner come
            // first; for example, 30 for x and 0 for y give 30, which puts y ahead.
            result = char1_Coplay - char2_Coplay;
            return result != 0 ? result : Compare_Base(x, y);
        }

        public static int Compare_CoolTime_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_CoolTime(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        // 마지막 접속시간으로 내림차순 정렬한다.
        public static int Compare_LastOnlineTime(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // Negating CompareTo puts the more recent online time first.
            result = -x.Item1.LastOnlineTime.CompareTo(y.Item1.LastOnlineTime);
            if (result != 0)
            {
                return result;
            }
            return Compare_Base(x, y);
        }

        public static int Compare_LastOnlineTime_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_LastOnlineTime(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        // 대회순위 오름차순 정렬한다.
        public static int Compare_RankAscending(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // A lower Rank value sorts first.
            result = x.Item1.Rank.CompareTo(y.Item1.Rank);
            if (result != 0)
            {
                return result;
            }
            return Compare_Base(x, y);
        }

        public static int Compare_RankAscending_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_RankAscending(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        // 대회순위 내림차순 정렬한다.
        public static int Compare_RankDescending(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // Negating CompareTo puts a higher Rank value first; ties on rank fall back to
            // Compare_Base.
            result = -x.Item1.Rank.CompareTo(y.Item1.Rank);
            if (result != 0)
            {
                return result;
            }
            return Compare_Base(x, y);
        }

        public static int Compare_RankDescending_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_RankDescending(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        // 메인 스테이지 오름차순 정렬한다.
        public static int Compare_MainStage(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // A lower MainStage value sorts first.
            result = x.Item1.MainStage.CompareTo(y.Item1.MainStage);
            if (result != 0)
            {
                return result;
            }
            return Compare_Base(x, y);
        }

        public static int Compare_MainStage_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_MainStage(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        // 캐릭터 등급 내림차순 정렬한다.
        public static int Compare_CharacterGrade(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // Sorts by grade, descending; for example, grades 3 for x and 5 for y give 2, so y
            // comes first.
            result = y.Item2.GetDescriptor().Grade - x.Item2.GetDescriptor().Grade;
            return result != 0 ? result : Compare_Base(x, y);
        }

        public static int Compare_CharacterGrade_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_CharacterGrade(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        public static int Compare_CharacterElement(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // Sorts by element, ascending by the element's integer value.
            result = (int)x.Item2.GetDescriptor().Element - (int)y.Item2.GetDescriptor().Element;
            return result != 0 ? result : Compare_Base(x, y);
        }

        public static int Compare_CharacterElement_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_CharacterElement(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        public static int Compare_CharacterClass(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // Sorts class ascending by GetSortOrder, whereas the class tie-break in Compare_Base
            // orders by the raw class value, descending.
            result = x.Item2.GetDescriptor().Class.GetSortOrder() - y.Item2.GetDescriptor().Class.GetSortOrder();
            return result != 0 ? result : Compare_Base(x, y);
        }

        public static int Compare_CharacterClass_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_CharacterClass(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        // 캐릭터 레벨 내림차순 정렬한다.
        public static int Compare_CharacterLevelDescending(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // Sorts by level, higher first, and returns -1 or 1 rather than a difference of
            // levels.
            if (y.Item2.Level < x.Item2.Level)
            {
                return -1;
            }
            else if (y.Item2.Level > x.Item2.Level)
            {
                return 1;
            }
            return Compare_Base(x, y);
        }

        public static int Compare_CharacterLevelDescending_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_CharacterLevelDescending(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        // 캐릭터 공격력 내림차순 정렬한다.
        public static int Compare_CharacterAttackPower(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }

            // There is no separate key here, so this ordering equals Compare_Base, whose first key
            // is base attack power.
            return Compare_Base(x, y);
        }

        public static int Compare_CharacterAttackPower_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_CharacterAttackPower(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        // NPC 유저를 우선순위로 정렬한다.
        public static int Compare_Npc(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            // Users whose Uid passes IsNpcUid come before those that pass IsNotNpcUid. Two users
            // of the same kind fall through to the next checks.
            if (x.Item1.Uid.IsNpcUid() && y.Item1.Uid.IsNotNpcUid())
            {
                return -1;
            }
            if (x.Item1.Uid.IsNotNpcUid() && y.Item1.Uid.IsNpcUid())
            {
                return 1;
            }
            // Users of the same kind are then ordered by team attack power, which itself falls
            // back to Compare_Base on a tie.
            result = Compare_TotalAttackPower(x, y);
            if (result != 0)
            {
                return result;
            }
            return Compare_Base(x, y);
        }

        public static int Compare_Npc_Simple(UserDigestData x, UserDigestData y)
        {
            int result;
            if (!CheckParameter(x, y, out result))
            {
                return result;
            }
            return Compare_Npc(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
        }

        public static bool CheckParameter(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y, out int result)
        {
            // The same reference, including both being null, counts as equal. After that, a null
            // tuple sorts before a non-null one.
            if (x == y)
            {
                result = 0;
                return false;
            }
            if (x == null)
            {
                result = -1;
                return false;
            }
            if (y == null)
            {
                result = 1;
                return false;
            }
            // Two tuples whose parts are all null count as equal. Otherwise a tuple with any null
            // part sorts first, with x checked before y.
            if (x.Item1 == null && x.Item2 == null && y.Item1 == null && y.Item2 == null)
            {
                result = 0;
                return false;
            }
            if (x.Item1 == null || x.Item2 == null)
            {
                result = -1;
                return false;
            }
            if (y.Item1 == null || y.Item2 == null)
            {
                result = 1;
                return false;
            }
            // This returns true only when both tuples and all four of their parts are non-null.
            // Callers go on to compare their own key only in that case.
            result = 0;
            return true;
        }

        public static bool CheckParameter(UserDigestData x, UserDigestData y, out int result)
        {
            // The same reference counts as equal, and a null digest sorts before a non-null one.
            if (x == y)
            {
                result = 0;
                return false;
            }
            if (x == null)
            {
                result = -1;
                return false;
            }
            if (y == null)
            {
                result = 1;
                return false;
            }

            // 간소화된 데이터일 경우에는 메인 캐릭터가 포함되어 있지 않다.
            if (x.MainItem == null)
            {
                // A digest without MainItem sorts first. x is checked before y, so two such
                // digests give -1.
                result = -1;
                return false;
            }
            if (y.MainItem == null)
            {
                result = 1;
                return false;
            }
            result = 0;
            return true;
        }

        // 유저를 검색하는 기준입니다.
        public enum Criteria
        {
            /// <summary>
            /// Each value is given explicitly in steps of ten, so reordering the declarations does
            /// not change any member's number. This enum is separate from UserSort.Criteria, which
            /// the lookup methods index by.
            /// </summary>
            None = 0,
            Fame = 10,
            LeaderEffect = 20,
            Skill = 30,
            User = 40, Guild = 50, Nickname = 60,
        }
    }
}
