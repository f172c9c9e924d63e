/*
 * Lists the members of a guild in a virtualized scroll view, with sorting, ranker tags and
 * leader-only kick and leader-change actions. RefreshPage sets the member count, then
 * ProcessLoadGuildMemberDatas loads the member digests (from G.Guild for the user's own guild,
 * from the server for others) and the weekly scores. From these it builds the contribution-king
 * and top-ranker lists, and ShowItems lays out the rows. Rows are created and destroyed on demand
 * by OnShowItem and OnHideItem, which keep _itemMap in step so Update can animate the visible
 * rows. Kick and leader change edit the shared G.Guild state and raise GuildContextChanged, which
 * makes this frame and any other listener re-render.
 */
using GameCommon;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using static Communicator;
using GameCommon.Message;

using GameCommon.Data;
using Data;

using Core.Utility;

public class MainScene_Guild_MemberListFrame : MonoBehaviour
{
	/// <summary>
	/// Chooses the action button on every row: None shows Visit, Kick shows Kick, ChangeLeader
	/// shows Leader Change. Both manage modes disable the button on the leader's own row.
	/// </summary>
	public enum ManageMode : int
	{
		None = 0,
		Kick,
		ChangeLeader
	}

	public GuildMemberListFrameAccessor Accessor;

	UIScrollVirtualView _slots;
	List<int> _contributionKingList;
	/// <summary>
	/// Maps a member-list index to the slot currently shown for it; only visible rows are present.
	/// </summary>
	readonly Dictionary<int, GuildMemberSlotTemplateAccessor> _itemMap = new Dictionary<int, GuildMemberSlotTemplateAccessor>();

	readonly List<int> _topRankerList = new List<int>();
	/// <summary>
	/// Weekly scores of the shown guild; each load clears it, and a reply replaces it.
	/// </summary>
	List<EndlessScore> _guildEndlessScores = new List<EndlessScore>();

	ManageMode _manageMode;

	GuildDigestData _guildDigestData;
	/// <summary>
	/// Members of the shown guild once loaded. While it is null, lookups fall back to
	/// G.Guild.GuildMembers.
	/// </summary>
	List<GameCommon.Message.GuildMemberDigest> _guildMembers;

	void Awake()
	{
		_slots = Accessor.Slots.GetComponent<UIScrollVirtualView>();
		_slots.OnShowItem = OnShowItem;
		_slots.OnHideItem = OnHideItem;
	}

	protected void OnEnable()
	{
		G.EventSystem.RegisterListener<GuildContextChanged>(OnGuildContextChanged);
	}

	protected void OnDisable()
	{
		G.EventSystem.UnregisterListenerAll(this);
	}

	public void OnPageShow(GuildDigestData guild = null)
	{
		_guildDigestData = guild ?? (G.Uc.User.GuildId != 0 ? G.Guild.GuildDigestData : null);

		Accessor.SortDropDown.ValueChanged = OnSortDropDownValueChanged;
		RefreshPage();
	}

	protected void Update()
	{
		// For sort criteria other than Rank, UserLevel and League, the info label cross-fades with
		// the ranker tags on every visible row.
		if ((GuildMemberSort.Criteria)Accessor.SortDropDown.Value != GuildMemberSort.Criteria.Rank &&
			(GuildMemberSort.Criteria)Accessor.SortDropDown.Value != GuildMemberSort.Criteria.UserLevel &&
			(GuildMemberSort.Criteria)Accessor.SortDropDown.Value != GuildMemberSort.Criteria.League)
		{
			// PingPong gives 0..1.7; scaled by 1.4 and capped at 1.5, then shifted, t runs from
			// -0.5 to 1 and holds at 1 briefly at each peak. Example: time 0.5 gives 0.7 - 0.5 =
			// 0.2, so the label is at 0.2 and the tags at 0.8.
			var t = Mathf.Min(Mathf.PingPong(RealTime.time, 1.7f) * 1.4f, 1.5f) - 0.5f;
			foreach (var item in _itemMap.Values)
			{
				item.InfoLabel.alpha = t;
				item.TagGuildRanker_Sprite.alpha = 1- t;
				item.TagGuildRanker_Label.alpha = 1 - t;
				item.TagContributionKing_Sprite.alpha = 1 - t;
				item.TagContributionKing_Label.alpha = 1 - t;
			}
		}
	}

