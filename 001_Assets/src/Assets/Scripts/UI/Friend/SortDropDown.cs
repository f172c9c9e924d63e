/*
 * Drives a sort or filter dropdown whose options depend on SortType: each type maps to a fixed
 * array of enum values, which the popup shows as text. SetValue fills the popup and selects the
 * entry that matches the chosen value, optionally reading a saved choice from PlayerPrefs under a
 * key. OnSortListValueChange maps the popup's text back to a value, saves it under the same key
 * and raises ValueChanged. Start runs SetValue with InitValue and no key, so a later SetValue call
 * with a key replaces that setup. Text links both directions, so each criterion must produce
 * distinct text.
 */
using UnityEngine;
using System;
using Core.Utility;

public class SortDropDown : MonoBehaviour
{
	/// <summary>
	/// Popup whose items are rebuilt on every SetValue; its selected text is the only input
	/// OnSortListValueChange reads.
	/// </summary>
	public UIPopupList PopupList;
	/// <summary>
	/// Chooses both the criteria array (Criterias) and the enum used to turn values into text
	/// (GetCriteriaText); changing it after SetValue leaves the popup holding items for the old
	/// type.
	/// </summary>
	public ListType SortType;
	/// <summary>
	/// Value selected when Start runs; if it is not in the array for SortType, the popup shows an
	/// empty title.
	/// </summary>
	public int InitValue;

	/// <summary>
	/// PlayerPrefs key set by the last SetValue call; null or empty turns off both loading and
	/// saving.
	/// </summary>
	private string _prefsKey;
	/// <summary>
	/// Selected criterion stored as its int enum value, not as an index into the popup.
	/// </summary>
	private int _value;
	public int Value { get { return _value; } }

	/// <summary>
	/// None has no criteria array and Criterias returns null for it, so SetValue and
	/// OnSortListValueChange need one of the other types set.
	/// </summary>
	public enum ListType
	{
		None,                       
		Inventory,
		SoulStoneInventory,
		Guild,
        GuildMember,
		Coplay,	
		CoplayFilter,			
		Kakao,					
		GameFriend,				
		GameFriendMate,			
		GroupMate,
        Group,
        FriendRaidPane,
	}

	/// <summary>
	/// Array order is the order of items in the popup. Values from different enums share the same
	/// int range, so for each SortType the array and GetCriteriaText must use the same enum.
	/// </summary>
	private static readonly int[] InventorySortCriterias = new int[] { (int)Data.ItemSort.Criteria.Acquired,
                                                                     (int)Data.ItemSort.Criteria.ItemType,
                                                                     (int)Data.ItemSort.Criteria.Rarity,
                                                                     (int)Data.ItemSort.Criteria.Level,
                                                                     (int)Data.ItemSort.Criteria.Potential,
                                                                     (int)Data.ItemSort.Criteria.Id,
                                                                     (int)Data.ItemSort.Criteria.Reservation,
                                                                     (int)Data.ItemSort.Criteria.Cost };

	private static readonly int[] SoulStoneInventorySortCriterias = new int[] { (int)Data.SoulStoneSort.Criteria.Acquired,
                                                                               (int)Data.SoulStoneSort.Criteria.Rarity,
                                                                               (int)Data.SoulStoneSort.Criteria.Skill };

	private static readonly int[] GuildSortCriterias = new int[] { (int)Data.GuildSort.Criteria.OpenStatus };
    private static readonly int[] GuildMemberSortCriterias = new int[] { (int)Data.GuildMemberSort.Criteria.Role,
                                                                (int)Data.GuildMemberSort.Criteria.Level,
                                                                (int)Data.GuildMemberSort.Criteria.Tower,
                                                                (int)Data.GuildMemberSort.Criteria.Rank,
                                                                (int)Data.GuildMemberSort.Criteria.Contribution,
                                                                (int)Data.GuildMemberSort.Criteria.ContributionMax,
                                                                (int)Data.GuildMemberSort.Criteria.ContributionDailyMax,
                                                                (int)Data.GuildMemberSort.Criteria.LastCheckIn };

