/*
 * The static constructor appends comparers to Comparisons and SimpleComparisons, and each entry's
 * position is its criterion's index. An entry is either a named comparer or one built by By, which
 * compares one key of the user digest and uses Compare_Base on ties. SimpleComparisons gets a
 * wrapper for each new entry that pairs a digest with its MainItem.
 */
using System;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

namespace Data
{
	// The friend, coplay and group lists' criteria (Connection .. PowerLow): their comparers follow the
	// first ones in Comparisons/SimpleComparisons, in the order of the values.
	public static partial class UserSort
	{
		static UserSort()
		{
			// For GamePointSend the key 0 means coplay still gives friend points, so those users
			// come first.
			var more = new Comparison<Tuple<UserDigestData, UserItem>>[]
			{
				Compare_LastOnlineTime,                                    // Connection: the last connected first
				By(u => G.Uc.Posts.Count(p => p.Value.SenderUid == u.Uid), true), // GamePointRequest: most points waiting from them
				By(u => CanGetFriendPoint(u.Uid) ? 0 : 1, false),          // GamePointSend: coplay still gives them friend points
				By(u => u.Level, true),
				Compare_LastOnlineTime,                                    // LoginRecentOrder
				By(u => u.LastOnlineTime, false),                          // LoginOldOrder
				Compare_MainStage,                                         // StageLow
				By(u => u.MainStage, true),                                // StageHigh
				Compare_Name,                                              // NicknameLow
				By(u => u.Name ?? string.Empty, true, StringComparer.Ordinal), // NicknameHigh
				Compare_BestFriend,
				Compare_Base,                                              // PowerHigh
				Compare_PowerLow,
			};
			// Static field initializers run before this body, so the arrays already hold their
			// first entries; reordering them would shift every criterion index.
			Comparisons = Comparisons.Concat(more).ToArray();
			SimpleComparisons = SimpleComparisons.Concat(more.Select(c => (Comparison<UserDigestData>)((x, y) => CompareSimple(c, x, y)))).ToArray();
		}

		static int CompareSimple(Comparison<Tuple<UserDigestData, UserItem>> comparison, UserDigestData x, UserDigestData y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;
			// Each digest's MainItem becomes the pair's item.
			return comparison(Tuple.Create(x, x.MainItem), Tuple.Create(y, y.MainItem));
		}

		static Comparison<Tuple<UserDigestData, UserItem>> By<T>(Func<UserDigestData, T> key, bool descending, System.Collections.Generic.IComparer<T> comparer = null)
		{
			// Without a comparer the key type's default order is used; NicknameHigh passes an
			// ordinal string comparer.
			comparer = comparer ?? System.Collections.Generic.Comparer<T>.Default;
			return (x, y) =>
			{
				int result;
				if (CheckParameter(x, y, out result) == false)
					return result;
				result = comparer.Compare(key(x.Item1), key(y.Item1));
				// Descending negates the result; levels 30 and 20 compare as 1, which becomes -1
				// and puts 30 first.
				if (result != 0)
					return descending ? -result : result;
				return Compare_Base(x, y);
			};
		}

		static bool CanGetFriendPoint(int uid)
		{
			var friend = G.Uc.GetFriend(uid);
			// A friend gives points only while RewardCount is below the rule's maximum.
			return friend != null && friend.RewardCount < GameRule.Data.FriendRewardMaxCount;
		}

		// Friends before others, the longest friends first.
		public static int Compare_BestFriend(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;
			var xFriend = G.Uc.GetFriend(x.Item1.Uid);
			var yFriend = G.Uc.GetFriend(y.Item1.Uid);
			if ((xFriend == null) != (yFriend == null))
				return xFriend != null ? -1 : 1;
			// An earlier RegisterTime sorts first, so the oldest friendships lead; two non-friends
			// go straight to Compare_Base.
			if (xFriend != null && (result = xFriend.RegisterTime.CompareTo(yFriend.RegisterTime)) != 0)
				return result;
			return Compare_Base(x, y);
		}

		// The weakest main character first.
		public static int Compare_PowerLow(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
		{
			int result;
			if (CheckParameter(x, y, out result) == false)
				return result;
			// Swapping the arguments reverses Compare_Base, the PowerHigh order.
			return Compare_Base(y, x);
		}
	}
}