	/// <summary>
	/// id is an index into the member list, not a sorted position. The slot stays inactive while it
	/// is filled and is returned inactive when the member or its cached digest is missing.
	/// </summary>
	GameObject OnShowItem(int id)
	{
		var go = NGUITools.AddChild(_slots.gameObject, Accessor.SlotTemplate.gameObject);
		var item = go.GetComponent<GuildMemberSlotTemplateAccessor>();
		var gm = _guildMembers != null ? _guildMembers[id] : G.Guild.GuildMembers[id];		
		var userData = G.UserDigestCache.Get(gm.Uid);

		go.SetActive(false);
		if (gm == null)
			return go;
		if (userData == null)
			return go;

		var udd = G.UserDigestCache.Get(gm.Uid);
		if (udd == null)
			return go;

		item.Photo_Texture.GetComponent<WebTexture>().Url = udd.PhotoUrl;
		item.Name.text = udd.Name;
		item.InfoPanel_Comment.text = udd.Comment;
		// Tags use the lists built in ProcessLoadGuildMemberDatas; the contribution-king list is
		// null until the first load finishes.
		item.TagGuildLeader.SetActive(_guildDigestData.LeaderUid == gm.Uid);
		item.TagGuildRanker.SetActive(_topRankerList.Contains(gm.Uid));
		item.TagContributionKing.SetActive(_contributionKingList != null && _contributionKingList.Contains(gm.Uid));

		Utility.BindOnClick(item.VisitButton, OnVisitButtonClick, gm.Uid);
		Utility.BindOnClick(item.LeaderChangeButton, OnLeaderChangeButtonClick, gm.Uid);
		Utility.BindOnClick(item.KickButton, OnKickButtonClick, gm.Uid);

		if (_manageMode == ManageMode.ChangeLeader)
		{
			item.VisitButton.gameObject.SetActive(false);
			item.LeaderChangeButton.gameObject.SetActive(true);
			item.KickButton.gameObject.SetActive(false);
			UiUtility.SetButtonEnable(item.LeaderChangeButton.gameObject, udd.Uid == _guildDigestData.LeaderUid ? false : true);			

		}
		else if (_manageMode == ManageMode.Kick)
		{
			item.VisitButton.gameObject.SetActive(false);
			item.LeaderChangeButton.gameObject.SetActive(false);
			item.KickButton.gameObject.SetActive(true);
			UiUtility.SetButtonEnable(item.KickButton.gameObject, udd.Uid == _guildDigestData.LeaderUid ? false : true);

		}
		else
		{
			item.VisitButton.gameObject.SetActive(true);
			item.LeaderChangeButton.gameObject.SetActive(false);
			item.KickButton.gameObject.SetActive(false);
		}
		switch ((GuildMemberSort.Criteria)Accessor.SortDropDown.Value)
		{
			case GuildMemberSort.Criteria.OnlineTime:
				item.InfoLabel.text = DateTimeFormat.GetAgoString(userData.LastOnlineTime, Clock.ServiceNow);
				break;
			case GuildMemberSort.Criteria.Rank:
				item.InfoLabel.text = Nls.Format("랭크 {0}", userData.Rank);
				break;
			case GuildMemberSort.Criteria.UserLevel:
				item.InfoLabel.text = Nls.Format("유저 Lv.{0}", userData.Level);
				break;
			case GuildMemberSort.Criteria.Contribution:
				item.InfoLabel.text = string.Format("{0:#,###0}", gm.Contribution);
				break;
			case GuildMemberSort.Criteria.League:
				// Only league ids 1 to 8 are shown as league names; any other id leaves the
				// template's label text.
				if (userData.EndlessLastLeagueId > 0 && userData.EndlessLastLeagueId < 9)
				{		
					item.InfoLabel.text = Nls.Str((EndlessLeagueType)userData.EndlessLastLeagueId);
				}
				break;

			default:
				item.InfoLabel.text = string.Empty;
				break;
		}
		// Dictionary.Add throws on a repeated id, which is why ShowItems clears the map before
		// adding rows again.
		_itemMap.Add(id, item);

		// 드래그가 버튼 안에 배치된 몇몇 곳에서 잘 동작하지 않는 계기가 된다.
		UIDragForwarder[] drags = go.GetComponentsInChildren<UIDragForwarder>(true);
		foreach (var drag in drags)
		{
			// Drags that start on the row's buttons are forwarded to this scroll view.
			drag.Target = _slots;
		}

		go.SetActive(true);

		return go;
	}