	private static readonly int[] CoplaySortCriterias = new int[] { 
		(int)Data.UserSort.Criteria.Connection,
		(int)Data.UserSort.Criteria.GamePointRequest,
		(int)Data.UserSort.Criteria.GamePointSend,
		(int)Data.UserSort.Criteria.Level,
		(int)Data.UserSort.Criteria.LoginRecentOrder,
		(int)Data.UserSort.Criteria.LoginOldOrder,
		(int)Data.UserSort.Criteria.StageLow,
		(int)Data.UserSort.Criteria.StageHigh,
		(int)Data.UserSort.Criteria.NicknameLow,
		(int)Data.UserSort.Criteria.NicknameHigh,
		(int)Data.UserSort.Criteria.BestFriend,
	};

	private static readonly int[] CoplayFilterCriterias = new int[] { 
		(int)Data.UserFilter.Criteria.User,
		(int)Data.UserFilter.Criteria.Guild,
		(int)Data.UserFilter.Criteria.Nickname,
	};

	/// <summary>
	/// Kakao, GameFriend and GameFriendMate list the same three user criteria in the same order.
	/// </summary>
	private static readonly int[] KakaoSortCriterias = new int[] { 
		(int)Data.UserSort.Criteria.PowerHigh,
		(int)Data.UserSort.Criteria.PowerLow,
		(int)Data.UserSort.Criteria.NicknameLow,
	};

	private static readonly int[] GameFriendSortCriterias = new int[] { 
		(int)Data.UserSort.Criteria.PowerHigh,
		(int)Data.UserSort.Criteria.PowerLow,
		(int)Data.UserSort.Criteria.NicknameLow,
	};

	private static readonly int[] GameFriendMateSortCriterias = new int[] { 
		(int)Data.UserSort.Criteria.PowerHigh,
		(int)Data.UserSort.Criteria.PowerLow,
		(int)Data.UserSort.Criteria.NicknameLow,
	};

	private static readonly int[] GroupMateSortCriterias = new int[] { 
		(int)Data.UserSort.Criteria.Level,
		(int)Data.UserSort.Criteria.LoginRecentOrder,
		(int)Data.UserSort.Criteria.LoginOldOrder,
		(int)Data.UserSort.Criteria.StageLow,
		(int)Data.UserSort.Criteria.StageHigh,
		(int)Data.UserSort.Criteria.PowerHigh,
		(int)Data.UserSort.Criteria.PowerLow,
		(int)Data.UserSort.Criteria.NicknameLow,
	};

    /// <summary>
    /// Group lists the same eight criteria as GroupMate in a different order, starting with
    /// PowerLow.
    /// </summary>
    private static readonly int[] GroupSortCriterias = new int[] { 
		(int)Data.UserSort.Criteria.PowerLow,
		(int)Data.UserSort.Criteria.PowerHigh,
		(int)Data.UserSort.Criteria.NicknameLow,
		(int)Data.UserSort.Criteria.StageHigh,
		(int)Data.UserSort.Criteria.StageLow,
		(int)Data.UserSort.Criteria.LoginOldOrder,
        (int)Data.UserSort.Criteria.LoginRecentOrder,
        (int)Data.UserSort.Criteria.Level
	};

    private static readonly int[] FriendRaidPaneSortCriterias = new int[] { 
   		(int)Data.FriendRaidSort.Criteria.Recent,
		(int)Data.FriendRaidSort.Criteria.Level,
    };

