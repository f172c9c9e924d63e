/*
 * Builds and refreshes the endless-mode individual league page: the weekly rank-reward rows, the
 * daily distance rewards, the group ranking and the friend ranking. OnPageLoad creates the reward
 * rows and daily slots once. ProcessUpdateCache copies a server group-info reply into fields,
 * fetches missing user digests, builds both ranking lists, then may show a once-a-week placement
 * dialog. UpdateRanking pushes those fields into labels, frames and the two inner ranking lists.
 * OnPageLoad must run before the others, and ProcessUpdateCache before UpdateRanking, or the lists
 * it reads are empty.
 */
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MainScene_Adventure_Endless_IndividualDivision : TabPage
{
	public GameObject WeeklyRewardInfoTemplate;
	public GameObject WeeklyRewardTemplate;
	public GameObject DailyRewardTemplate;

	private EndlessIndividualDivisionAccessor _accessor;
	private List<EndlessWeeklyRewardInfoAccessor> _weeklyRewardInfoList;
	private List<EndlessDailyRewardInfoAccessor> _dailyRewardInfoList;
	/// <summary>
	/// Keyed by uid; each value pairs a user digest with that user's weekly max distance.
	/// </summary>
	private Dictionary<int, KeyValuePair<UserDigestData, int>> _weeklyFriendRankings;
	/// <summary>
	/// Group members in the order the server sent them, keeping only those with a digest; this
	/// class does not sort it.
	/// </summary>
	private List<KeyValuePair<UserDigestData, int>> _weeklyAllRankings;
	private int _leagueId;
	private int _groupId;
	/// <summary>
	/// One-based rank in the group; a null rank from the server is stored as 0.
	/// </summary>
	private int _rank;
	/// <summary>
	/// A negative value means no record, which shows "no rank" instead of a number.
	/// </summary>
	private int _maxDistance;
	private int _accumDistance;
	/// <summary>
	/// Accumulated distance as a fraction of the last daily threshold, clamped to 1.
	/// </summary>
	private float _dailyProgress;
	private int _playCount;
	/// <summary>
	/// One-based position of the own uid in the friend list sorted by distance; it is only computed
	/// in UpdateRanking.
	/// </summary>
	private int _rankInFriendsList;

	public override void OnPageLoad()
	{
		_accessor = GetComponent<EndlessIndividualDivisionAccessor>();

		// 버튼의 바인딩
		foreach (var tabPage in _accessor.TabController.TabPages)
		{
			// Only tab pages that carry an EndlessRankingList get the visit handler.
			var rankingList = tabPage.GetComponent<EndlessRankingList>();

			if (rankingList != null)
				rankingList.OnVisitButtonClick = OnVisitButtonClick;
		}

		// 보상 목록
		_weeklyRewardInfoList = new List<EndlessWeeklyRewardInfoAccessor>();

		// One row per rank grade, stacked 61 units apart, so row i sits at y = -61i.
		for (var i = 0; i < GameRule.Data.EndlessTopRankRewardGrades.Length; i++)
		{
			var item = NGUITools.AddChild(_accessor.RewardPane_WeeklyRewardInfos, WeeklyRewardInfoTemplate);
			item.transform.localPosition = Vector3.down * (i * 61);

			_weeklyRewardInfoList.Add(item.GetComponent<EndlessWeeklyRewardInfoAccessor>());
		}
		// _leagueId starts at 0, so this call always fills the rows with league 1 rewards; it
		// needs the rows created above.
		UpdateLeague(1);
		_groupId = 1;

		// 힘내라 배너
		_dailyRewardInfoList = new List<EndlessDailyRewardInfoAccessor>();

		// One slot per daily distance threshold, 90 units apart, reading EndlessDailyRewards at
		// the same index; check marks start hidden and UpdateRanking turns them on.
		for (var i = 0; i < GameRule.Data.EndlessDailyRewardsAccumDistances.Length; i++)
		{
			var item = NGUITools.AddChild(_accessor.RewardPane_DailyRewardFrame_DailyRewards, DailyRewardTemplate);
			item.transform.localPosition = Vector3.right * (i * 90);

			var accessor = item.GetComponent<EndlessDailyRewardInfoAccessor>();
			accessor.Distance.text = GameRule.Data.EndlessDailyRewardsAccumDistances[i] + "m";
			accessor.RewardCheck.gameObject.SetActive(false);
			accessor.ProductSlot.Goods = GameRule.Data.EndlessDailyRewards[i];

			_dailyRewardInfoList.Add(accessor);
		}

		// 내조 / 내 친구 탭이 변경 시 새로운 탭으로 순위 재계산
		_accessor.TabController.TabChanged += OnInnerTabChanged;
	}

	public override void OnPageShow(object parameter)
	{
		_accessor.TabController.NotifyShow();
	}

	/// <summary>
	/// Switching between the group tab (0) and the friend tab (1) changes only which rank the title
	/// shows.
	/// </summary>
	void OnInnerTabChanged(int idx)
	{
		UpdateRankLabel();
	}

	public IEnumerator ProcessUpdateCache(PrGetEndlessGroupInfo pr)
	{
		UpdateLeague(pr.LeagueId);

		_groupId = pr.GroupId;
		// Adds 1 to the server rank, so 4 becomes 5 and a null rank becomes 0.
		_rank = (pr.Rank ?? -1) + 1; // 상위 1% 이내 버그로 조등수가 -1 되는 현상 방지
		_maxDistance = pr.MaxDistance;
		_accumDistance = pr.AccumDistance;
		// For example, 1500 m accumulated with a last threshold of 3000 m gives 0.5; anything past
		// the threshold gives 1.
		_dailyProgress = Mathf.Min((float)_accumDistance / GameRule.Data.EndlessDailyRewardsAccumDistances.Last(), 1);
		_playCount = pr.PlayCount;

		// 친구 랭킹의 대상이 되지 않을 수도 있는 데이터가 서버로 부터 오므로 보기 좋은 형태로 바꾸어야 한다.
		var weeklyFriendRankings = pr.Friends ?? new List<EndlessScore>();
		// Keeps the own entry, which gets a digest built from the own user name, plus entries with
		// a cached digest; ToDictionary throws if a uid repeats.
		_weeklyFriendRankings = weeklyFriendRankings
			.Where(r => r.Uid == G.Uid || G.UserDigestCache.Get(r.Uid) != null)
			.ToDictionary(r => r.Uid, r => new KeyValuePair<UserDigestData, int>(
				r.Uid == G.Uid ? new UserDigestData { Uid = G.Uid, Name = G.Uc.User.Name } : G.UserDigestCache.Get(r.Uid),
				r.WeeklyMaxDistance));

		// 조 목록에만 있고 극지게이트에 등록되지 않은 사용자를  캐시에 넣어준다.
		if (pr.GroupUsers != null)
		{
			var noCacheList = new List<int>();
			// Collects group members who are not self, not friends and not cached, so the fetch
			// below lets them pass the filter on the group list.
			foreach (var user in pr.GroupUsers.Where(u => u.Uid != G.Uid && !G.Uc.Friends.ContainsKey(u.Uid) && G.UserDigestCache.Get(u.Uid) == null))
			{
				noCacheList.Add(user.Uid);
			}

			if (noCacheList.Any())
			{
				yield return StartCoroutine(G.UserDigestCache.Ensure(noCacheList, UserDigestCache.DataType.Others));
			}
		}

		var weeklyAllRankings = pr.GroupUsers ?? new List<EndlessScore>();
		// Same filter and digest choice as the friend list, but keeps server order as a list.
		_weeklyAllRankings = weeklyAllRankings
			.Where(r => r.Uid == G.Uid || G.UserDigestCache.Get(r.Uid) != null)
			.Select(r => new KeyValuePair<UserDigestData, int>(
				r.Uid == G.Uid ? new UserDigestData { Uid = G.Uid, Name = G.Uc.User.Name } : G.UserDigestCache.Get(r.Uid),
				r.WeeklyMaxDistance))
			.ToList();
		
		// Runs only after every field is set, so an open placement dialog does not delay the data.
		yield return StartCoroutine(ShowLeaguePlacement());
	}

	public void UpdateRanking()
	{
		UpdateRankLabel();
		UpdateNewRecordReward();

		// 조 라벨
		_accessor.RewardPane_LeagueTitle_Label.text = Core.Utility.Nls.Str((EndlessLeagueType)_leagueId) + " " + Core.Utility.Nls.Format("{0}조", _groupId);

		// 조 참가 인원
		_accessor.RewardPane_UserCountInGroup.text = Core.Utility.Nls.Format("총 인원 {0}명", _weeklyAllRankings != null ? _weeklyAllRankings.Count : 0 );

		// 거리
		_accessor.RewardPane_DailyRewardFrame_AccumDistance.text = Core.Utility.Nls.Str("현재 누적 거리") + ": " + _accumDistance + "m";
		_accessor.RewardPane_DailyRewardFrame_PlayCount.text = Core.Utility.Nls.Str("참여횟수") + ": " + _playCount;

		// Time until the next midnight on the service clock; at 21:30 it shows 2 hours 30 minutes.
		var resetRemainTime = Clock.ServiceNow.Date.AddDays(1) - Clock.ServiceNow;
		_accessor.RewardPane_DailyRewardFrame_RemainTime.text = Core.Utility.Nls.Format("{0}시간 {1}분 후 초기화", ((int)resetRemainTime.TotalHours), resetRemainTime.Minutes);

		// 힘내라 프로그레스바
		_accessor.RewardPane_DailyRewardFrame_ProgressBar.value = _dailyProgress;
		for (var i = 0; i < _dailyRewardInfoList.Count; i++)
		{
			var item = _dailyRewardInfoList[i];

			// This loop only turns marks on; a later, lower distance does not hide them.
			if (_accumDistance >= GameRule.Data.EndlessDailyRewardsAccumDistances[i])
			{
				item.RewardCheck.gameObject.SetActive(true);
			}
		}

		// 주간 보상 프레임
		for (var i = 0; i < _weeklyRewardInfoList.Count; i++)
		{
			var sprite = _weeklyRewardInfoList[i].GetComponent<UISprite>();

			// Grades are ascending upper rank bounds, and row i is highlighted when the rank lies
			// in (grades[i-1], grades[i]]. With grades {1, 3, 10}, rank 2 marks row 1.
			if (_maxDistance >= 0)
			{
				if (i == 0)
				{
					sprite.spriteName = _rank <= GameRule.Data.EndlessTopRankRewardGrades[i] ? "LeagueReward_Frame_MyRank" : "LeagueReward_Frame";
				}
				else
				{
					sprite.spriteName = (_rank > GameRule.Data.EndlessTopRankRewardGrades[i - 1] && _rank <= GameRule.Data.EndlessTopRankRewardGrades[i]) ? "LeagueReward_Frame_MyRank" : "LeagueReward_Frame";
				}
			}
			else
			{
				// 오늘 한 번도 시도하지 않은 경우 순위 없음
				sprite.spriteName = "LeagueReward_Frame";
			}
		}

		// 전체 랭킹 목록 업데이트
		var weeklyAllRankings = _weeklyAllRankings;
		if (weeklyAllRankings != null)
		{
			// Tab page 0 holds the group list and tab page 1 holds the friend list.
			var allTabController = _accessor.TabController.TabPages[0].GetComponent<EndlessRankingList>();
			allTabController.OnRankingListUpdate(weeklyAllRankings);
		}

		// 친구 랭킹 목록 업데이트
		var weeklyFriendRankings = _weeklyFriendRankings;
		if (weeklyFriendRankings != null)
		{
			// A deferred query: the list and the loop below each enumerate it, so it is sorted
			// twice.
			var orderedByDecending = weeklyFriendRankings.Values.OrderByDescending(r => r.Value);
			var friendTabController = _accessor.TabController.TabPages[1].GetComponent<EndlessRankingList>();
			friendTabController.OnRankingListUpdate(orderedByDecending);

			// 친구 랭킹에서 자신의 등수
			_rankInFriendsList = 0;
			foreach (var item in orderedByDecending)
			{
				++_rankInFriendsList;

				if (item.Key.Uid == G.Uid)
					break;
			}
		}

		// Maps Monday to 0 and Sunday to 6, so the season ends at the next Monday midnight. On a
		// Wednesday, day is 2 and the end is the date plus 5 days.
		var day = ((int)Clock.ServiceNow.DayOfWeek - 1 + 7) % 7;
		var remainTimespan = Clock.ServiceNow.Date.AddDays(7 - day).Date - Clock.ServiceNow;
		_accessor.Description.text = Core.Utility.Nls.Format("{0}일 {1}시간 후 시즌이 종료되며, 순위 보상이 지급되고 기록이 초기화됩니다.", remainTimespan.Days, remainTimespan.Hours);
	}

	private void UpdateRankLabel()
	{
		_accessor.TitleFrame_MyRankCaption.text = (_accessor.TabController.CurrentTabIndex == 0 ? Core.Utility.Nls.Str("내 조별 순위") : Core.Utility.Nls.Str("내 친구 순위")) + ":";
		// The text is wrapped in an NGUI color tag, [3C3A39] … [-].
		_accessor.TitleFrame_MyRankLabel.text = "[3C3A39]" + (_maxDistance >= 0 ? Core.Utility.Nls.Format("{0}위", _accessor.TabController.CurrentTabIndex == 0 ? _rank : _rankInFriendsList) : Core.Utility.Nls.Str("순위없음")) + "[-]";
	}

	private void UpdateLeague(int leagueId)
	{
		// 리그 변경시에만 업데이팅
		if (_leagueId == leagueId)
			return;

		_leagueId = leagueId;

		// 조 마크
		_accessor.RewardPane_LeagueTitle_Mark.spriteName = string.Format("Icon_League_{0:D2}", leagueId);

		// 주간 보상
		var topRankGrades = GameRule.Data.EndlessTopRankRewardGrades;
		for (var rankGrade = 0; rankGrade < _weeklyRewardInfoList.Count; rankGrade++)
		{
			var rewardInfo = _weeklyRewardInfoList[rankGrade];

			if (rankGrade == 0)
			{
				rewardInfo.FirstPlace.gameObject.SetActive(true);
				rewardInfo.Ranking.gameObject.SetActive(false);
			}
			else
			{
				rewardInfo.FirstPlace.gameObject.SetActive(false);
				rewardInfo.Ranking.gameObject.SetActive(true);
				// Each row after the first shows the previous bound + 1 up to its own bound;
				// bounds 1 and 3 give "2-3".
				rewardInfo.Ranking.text = Core.Utility.Nls.Format("{0}-{1}위", topRankGrades[rankGrade-1] + 1, topRankGrades[rankGrade]);
			}

			// The table is indexed by league id minus 1, then by rank grade.
			var rewards = GameRule.Data.EndlessLeagueRewardTable[_leagueId - 1][rankGrade];
			// Identical goods are grouped into one icon each, with an "X n" label when n > 1.
			// Icons are half scale and right-aligned: the last one sits at x = 0 and each earlier
			// one 70 units further left.
			var groupedRewards = rewards.GroupBy(goods => goods).ToList();
			
			// Removes the icons left from the previous league before adding new ones.
			Utility.DestroyChildAll(rewardInfo.RewardList);
			for (var i = 0; i < groupedRewards.Count; i++)
			{
				var groupedReward = groupedRewards[i];
				var item = NGUITools.AddChild(rewardInfo.RewardList, WeeklyRewardTemplate);
				item.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				item.transform.localPosition = Vector3.left * ((groupedRewards.Count - i - 1) * 70);

				var productSlot = item.GetComponent<ProductSlot>();
				productSlot.Goods = groupedReward.Key;

				if (groupedReward.Count() > 1)
				{
					productSlot.CountLabel.text = string.Format("X{0}", groupedReward.Count());
					productSlot.CountLabel.gameObject.SetActive(true);
				}
			}
		}
	}

	private void UpdateNewRecordReward()
	{
		// Uses the user's stored record, not the weekly _maxDistance from the group reply.
		var maxDistance = G.Uc.User.EndlessMaxDistance;

		_accessor.MyRecord_Record.text = string.Format("{0:#,###0}m", maxDistance);

		// At or above the last threshold every record reward is done; otherwise the first
		// threshold above the record is shown with its reward.
		if (maxDistance >= GameRule.Data.EndlessMaxDistanceRewardDistances.Last())
		{
			_accessor.MyRecord_Info.text = "[FFC658]" + Core.Utility.Nls.Str("기록 경신 보상 지급 완료") + "[-]";
		}
		else
		{
			for (var i = 0; i < GameRule.Data.EndlessMaxDistanceRewardDistances.Length; i++)
			{
				if (maxDistance < GameRule.Data.EndlessMaxDistanceRewardDistances[i])
				{
					_accessor.MyRecord_Info.text = "[FFC658]"
						+ string.Format("{0:#,###0}m ", GameRule.Data.EndlessMaxDistanceRewardDistances[i])
						+ Core.Utility.Nls.Str("기록 경신 시")
						+ "[-]"
						+ " [E72D55]"
						+ GameRule.Data.EndlessMaxDistanceRewards[i].Value
						+ Core.Utility.Nls.Str(GameRule.Data.EndlessMaxDistanceRewards[i].Type)
						+ "[-] "
						+ "[FFC658]" + Core.Utility.Nls.Str("보상 지급") + "[-]";
					break;
				}
			}
		}
	}

	private IEnumerator ShowLeaguePlacement()
	{
		// Skipped while a tutorial sequence is running.
		if (G.MainContext.TutorialSequenceId != TutorialSequenceId.None)
			yield break;

		// 이번 주에 리그 배치 화면을 보여줬는지 확인
		var prefKey = string.Format("EndlessLeaguePlacedWeek_{0}", G.Uid);
		var weekKey = DateHelper.GetWeekKey(Clock.ServiceNow);
		var savedWeekKey = PlayerPrefs.GetString(prefKey);
		if (savedWeekKey == null || savedWeekKey != weekKey)
		{
			PlayerPrefs.SetString(prefKey, weekKey);
			var call = new Communicator.Call(new PqGetLastWeekEndlessInfo());
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

			var pr = (PrGetLastWeekEndlessInfo)call.Reply.Message;
			// A null reply ends without showing a dialog.
			if (pr == null)
				yield break;

			var arg = new LeaguePlacementDialog.Argument
			{
				LastWeekRank = pr.LastWeekRank,
				LastWeekRecord = pr.LastWeekRecord,
				League = pr.CurrentWeekLeague
			};
			var dlg = G.UiManager.ShowModal<LeaguePlacementDialog>(_accessor.LeaguePlacementDialog, arg, UiManager.ShowModalOption.BlackCurtain);
			// Waits for the dialog to close, so ProcessUpdateCache finishes only afterwards.
			yield return StartCoroutine(dlg.WaitForHide());
		}
	}

	public void OnLeagueConditionClick()
	{
		G.UiManager.ShowModal<EndlessLeagueConditionDialog>(_accessor.EndlessLeagueConditionDialog);
	}

	public void OnVisitButtonClick(GameObject sender)
	{
		// The uid was bound to the button by the ranking list.
		var uid = Utility.GetBoundParameter<int>(sender);
		FriendTaskProcessor.VisitFriend(uid);
	}
}