	void OnHideItem(int id, GameObject go)
	{
		// Keeps Update from touching a destroyed slot.
		_itemMap.Remove(id);
		GameObject.DestroyObject(go);
	}

	public void ShowItems()
	{
		_slots.Clear();

		// Same source OnShowItem reads, so sorted indices and slots refer to the same list.
		var memberList = _guildMembers ?? G.Guild.GuildMembers;

		_itemMap.Clear();

		var list = new List<int>();
		for (int jIndex = 0; jIndex < memberList.Count; jIndex++)
		{
			list.Add(jIndex);
		}

		// The Rank criterion uses the recommended ordering below; every other criterion uses
		// GuildMemberSort's comparison for that criterion.
		if ((GuildMemberSort.Criteria)Accessor.SortDropDown.Value == GuildMemberSort.Criteria.Rank)
		{
			// 추천 필터
			list.Sort((x, y) => GuildMemberRecommendedSort(x, y));
		}
		else
		{
			list.Sort((x, y) => GuildMemberSort.GetComparison((GuildMemberSort.Criteria)Accessor.SortDropDown.Value)(memberList[x], memberList[y]));
		}

		for (int jIndex = 0; jIndex < list.Count; jIndex++)
		{
			// Sorted member indices become slot ids, so OnShowItem receives list indices in
			// display order.
			_slots.AddItem(list[jIndex], 92);
		}
	}

	/// <summary>
	/// Orders by tiers: null entries, then the leader, then members who are both contribution king
	/// and top ranker, then top rankers only, then contribution kings only, then everyone else.
	/// Ties within a tier fall back to Compare_League. Example: leader A, top ranker B and
	/// contribution king C sort as A, B, C.
	/// </summary>
	int GuildMemberRecommendedSort(int x, int y)
	{
		if (x == y)
			return 0;

		var memberList = _guildMembers ?? G.Guild.GuildMembers;

		var xMemberDigest = memberList[x];
		var yMemberDigest = memberList[y];

		if (xMemberDigest == null)
			return -1;

		if (yMemberDigest == null)
			return 1;

		if (_guildDigestData.LeaderUid == xMemberDigest.Uid)
			return -1;

		if (_guildDigestData.LeaderUid == yMemberDigest.Uid)
			return 1;

		if(_contributionKingList != null)
		{
			if (_contributionKingList.Contains(xMemberDigest.Uid) && _topRankerList.Contains(xMemberDigest.Uid))
				return (_contributionKingList.Contains(yMemberDigest.Uid) && _topRankerList.Contains(yMemberDigest.Uid)) ? GuildMemberSort.Compare_League(xMemberDigest, yMemberDigest) : -1;

			if (_contributionKingList.Contains(yMemberDigest.Uid) && _topRankerList.Contains(yMemberDigest.Uid))
				return 1;
		}

		if (_topRankerList.Contains(xMemberDigest.Uid))
			return _topRankerList.Contains(yMemberDigest.Uid) ? GuildMemberSort.Compare_League(xMemberDigest, yMemberDigest) : -1;

		if (_topRankerList.Contains(yMemberDigest.Uid))
			return 1;

		if(_contributionKingList != null)
		{
			if (_contributionKingList.Contains(xMemberDigest.Uid))
				return _contributionKingList.Contains(yMemberDigest.Uid) ? GuildMemberSort.Compare_League(xMemberDigest, yMemberDigest) : -1;

			if (_contributionKingList.Contains(yMemberDigest.Uid))
				return 1;
		}

		return GuildMemberSort.Compare_League(xMemberDigest,yMemberDigest);
	}