	/// <summary>
	/// Returns the shared static array for SortType, or null for None; callers only read it.
	/// </summary>
	private int[] Criterias
	{
		get
		{
			if (SortType == ListType.Inventory)
			{
				return InventorySortCriterias;
			}
			else if (SortType == ListType.SoulStoneInventory)
			{
				return SoulStoneInventorySortCriterias;
			}
			else if (SortType == ListType.Guild)
			{
				return GuildSortCriterias;
			}
			else if (SortType == ListType.GuildMember)
			{
				return GuildMemberSortCriterias;
			}
			else if (SortType == ListType.Coplay)
			{
				return CoplaySortCriterias;
			}
			else if (SortType == ListType.CoplayFilter)
			{
				return CoplayFilterCriterias;
			} 
			else if (SortType == ListType.Kakao)
			{
				return KakaoSortCriterias;
			}
			else if (SortType == ListType.GameFriend)
			{
				return GameFriendSortCriterias;
			}
			else if (SortType == ListType.GameFriendMate)
			{
				return GameFriendMateSortCriterias;
			}
			else if (SortType == ListType.GroupMate)
			{
				return GroupMateSortCriterias;
			}
			else if (SortType == ListType.Group)
			{
				return GroupSortCriterias;
			}
            else if (SortType == ListType.FriendRaidPane)
            {
                return FriendRaidPaneSortCriterias;
            }
			
			return null;
		}
	}

	/// <summary>
	/// Invoked with the new Value after the user picks an entry and after that value is saved.
	/// </summary>
	public Action<int> ValueChanged;

	protected void Start()
	{
		SetValue(InitValue);
	}

	/// <summary>
	/// With a key, a value saved earlier under it wins and value is only the fallback; e.g. for
	/// Inventory, if the key holds the int of Rarity, passing Acquired still selects Rarity.
	/// Passing no key clears any key set by an earlier call.
	/// </summary>
	public void SetValue(int value, string prefKey = null)
	{
		_prefsKey = prefKey;

		_value = !string.IsNullOrEmpty(_prefsKey) ? 
			PlayerPrefs.GetInt(_prefsKey, value) : value;

		// Stays empty when _value matches no criterion, leaving the popup with no selected title.
		string currentTitle = string.Empty;

		PopupList.items.Clear(); // PopupList.Clear()는 다른 컨트롤을 닫아버리므로 쓰지 않는다.
		foreach (int criteria in Criterias)
		{
			PopupList.items.Add(GetCriteriaText(criteria));

			// Compares enum values, so the match does not depend on where the criterion sits in
			// the array.
			if (_value == criteria)
			{
				currentTitle = GetCriteriaText(criteria);
			}
		}

		PopupList.value = currentTitle;
	}

	/// <summary>
	/// Reverse lookup by text: every criterion is compared, and if none matches, _value keeps its
	/// previous value but is still saved and reported.
	/// </summary>
	public void OnSortListValueChange()
	{
		foreach (int criteria in Criterias)
		{
			if (GetCriteriaText(criteria) == PopupList.value)
			{
				_value = criteria;
			}
		}

		if (!string.IsNullOrEmpty(_prefsKey))
		{
			PlayerPrefs.SetInt(_prefsKey, _value);
			// Writes the changed preference to disk now instead of waiting for the application to
			// quit.
			PlayerPrefs.Save();
		}

		if (ValueChanged != null)
		{
			ValueChanged(Value);
		}
	}

	/// <summary>
	/// Casts the int to the enum for SortType and formats it with a prefix naming that enum. Types
	/// not tested here (Coplay, Kakao, GameFriend, GameFriendMate, GroupMate, Group) fall through
	/// to the user sort enum with the User prefix.
	/// </summary>
	string GetCriteriaText(int criteria)
	{
		if (SortType == ListType.Inventory)
		{
			return ((Data.ItemSort.Criteria)criteria).Str("Item");
		}
		else if (SortType == ListType.SoulStoneInventory)
		{
			return ((Data.SoulStoneSort.Criteria)criteria).Str("SoulStone");
		}
		else if (SortType == ListType.CoplayFilter)
		{
			return ((Data.UserFilter.Criteria)criteria).Str("UserFilter");
		}
		else if (SortType == ListType.Guild)
        {
            return ((Data.GuildSort.Criteria)criteria).Str("Guild");
        }
        else if (SortType == ListType.GuildMember)
        {
            return ((Data.GuildMemberSort.Criteria)criteria).Str("GuildMember");
        }
        else if (SortType == ListType.FriendRaidPane)
        {
            return ((Data.FriendRaidSort.Criteria)criteria).Str("FriendRaid");
        }

		return ((Data.UserSort.Criteria)criteria).Str("User");
	}


}
