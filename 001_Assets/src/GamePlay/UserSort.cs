/*
 * Supplies sort comparisons for user lists, where each entry pairs a UserDigestData with a
 * UserItem, plus "simple" variants that take a UserDigestData alone. A Criteria value selects a
 * comparison by its position in the enum's value order, which indexes the parallel Comparisons and
 * SimpleComparisons arrays. Each comparison first calls CheckParameter to settle identical or null
 * arguments, then compares its own key and falls back to Compare_Base to break ties. Simple
 * variants pair each user with its MainItem and delegate to the tuple version. A negative result
 * puts x first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

namespace Data
{
	public static partial class UserSort
	{
		#region Nested types

		/// <summary>
		/// The numeric values are not array indices; only their ascending order matters to
		/// GetComparison and GetSimpleComparison.
		/// </summary>
		public enum Criteria
		{
			None = 0,
			TotalAttackPower = 10,
			CoolTime = 20,
			Name = 30,
			LastOnlineTime = 40,
			RankAscending = 50,
			RankDescending = 51,
			MainStage = 60,
			CharacterGrade = 70,
			CharacterElement = 80,
			CharacterClass = 90,
			CharacterLevelDescending = 100,
			CharacterAttackPower = 110,
			Npc = 120,
			CoplayBonus = 130,
			Connection = 140, GamePointRequest = 150, GamePointSend = 160, Level = 170, LoginRecentOrder = 180, LoginOldOrder = 190, StageLow = 200,
			StageHigh = 210, NicknameLow = 220, NicknameHigh = 230, BestFriend = 240, PowerHigh = 250, PowerLow = 260,
		}

		#endregion

		/// <summary>
		/// The position of each entry must match the position of its Criteria value in ascending
		/// value order. The fifteenth entry, at position 14, belongs to CoplayBonus and does no
		/// ordering.
		/// </summary>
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
			Compare_None,
		};

		/// <summary>
		/// Parallel to Comparisons, entry for entry, so both lookups resolve a criterion to the
		/// same kind of ordering.
		/// </summary>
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
			Compare_None_Simple,
		};

		public static Comparison<Tuple<UserDigestData, UserItem>> GetComparison(Criteria criteria)
		{
			// Enum.GetValues returns the values in ascending order, so IndexOf gives a rank, not
			// the numeric value. For example, Npc (120) has rank 13 and picks Compare_Npc.
			return Comparisons[Array.IndexOf<Criteria>((Criteria[])Enum.GetValues(typeof(Criteria)), criteria)];
		}

		public static Comparison<UserDigestData> GetSimpleComparison(Criteria criteria)
		{
			// Uses the same rank lookup as GetComparison.
			return SimpleComparisons[Array.IndexOf<Criteria>((Criteria[])Enum.GetValues(typeof(Criteria)), criteria)];
		}

		/// <summary>
		/// Ranks users whose coplay cooldown has run out ahead of users still cooling down. Two
		/// users in the same state compare equal, and no tie-breaker is applied.
		/// </summary>
		public static int Compare_CoplayActivate(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			var xFriend = G.Uc.GetFriend(x.Uid);
			var yFriend = G.Uc.GetFriend(y.Uid);

			// A user with no friend entry counts as having zero time left, so they rank with the
			// ready users.
			var x_leftCoolTime = xFriend != null ? G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, xFriend.CoplayLastTime, xFriend.CoplayCoolTime) : 0;
			var y_leftCoolTime = yFriend != null ? G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, yFriend.CoplayLastTime, yFriend.CoplayCoolTime) : 0;

			if (x_leftCoolTime == 0 && y_leftCoolTime > 0)
				return -1;

			if (y_leftCoolTime == 0 && x_leftCoolTime > 0)
				return 1;

			return 0;
		}

		public static int Compare_None(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			return 0;
		}

		public static int Compare_None_Simple(UserDigestData x, UserDigestData y)
		{
			return 0;
		}

		/// <summary>
		/// Final tie-breaker that looks only at the UserItem. Higher base attack power comes first,
		/// then higher grade, then lower element value, then higher class value, then higher
		/// descriptor Id.
		/// </summary>
		public static int Compare_Base(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			// The subtraction runs y minus x so that the larger value sorts first. For example,
			// bases of 300 for x and 500 for y give 200, which puts y first.
			result = GameRule.Data.GetBaseAttackPower(y.Item2) - GameRule.Data.GetBaseAttackPower(x.Item2);
			if (result != 0)
				return result;

			var xDescriptor = x.Item2.GetDescriptor();
			var yDescriptor = y.Item2.GetDescriptor();

			if (xDescriptor.Grade != yDescriptor.Grade)
				return yDescriptor.Grade - xDescriptor.Grade;

			// Unlike the other keys, element is ascending: x minus y.
			if (xDescriptor.Element != yDescriptor.Element)
				return (int) xDescriptor.Element - (int) yDescriptor.Element;

			if (xDescriptor.Class != yDescriptor.Class)
				return (int) yDescriptor.Class - (int) xDescriptor.Class;

			return yDescriptor.Id - xDescriptor.Id;
		}

		/// <summary>
		/// Sorts by name in ordinal order, meaning code-unit values and case-sensitive. Equal names
		/// fall back to Compare_Base.
		/// </summary>
		public static int Compare_Name(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			// A null name sorts before any real name.
			if (x.Item1.Name == null)
				return -1;

			if (y.Item1.Name == null)
				return 1;

			result = String.CompareOrdinal(x.Item1.Name, y.Item1.Name);
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		/// <summary>
		/// Wraps each digest with its MainItem. CheckParameter has already ensured that MainItem is
		/// non-null.
		/// </summary>
		public static int Compare_Name_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_Name(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                    Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		/// <summary>
		/// Ranks each candidate by the total attack power the current team would have with that
		/// candidate's item added. The higher resulting total comes first.
		/// </summary>
		public static int Compare_TotalAttackPower(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			// The team is read from global state through G.MainContext.TeamId, and Members[0] is
			// treated as the leader.
			var leaderUid = G.Uc.Teams[G.MainContext.TeamId].Members[0];
			var teamItems = new List<UserItem>();

			foreach (var uid in G.Uc.Teams[G.MainContext.TeamId].Members)
			{
				// A uid of 0 marks an empty slot and is skipped.
				if (uid != 0)
					teamItems.Add(G.Uc.Items[uid]);
			}

			LeaderSkillItem[] leaderSkillItems = null;
			if (leaderUid != 0)
				leaderSkillItems = G.Uc.Items[leaderUid].LeaderSkillItems;

			// ToList makes a separate copy for each candidate, so adding x's item does not leak
			// into y's list.
			var xTeamItems = teamItems.ToList();
			xTeamItems.Add(x.Item2);

			var yTeamItems = teamItems.ToList();
			yTeamItems.Add(y.Item2);

			// The leader's skills, or null when there is no leader, are combined with the
			// candidate's own leader skills before the total is computed.
			var xLeaderSkillItems = GameRule.ConcatenateLeaderSkillItems(leaderSkillItems, x.Item2.LeaderSkillItems);
			var xRecalculatedTotalAttackPower = GameRule.Data.GetTeamAttackPower(xLeaderSkillItems, xTeamItems.ToArray());
			var yLeaderSkillItems = GameRule.ConcatenateLeaderSkillItems(leaderSkillItems, y.Item2.LeaderSkillItems);
			var yRecalculatedTotalAttackPower = GameRule.Data.GetTeamAttackPower(yLeaderSkillItems, yTeamItems.ToArray());

			// For example, totals of 5000 with x and 4800 with y give -200, which puts x first.
			result = yRecalculatedTotalAttackPower - xRecalculatedTotalAttackPower;

			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_TotalAttackPower_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_TotalAttackPower(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                                Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		/// <summary>
		/// Sorts by coplay cooldown still remaining, shortest first. Users without a friend entry
		/// count as 0, so they lead.
		/// </summary>
		public static int Compare_CoolTime(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			var xFriend = G.Uc.GetFriend(x.Item1.Uid);
			var yFriend = G.Uc.GetFriend(y.Item1.Uid);

			var leftCoolTime_x = xFriend != null ? G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, xFriend.CoplayLastTime, xFriend.CoplayCoolTime) : 0;
			var leftCoolTime_y = yFriend != null ? G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, yFriend.CoplayLastTime, yFriend.CoplayCoolTime) : 0;

			result = leftCoolTime_x - leftCoolTime_y;
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_CoolTime_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_CoolTime(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                        Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		public static int Compare_LastOnlineTime(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;
			
			// The negation reverses CompareTo, so the most recent online time comes first.
			result = -x.Item1.LastOnlineTime.CompareTo(y.Item1.LastOnlineTime);
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_LastOnlineTime_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_LastOnlineTime(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                              Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		public static int Compare_RankAscending(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			// Lower rank sorts first. Compare_RankDescending is the same comparison negated.
			result = x.Item1.Rank.CompareTo(y.Item1.Rank);
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_RankAscending_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_RankAscending(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                             Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		public static int Compare_RankDescending(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			result = -x.Item1.Rank.CompareTo(y.Item1.Rank);
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_RankDescending_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_RankDescending(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                              Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		public static int Compare_MainStage(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;
			
			// Lower main stage sorts first.
			result = x.Item1.MainStage.CompareTo(y.Item1.MainStage);
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_MainStage_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_MainStage(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                         Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		public static int Compare_CharacterGrade(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			// Higher grade sorts first.
			result = y.Item2.GetDescriptor().Grade - x.Item2.GetDescriptor().Grade;
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_CharacterGrade_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_CharacterGrade(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                              Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		public static int Compare_CharacterElement(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			// Lower element value sorts first.
			result = (int)x.Item2.GetDescriptor().Element - (int)y.Item2.GetDescriptor().Element;
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_CharacterElement_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_CharacterElement(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                                Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		public static int Compare_CharacterClass(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			// Orders by the class's GetSortOrder value, ascending, rather than by the raw enum
			// value. Compare_Base uses the raw value instead.
			result = x.Item2.GetDescriptor().Class.GetSortOrder() - y.Item2.GetDescriptor().Class.GetSortOrder();
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_CharacterClass_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_CharacterClass(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                              Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		public static int Compare_CharacterLevelDescending(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			// Higher level sorts first.
			if (y.Item2.Level < x.Item2.Level)
				return -1;

			if (y.Item2.Level > x.Item2.Level)
				return 1;

			return Compare_Base(x, y);
		}

		public static int Compare_CharacterLevelDescending_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_CharacterLevelDescending(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                                        Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		/// <summary>
		/// Adds no key of its own; Compare_Base already leads with base attack power.
		/// </summary>
		public static int Compare_CharacterAttackPower(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_CharacterAttackPower_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_CharacterAttackPower(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                                    Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		/// <summary>
		/// Ranks NPC uids ahead of non-NPC uids. Within each group, it orders by team total attack
		/// power, then by Compare_Base.
		/// </summary>
		public static int Compare_Npc(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			if (Npc.IsNpcUid(x.Item1.Uid) && Npc.IsNotNpcUid(y.Item1.Uid))
				return -1;

			if (Npc.IsNotNpcUid(x.Item1.Uid) && Npc.IsNpcUid(y.Item1.Uid))
				return 1;

			// Compare_TotalAttackPower already ends in Compare_Base, so a zero here means
			// Compare_Base also returned 0.
			result = Compare_TotalAttackPower(x, y);
			if (result != 0)
				return result;

			return Compare_Base(x, y);
		}

		public static int Compare_Npc_Simple(UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;

			return Compare_Npc(Tuple.Create<UserDigestData, UserItem>(x, x.MainItem),
			                   Tuple.Create<UserDigestData, UserItem>(y, y.MainItem));
		}

		/// <summary>
		/// Returns false when the comparison is already decided, with that decision in result.
		/// Returns true, with result set to 0, only when both tuples and both items in each are
		/// non-null.
		/// </summary>
		public static bool CheckParameter(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y, out int result)
		{
			// Reference equality also covers both being null.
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

			// If every item in both tuples is null, the two are treated as equal.
			if (x.Item1 == null && x.Item2 == null && y.Item1 == null && y.Item2 == null)
			{
				result = 0;
				return false;
			}

			// An incomplete x sorts first, even when y is also incomplete.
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

			result = 0;
			return true;
		}

		/// <summary>
		/// Works like the tuple overload, but it also requires MainItem so that the simple wrappers
		/// can build complete tuples.
		/// </summary>
		public static bool CheckParameter(UserDigestData x, UserDigestData y, out int result)
		{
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

			// A digest without a main item sorts before one that has one.
			if (x.MainItem == null)
			{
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
	}
}