	public void RefreshPage()
	{
		var gdd = _guildDigestData;
		if (gdd == null)
			return;

		int memberCount = gdd.MemberCount;
		// Member capacity comes from the guild level.
		int maxMemberCount = GameRule.Data.GetGuildMemberMaxCount((int)gdd.Level);
		Accessor.MemberCountLabel.text = Nls.Format("길드원 ({0}/{1})", memberCount, maxMemberCount);

		StartCoroutine(ProcessLoadGuildMemberDatas());
	}

	void OnSortDropDownValueChanged(int criteria)
	{
		ShowItems();
	}

	IEnumerator ProcessLoadGuildMemberDatas()
	{
		// For the user's own guild the shared member list is used after its digests are cached.
		// For another guild the members are fetched from the server first.
		if (_guildDigestData.GuildId == G.Uc.User.GuildId)
		{
			var uids = G.Guild.GuildMembers.Select(p => p.Uid);
			yield return StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.MyGuildMember));
			_guildMembers = G.Guild.GuildMembers;
		}
		else
		{
			yield return StartCoroutine(ProceeGetGuildMembers());
		}

		// 길드 점수 가져오기
		yield return StartCoroutine(ProcessGetGuildScore());

		// 기부왕 찾기
		var gMembers = _guildMembers ?? G.Guild.GuildMembers;
		// Contribution kings are members with positive contribution, highest first, up to the
		// rule's threshold; zero contributors never qualify.
		_contributionKingList = gMembers
			.Where(p => p.Contribution > 0)
			.OrderByDescending(p => p.Contribution)
			.Take(GameRule.Data.GuildContributionHighRankerThreshold)
			.Select(p => p.Uid)
			.ToList();

		// 길드 내 랭킹

		_topRankerList.Clear();
		// Scores are sorted by weekly best distance, highest first. The first threshold entries
		// are scanned and negative distances are skipped. Example: threshold 3 with 500, 200 and
		// -1 yields two top rankers.
		_guildEndlessScores.Sort((x, y) => y.WeeklyMaxDistance.CompareTo(x.WeeklyMaxDistance));
		for(int jIndex = 0; jIndex < Mathf.Min(_guildEndlessScores.Count, GameRule.Data.EndlessGuildHighRankerThreshold); jIndex++)
		{
			if (_guildEndlessScores[jIndex].WeeklyMaxDistance < 0)
				continue;

			_topRankerList.Add(_guildEndlessScores[jIndex].Uid);
		}

		ShowItems();
	}

	/// <summary>
	/// Builds a fresh member list without entries whose Uid is 0. When the reply has no message,
	/// _guildMembers keeps its previous value.
	/// </summary>
	IEnumerator ProceeGetGuildMembers()
	{
		if (G.Comm != null)
		{
			Call call = new Call(new PqGetGuildMembers() { GuildId = _guildDigestData.GuildId });
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
			var pr = (PrGetGuildMembers)call.Reply.Message;
			if (pr == null)
				yield break;

			_guildMembers = new List<GameCommon.Message.GuildMemberDigest>();
			if (pr.GuildMembers != null && pr.GuildMembers.Count > 0)
			{
				foreach (var item in pr.GuildMembers)
				{
					if (item.Uid == 0)
						continue;
					_guildMembers.Add(item);
				}

				// 캐시 갱신
				var uids = _guildMembers.Select(p => p.Uid);
				yield return StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.Others));
			}
		}
	}

	IEnumerator ProcessGetGuildScore()
	{
		if (G.Comm != null)
		{
			Call call = new Call(new PqGetGuildMemberScores() { GuildId = _guildDigestData.GuildId });
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

			// Cleared before the reply is read, so a failed request leaves no top rankers rather
			// than stale ones.
			_guildEndlessScores.Clear();

			var pr = (PrGetGuildMemberScores)call.Reply.Message;
			if (pr == null)
				yield break;

			if (pr.MemberScores != null && pr.MemberScores.Count > 0)
			{
				_guildEndlessScores = pr.MemberScores;
			}
		}
	}

	void OnVisitButtonClick(GameObject sender)
	{
		var uid = Utility.GetBoundParameter<int>(sender);
		FriendTaskProcessor.VisitFriend(uid);
	}

	void OnKickButtonClick(GameObject sender)
	{
		// Managing members is allowed only while the user's own guild is shown; the same check
		// repeats before the request is sent.
		if (_guildDigestData.GuildId != G.Uc.User.GuildId)
			return;

		UiMessageBox.ShowQuestionBox(Nls.Str("길드원을 추방하시겠습니까?"), Nls.Str("길드"), UiMessageBox.QuestionType.YesNo,
				(UiMessageBox.QuestionResult result) =>
				{
					if (result == UiMessageBox.QuestionResult.Yes)
					{
						int memberUid = Utility.GetBoundParameter<int>(sender);
						StartCoroutine(ProcessKickGuildMemeber(memberUid));
					}
				});
	}

	IEnumerator ProcessKickGuildMemeber(int memberUid)
	{
		if (_guildDigestData.GuildId != G.Uc.User.GuildId)
			yield break;

		Call call = new Call(new PqKickGuildMember() { TargetUid = memberUid });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

		if (call.Reply == null || call.Reply.Code != (int)ErrorCode.Success)
			yield break;

		// After a successful kick the member is removed locally, and the event makes
		// OnGuildContextChanged rebuild the rows.
		G.Guild.GuildMembers.RemoveAll(p => p.Uid == memberUid);
		G.EventSystem.Trigger(new GuildContextChanged());
	}

	void OnLeaderChangeButtonClick(GameObject sender)
	{
		if (_guildDigestData.GuildId != G.Uc.User.GuildId)
			return;

		UiMessageBox.ShowQuestionBox(Nls.Str("길드장 권한을 인계하시겠습니까?"), Nls.Str("길드"), UiMessageBox.QuestionType.YesNo,
				(UiMessageBox.QuestionResult result) =>
				{
					if (result == UiMessageBox.QuestionResult.Yes)
					{
						int leaderUid = Utility.GetBoundParameter<int>(sender);
						StartCoroutine(ProcessSetGuildLeader(leaderUid));
					}
				});
	}

	IEnumerator ProcessSetGuildLeader(int leaderUid)
	{
		if (_guildDigestData.GuildId != G.Uc.User.GuildId)
			yield break;

		Call call = new Call(new PqSetGuildLeader() { LeaderUid = leaderUid });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

		if (call.Reply == null || call.Reply.Code != (int)ErrorCode.Success)
			yield break;

		// The local leader is updated only after the server accepts, so the leader tag and
		// disabled buttons move to the new leader on the next rebuild.
		G.Guild.GuildDigestData.LeaderUid = leaderUid;
		G.EventSystem.Trigger(new GuildContextChanged());
	}

	/// <summary>
	/// Reacts only while showing the own guild or nothing. It re-lays out rows from the lists
	/// already loaded, without fetching member data again.
	/// </summary>
	void OnGuildContextChanged()
	{
		if (_guildDigestData != null && _guildDigestData.GuildId != G.Uc.User.GuildId)
			return;

		_guildDigestData = G.Uc.User.GuildId != 0 ? G.Guild.GuildDigestData : null;
		ShowItems();
	}

	/// <summary>
	/// The mode is applied inside OnShowItem, so every row is rebuilt to swap its buttons.
	/// </summary>
	public void SetAction(ManageMode mode)
	{
		_manageMode = mode;
		ShowItems();
	}
}
