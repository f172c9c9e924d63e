/*
 * Shows a list of users the player can send group requests to, in two modes: recommended users
 * fetched from the server, or users found by a name search. OnLoad hooks the virtual scroll view's
 * show and hide callbacks and starts in Recommend mode. OnShowDone and the search and refresh
 * buttons all go through ShowItems, which chooses a coroutine or the cached list based on
 * _viewType. Each coroutine fills its own list and adds one slot per UID. The scroll view then
 * calls OnShowItem with that UID, which looks the entry up in the list for the current mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Message;
using GameCommon.Model;
using GameCommon.Data;
using UnityEngine;

public class MainScene_Friend_GroupFriendMate_Request : MonoBehaviour
{
	public UIInput				SearchInput;
	public UIButton				SearchButton;
	public UIButton				RefreshButton;
	public UILabel				SearchNoResult;

	public UIScrollVirtualView	Slots;
	public GameObject			SlotTemplate;
	
	private List<UserDigestGroupData>	_searchItems;			//.. SW結果格納用
	/// <summary>
	/// A null or empty list makes ShowItems fetch recommendations from the server again; a filled
	/// list is reused.
	/// </summary>
	private List<UserDigestGroupData>	_recommendedItems;		//.. レコメンド格納用
	/// <summary>
	/// Decides both which list ShowItems fills and which list GetUserDigestGroupData searches, so
	/// it must match the slots currently added.
	/// </summary>
	private ViewType					_viewType;				//.. 現在表示中のタイプ
	
	public class Argument
	{
		public bool		RecommendFriend;				//.. フレンド推薦を行うか否か
	}
	private class UserDigestGroupData
	{
		public UserDigestData	UserData;	//.. UserDigest情報
		/// <summary>
		/// Set when the server's FullGroupUserList contains this user's UID; OnShowItem then dims
		/// the request button instead of binding it.
		/// </summary>
		public bool				IsGroupFull;						//.. グループにこれ以上加われない
	}
	public enum ViewType
	{
		Recommend,		//.. 推薦表示
		Search,			//.. 検索結果表示
	}


	public void OnLoad()
	{
		// These callbacks must be set before ShowItems adds any slot, because the view builds and
		// destroys slot objects through them.
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;

		_viewType		 = ViewType.Recommend;
	}

	/// <summary>
	/// OnShowDone
	/// </summary>
	public void OnShowDone()
	{
		ShowItems();
	}

	/// <summary>
	/// 検索ボタンを押された時のコールバック
	/// </summary>
	public void OnSearchButtonClick()
	{
		_viewType = ViewType.Search;
		ShowItems();
	}

	/// <summary>
	/// リフレッシュボタンを押された時のコールバック
	/// </summary>
	public void OnRefreshButtonClick()
	{
		// リフレッシュ見つかりませんでした文章は消しておく
		SearchNoResult.gameObject.SetActive(false);

		// 検索文字列はクリア
		SearchInput.value = string.Empty;

		// 推薦ユーザーを再度取得する
		_recommendedItems	= null;
		_viewType = ViewType.Recommend;

		ShowItems();
	}

	private void ShowItems()
	{
		if (_viewType == ViewType.Search)
		{
			// An empty search box does nothing here, so the slots from the previous mode stay on
			// screen.
			if (!string.IsNullOrEmpty(SearchInput.value))
			{
				StartCoroutine(ProcessSearch(SearchInput.value));
			}
		}
		else
		{
			if (_recommendedItems == null || _recommendedItems.Count == 0)
			{
				StartCoroutine(ProcessShowRecommendeds());
			}
			else
			{
				// Cleared before re-adding so each UID gets exactly one slot.
				Slots.Clear();

				// 既に自分のフレンドになっている対象は表示しない
				_recommendedItems.RemoveAll(i => G.Uc.Friends.ContainsKey(i.UserData.Uid));

				// 候補を上に詰めておく
				for (int i = 0; i < _recommendedItems.Count; i++)
				{
					// The UID is the slot id that the view later passes back to OnShowItem; 92 is
					// the height of each slot.
					Slots.AddItem(_recommendedItems[i].UserData.Uid, 92f);
				}
			}
		}
	}

	/// <summary>
	/// 検索処理
	/// </summary>
	/// <param name="userName">検索対象のユーザー名</param>
	private IEnumerator ProcessSearch(string userName)
	{
		if (G.Comm != null)
		{
			// Searching for the player's own name sends no request and ends with an empty list, so
			// the no-result label is shown.
			if (userName == G.Uc.User.Name)
			{
				_searchItems = new List<UserDigestGroupData>();
			}
			else
			{
				// SW
				var call = new Communicator.Call(new PqSearchUser { Name = userName });
				yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
				// Slots are cleared only after the reply arrives, so the old results stay visible
				// while the request is waiting.
				Slots.Clear();
				_searchItems = new List<UserDigestGroupData>();
				var pr = (PrSearchUser)call.Reply.Message;
	
				// A missing reply stops here with the slots already cleared and the no-result
				// label left as it was.
				if (pr == null)
					yield break;
	
				if (pr.ResultUserList != null)
				{
					foreach (var item in pr.ResultUserList)
					{
						// Entries with UID 0 are skipped and get no slot.
						if (item.Uid == 0)
						{
							continue;
						}
	
						UserDigestGroupData userData = new UserDigestGroupData { 
									UserData	   = item
									, IsGroupFull = (pr.FullGroupUserList != null && pr.FullGroupUserList.Contains(item.Uid)) };
						_searchItems.Add(userData);
						G.UserDigestCache.Set(item, UserDigestCache.DataType.Others);
					}
				}
			}
		}
		else
		{
			// SP
			Slots.Clear();
			// When G.Comm is null, the result is built from digest cache entries 1 and 2, and the
			// second one is marked group-full.
			this._searchItems = new List<UserDigestGroupData> {
				new UserDigestGroupData { UserData = G.UserDigestCache.Get(1), IsGroupFull = false }
				,new UserDigestGroupData { UserData = G.UserDigestCache.Get(2), IsGroupFull = true } };
		}

		if (this._searchItems.Count > 0)
		{
			// 見つかりましたのでいったん見つかりませんでしたのラベルみえなくする
			SearchNoResult.gameObject.SetActive(false);
			
			for (int i = 0; i < this._searchItems.Count; i++)
			{
				Slots.AddItem(this._searchItems[i].UserData.Uid, 92f);
			}
		}
		else
		{
			// 見つかりませんでした
			SearchNoResult.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// 推薦ユーザーを表示する処理
	/// </summary>
	private IEnumerator ProcessShowRecommendeds()
	{
		if (G.Comm == null)
			yield break;

		var call = new Communicator.Call(new PqSearchRecommendedUser());
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		// As in search, the old slots are cleared only after the reply arrives; a null reply or
		// list leaves _recommendedItems empty, so the next ShowItems fetches again.
		Slots.Clear();
		_recommendedItems = new List<UserDigestGroupData>();
		var pr = (PrSearchRecommendedUser)call.Reply.Message;

		if (pr == null || pr.ResultUserList == null)
			yield break;

		foreach (var item in pr.ResultUserList)
		{
			if (item.Uid == 0)
			{
				continue;
			}

			var userData		= new UserDigestGroupData {
										UserData	  = item
									  , IsGroupFull	  = (pr.FullGroupUserList != null && pr.FullGroupUserList.Contains(item.Uid)) };
			_recommendedItems.Add(userData);
			G.UserDigestCache.Set(item, UserDigestCache.DataType.Others);
		}

		// 推薦ユーザーをソートする
		SortRecommendedItems();

		// 候補を上に詰めておく
		for (int i = 0; i < _recommendedItems.Count; i++)
		{
			// The order comes from SortRecommendedItems: users whose group is not full come before
			// full ones, and within each half, users with the same rank as the player come first.
			// Inside each group, the server's order is kept.
			Slots.AddItem(_recommendedItems[i].UserData.Uid, 92f);
		}
	}

	/// <summary>
	/// 推薦ユーザーをソートする
	/// </summary>
	private void SortRecommendedItems()
	{
		// グループにフルでかつ乱位が同じユーザー
		var A = from i in _recommendedItems where i.IsGroupFull		   && i.UserData.Rank == G.Uc.User.Rank select i;
		// グループにフルでかつ乱位が異なるユーザー
		var B = from i in _recommendedItems where i.IsGroupFull		   && !(i.UserData.Rank == G.Uc.User.Rank) select i;
		// グループにフルでないかつ乱位が同じユーザー
		var C = from i in _recommendedItems where !i.IsGroupFull	   && i.UserData.Rank == G.Uc.User.Rank select i;
		// グループにフルでないかつ乱位が異なるユーザー
		var D = from i in _recommendedItems where !i.IsGroupFull	   && !(i.UserData.Rank == G.Uc.User.Rank) select i;

		// グループにフルでないかつ乱位が同じユーザー
		// グループにフルでないかつ乱位が異なるユーザー
		// グループにフルでかつ乱位が同じユーザー
		// グループにフルでかつ乱位が異なるユーザー
		_recommendedItems = C.Concat(D).Concat(A).Concat(B).ToList();
	}

	/// <summary>
	/// スロットを表示するときのコールバック
	/// </summary>
	/// <param name="id">UID</param>
	/// <returns>スロットのゲームオブジェクト</returns>
	private GameObject OnShowItem(int id)
	{
		// スロットをつくる
		GameObject		 go			= NGUITools.AddChild(Slots.gameObject, SlotTemplate);
		GroupRequestSlotAccessor accessor	= go.GetComponent<GroupRequestSlotAccessor>();
		UserDigestGroupData groupData		= GetUserDigestGroupData(id);
		// If the UID is not in the current mode's list, the template copy is returned unfilled.
		if (groupData == null)
			return go;
	
		UserDigestData	userData	= groupData.UserData;

		accessor.CharacterSlot.Set(userData.MainItem, 0);
		accessor.NameLabel.text = userData.Name;
		Utility.BindOnClick(accessor.VisitButton.gameObject, OnVisitButton, id);

		// The player's own slot gets a dimmed request button with no click handler.
		if (id == G.Uid)
		{
			Utility.SetChildWidgetContentAlpha(accessor.RequestButton.gameObject, 0.3f);
		}
		else if (FriendTaskProcessor.CheckSendRequest(userData.Uid, FriendRequestType.GroupRequest) == ResultCode.Success && !groupData.IsGroupFull)
		{
			// The handler is bound only when CheckSendRequest succeeds and the group is not full;
			// otherwise the button is dimmed to 0.3 alpha and stays unbound.
			Utility.BindOnClick(accessor.RequestButton.gameObject, OnGroupRequestButton, id);
		}
		else
		{
			Utility.SetChildWidgetContentAlpha(accessor.RequestButton.gameObject, 0.3f);
		}

		foreach (UIDragForwarder forwarder in accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true))
		{
			// Forwards drags started on the slot to the scroll view, so the list still scrolls
			// when the drag begins on a slot.
			forwarder.Target = Slots;
		}

		// Tapping anywhere else on the slot opens the detail dialog, bound to this user's digest.
		Utility.BindOnClick(accessor.gameObject, CharacterDetailDialog.FriendDataBoundDetailDialogHandler, userData);
		accessor.gameObject.SetActive(true);
		return go;
	}

	/// <summary>
	/// 検索結果からユーザの情報を返します
	/// </summary>
	/// <param name="uid">ユーザのUID</param>
	/// <returns>ユーザのDigest情報</returns>
	private UserDigestGroupData GetUserDigestGroupData(int uid)
	{
		// The lookup depends on the current mode, so a UID that only exists in the other list
		// returns null.
		if (_viewType == ViewType.Search && _searchItems != null)
		{
			UserDigestGroupData result = this._searchItems.Find(i => i.UserData.Uid == uid);
			if (result != null)
				return result;
		}
		else if (_viewType == ViewType.Recommend && _recommendedItems != null)
		{
			UserDigestGroupData result = this._recommendedItems.Find(i => i.UserData.Uid == uid);
			if (result != null)
				return result;
		}

		return null;
	}

	// スロットを消すときのコールバック
	//	id : 消したいスロットのID
	//	go : スロットのゲームオブジェクト
	private void OnHideItem(int id, GameObject go)
	{
		// Hidden slots are destroyed, and OnShowItem creates a new object every time a slot is
		// shown again.
		GameObject.DestroyObject(go);
	}

	/// <summary>
	/// グループ依頼ボタンを押した際のコールバック
	/// </summary>
	/// <param name="sender">コールバックを受け事けたゲームオブジェクト</param>
	private void OnGroupRequestButton(GameObject sender)
	{
		// The UID was bound to the button when OnShowItem created the slot.
		UserDigestGroupData groupData = GetUserDigestGroupData(Utility.GetBoundParameter<int>(sender));
		if (groupData == null)
			return;

		UserDigestData userData = groupData.UserData;

		FriendTaskProcessor.SendRequest(userData.Uid, userData.Name, FriendRequestType.GroupRequest, delegate(bool ret)
		{
			// On success, ShowItems rebuilds the slots so CheckSendRequest runs again for each
			// request button. In Recommend mode, this reuses the cached list rather than fetching
			// it again.
			if (ret)
			{
				// 送信に成功して辞書が更新されたので、表示データを作りなおして表示
				ShowItems();
			}
		});
	}

	/// <summary>
	/// 訪問ボタンを押した際のコールバック
	/// </summary>
	/// <param name="sender">コールバックを受け事けたゲームオブジェクト</param>
	private void OnVisitButton(GameObject sender)
	{
		// Uses the UID bound in OnShowItem.
		FriendTaskProcessor.VisitFriend(Utility.GetBoundParameter<int>(sender));
	}
}
