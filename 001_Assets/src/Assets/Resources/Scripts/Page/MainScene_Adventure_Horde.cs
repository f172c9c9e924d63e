/*
 * Drives the horde challenge page. On load it creates one stage button per slot, stacked downward,
 * selects the furthest cleared or current slot, and hooks outer tab changes to redraw the ranking
 * view. Each time the page is shown it fills in the play count and the daily element, then starts
 * ProcessGetRankings. That coroutine fetches both daily and weekly rankings in one reply, caches
 * them through ProcessUpdateCache, and UpdateRanking renders whichever set the outer tab selects.
 * Starting a run checks the remaining play count and the stage unlock, stores the stage, and moves
 * to team selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Communicator;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public class MainScene_Adventure_Horde : PageItem
{
	public GameObject StageButtonTemplate;
	public GameObject StagesRoot;

	public TabController TabController;
	public TabController InnerTabController;

	public UILabel PlayCountLabel;
	public UILabel MyRankLabel;
	public UILabel DescriptionLabel;
	public UILabel ElementLabel;
	public UIButton RewardInfoButton;
	public UIButton WeeklyRewardInfoButton;
	public UiDialog RewardInfoDialog;
	public UiDialog WeeklyRewardInfoDialog;
	public UiDialog RankRewardDialog;

	readonly List<HordeStageTemplate> _stageTemplates = new List<HordeStageTemplate>();

	/// <summary>
	/// Slot index of the selected stage button, and also the stage offset used at start. OnPageLoad
	/// sets it to the last slot whose state is Cleared or Current.
	/// </summary>
	int _currentIndex = -1;

	/// <summary>
	/// Throttles ranking requests: while it is active, ProcessGetRankings returns without calling
	/// the server.
	/// </summary>
	ActiveTimer _updateTimer;

	Dictionary<int, HordeScoreData> _friendRankings;
	List<HordeScoreData> _allRankings;
	int _totalRankingCount;
	/// <summary>
	/// Zero-based rank from the server, or null when the player is unranked; UpdateRanking shows it
	/// plus one.
	/// </summary>
	int? _myRank;

	Dictionary<int, HordeScoreData> _weeklyFriendRankings;
	List<HordeScoreData> _weeklyAllRankings;
	int _weeklyTotalRankingCount;
	int? _weeklyMyRank;

	public override string Title { get { return Nls.Str("도전의 땅"); } }
	public override string BGM { get { return "Adventure"; } }
	public bool ShowDaily { get { return TabController.CurrentTabIndex == 0; } }

	public override void OnPageLoad()
	{
		MyRankLabel.text = "-";
		ElementLabel.text = string.Empty;

		for (int i = 0; i < GameRule.Data.HordeStageSlotCount; i++)
		{
			int stageId = EidTable.Stage.FirstHordeStage + i;
			var sTemplate = NGUITools.AddChild(StagesRoot, StageButtonTemplate);
			// Slots are spaced 81 units apart from the top: slot 0 at 185, slot 1 at 104, slot 2
			// at 23.
			sTemplate.transform.SetLocalPositionY(185 - (i * 81));
			var sTemplateCtrl = sTemplate.GetComponent<HordeStageTemplate>();
			sTemplateCtrl.SetLayout(stageId, GetHordeStageState(stageId));
			// The bound parameter is the slot index i, not the stage id; OnHordeStageButtonClick
			// reads it back.
			sTemplateCtrl.Button.gameObject.BindOnClick(OnHordeStageButtonClick, i);		

			// Slots are visited in ascending order, so the last match wins. With two cleared
			// stages and then a current one, the current slot ends up selected.
			if (sTemplateCtrl.State == HordeStageState.Cleared ||
			    sTemplateCtrl.State == HordeStageState.Current)
			{
				_currentIndex = i;
			}
			_stageTemplates.Add(sTemplateCtrl);

			sTemplate.SetActive(true);
		}

		_stageTemplates[_currentIndex].Selected = true;
		TabController.TabChanged += OnTabChanged;
	}

	public override void OnPageShow(object parameter, bool forward)
	{
		var horde = Region.Table[EidTable.Region.Horde];
		PlayCountLabel.text = string.Format("{0}", G.Uc.GetRemainingPlayCount(horde.Id));

		var element = G.GetHordeDailyElement();
		ElementLabel.text = element.ToLocaleString();
		ElementLabel.color = element.GetColor();

		TabController.NotifyShow();
		InnerTabController.NotifyShow();

		StartCoroutine(ProcessGetRankings());
	}

	public override void OnPageShowDone()
	{
		InnerTabController.NotifyShowDone();
	}

	public override void OnPageHide(bool onDestroy)
	{
		InnerTabController.NotifyHide(onDestroy);
	}

	void OnTabChanged(int idx)
	{
		UpdateRanking();

		if (idx == 0)
		{
			RewardInfoButton.gameObject.SetActive(true);
			WeeklyRewardInfoButton.gameObject.SetActive(false);
		}
		else
		{
			RewardInfoButton.gameObject.SetActive(false);
			WeeklyRewardInfoButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Example with HordeMaxStage = FirstHordeStage + 1: the first two stages are Cleared, the next
	/// is Current, and later ones are Locked. Ids missing from the table, or whose last two digits
	/// exceed HordeStageCount, are always Locked.
	/// </summary>
	HordeStageState GetHordeStageState(int stageId)
	{
		// No horde stage cleared yet: only the first stage is playable.
		if( G.Uc.User.HordeMaxStage < EidTable.Stage.FirstHordeStage) 
			return stageId == EidTable.Stage.FirstHordeStage ? HordeStageState.Current : HordeStageState.Locked ;

		if (!Stage.Table.ContainsKey(stageId))
			return HordeStageState.Locked;
		
		if (stageId % 100 > GameRule.Data.HordeStageCount)
			return HordeStageState.Locked;

		if (stageId <= G.Uc.User.HordeMaxStage)
			return HordeStageState.Cleared;

		if (stageId == G.Uc.User.HordeMaxStage + 1)
			return HordeStageState.Current;

		return HordeStageState.Locked;
	}

	void OnHordeStageButtonClick(GameObject sender)
	{
		var idx = sender.GetBoundParameter<int>();
		// Clicks on the already selected slot or on a locked slot change nothing.
		if(idx == _currentIndex) return;
		if(_stageTemplates[idx].State == HordeStageState.Locked) return;

		_stageTemplates[_currentIndex].Selected = false;
		_stageTemplates[idx].Selected = true;
		_currentIndex = idx;
	}

	IEnumerator ProcessGetRankings()
	{
		if (G.Comm == null)
			yield break;

		if(_updateTimer == null) _updateTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);

		// A cached entry for someone who is no longer a friend forces a refetch by stopping the
		// throttle timer.
		if (_friendRankings != null && _friendRankings.Any(r => r.Key != G.Uid && !G.Uc.Friends.ContainsKey(r.Key)))
			_updateTimer.Stop();

		if (_updateTimer.Active)
		{
			yield break;
		}

		// Friend digests are loaded before the request so that ProcessUpdateCache can resolve
		// names and photos from the cache.
		yield return G.ApplicationComponent.StartCoroutine(G.UserDigestCache.Ensure(G.Uc.Friends.Keys, UserDigestCache.DataType.MyFriend, false));

		// The timer starts before the reply arrives, so a failed or null reply is not retried
		// until it runs out.
		_updateTimer.Start(60 * 3);

		var call = new Call(new PqGetHordeRankings());
		yield return StartCoroutine(G.ChannelSend(call, SendOption.NoInputBlocking));
		var pr = call.Reply.Message as PrGetHordeRankings;
		if (pr == null)
			yield break;

		ProcessUpdateCache(pr);
		UpdateRanking();
	}

	void ProcessUpdateCache(PrGetHordeRankings pr)
	{
		_totalRankingCount = pr.TotalRankingCount;
		_myRank = pr.MyRank;

		var scores = pr.FriendScores ?? new List<HordeScoreData>();
		var friendDigests = scores.Select(r => G.UserDigestCache.Get(r.Uid)).ToList();
		// The player's own entry is always kept, using the local name and auth photo. Other
		// entries are kept only when a digest is cached. A uid repeated in the reply would make
		// ToDictionary throw.
		_friendRankings = scores.Where((r, i) => r.Uid == G.Uid || friendDigests[i] != null)
			.Select(r => new HordeScoreData
			{
				Uid = r.Uid, Score = r.Score,
				Name = r.Uid == G.Uid ? G.Uc.User.Name : friendDigests[scores.IndexOf(r)].Name,
				PhotoUrl = r.Uid == G.Uid ? G.AuthPhotoUrl : friendDigests[scores.IndexOf(r)].PhotoUrl
			})
			.ToDictionary(r => r.Uid, r => r);
		// Null lists become empty so UpdateRanking still clears the list tabs.
		_allRankings = pr.Rankings ?? new List<HordeScoreData>();

		_weeklyTotalRankingCount = pr.WeeklyTotalRankingCount;
		_weeklyMyRank = pr.WeeklyMyRank;

		var weekScores = pr.WeeklyFriendScores ?? new List<HordeScoreData>();
		var weekFriendDigests = weekScores.Select(r => G.UserDigestCache.Get(r.Uid)).ToList();
		_weeklyFriendRankings = weekScores.Where((r, i) => r.Uid == G.Uid || weekFriendDigests[i] != null)
			.Select(r => new HordeScoreData
			{
				Uid = r.Uid, 
				Score = r.Score,
				Name = r.Uid == G.Uid ? G.Uc.User.Name : weekFriendDigests[weekScores.IndexOf(r)].Name,
				PhotoUrl = r.Uid == G.Uid ? G.AuthPhotoUrl : weekFriendDigests[weekScores.IndexOf(r)].PhotoUrl
			})
			.ToDictionary(r => r.Uid, r => r);

		_weeklyAllRankings = pr.WeeklyRankings ?? new List<HordeScoreData>();
	}

	void UpdateRanking()
	{
		var myRank = ShowDaily ? _myRank : _weeklyMyRank;
		var totalRankingCount = ShowDaily ? _totalRankingCount : _weeklyTotalRankingCount;

		// The title's colour tag is closed with [-] before the rank value.
		var title = "[3C3A39]" + (ShowDaily ? Nls.Str("내 전체 순위") : Nls.Str("내 주간 순위")) +":[-] ";
		if (!myRank.HasValue)
		{
			MyRankLabel.text = title + "-";
		}
		else
		{
			MyRankLabel.text = title + "[3C3A39]" + Nls.Format( "{0}위", myRank + 1) + "[-]";
			// A percentile is added only when more than 100 players are ranked. Example: myRank 9
			// of 200 gives 10 / 200 = 0.05, shown as "5%".
			if (totalRankingCount > 100)
			{
				MyRankLabel.text += " [C17B46]" + Nls.Format("(상위 {0})", ((float)(myRank + 1) / totalRankingCount).ToString("#%")) + "[-]";
			}
		}

		var friendRankings = ShowDaily ? _friendRankings : _weeklyFriendRankings;
		if (friendRankings != null)
		{
			var dataList = friendRankings.Select(r => r.Value).ToList();
			var tab0 = InnerTabController.TabPages[0].GetComponent<MainScene_Adventure_Horde_RankingList>();
			// Friend entries come from a dictionary with no defined order, so they are sorted by
			// score here. The full list at tab 1 keeps the server order.
			tab0.OnRankingListUpdate(dataList.OrderByDescending(r => r.Score));
		}

		var rankings = ShowDaily ? _allRankings : _weeklyAllRankings;
		if (rankings != null)
		{
			var tab1 = InnerTabController.TabPages[1].GetComponent<MainScene_Adventure_Horde_RankingList>();
			tab1.OnRankingListUpdate(rankings);
		}

		if (ShowDaily)
		{
			// Time until the next midnight of service time. Example: at 21:30 this shows 2 hours
			// 30 minutes.
			var remainToNextDay = Clock.ServiceNow.Date.AddDays(1) - Clock.ServiceNow;
			DescriptionLabel.text = Nls.Format("{0}시간 {1}분 후 순위 보상이 지급되며, 순위 보상 지급 시 점수는 초기화됩니다.", remainToNextDay.Days * 24 + remainToNextDay.Hours, remainToNextDay.Minutes);
		}
		else
		{
			// Remaps DayOfWeek so that Monday is 0 and Sunday is 6. On a Wednesday (3 becomes 2)
			// it adds 5 days, giving the next Monday midnight. On a Monday it counts to the
			// following Monday.
			var dayOfWeek = ((int)Clock.ServiceNow.DayOfWeek - 1 + 7) % 7;
			var remainToMonday = Clock.ServiceNow.Date.AddDays(7 - dayOfWeek).Date - Clock.ServiceNow;
			DescriptionLabel.text = Nls.Format("{0}일 {1}시간 후 순위 보상이 지급되며, 순위 보상 지급 시 점수는 초기화됩니다.", remainToMonday.Days, remainToMonday.Hours);
		}

	}

	public void OnStartButtonClick()
	{
		var horde = Region.Table[EidTable.Region.Horde];
		if (G.Uc.GetRemainingPlayCount(horde.Id) == 0)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("남은 도전 횟수가 없습니다.\n도전 횟수는 매일 밤 12시에 초기화됩니다."), Nls.Str("도전의 땅"), null);
			return;
		}

		// The result equals the number of cleared stages, which is the slot index of the current
		// stage. Example: HordeMaxStage = FirstHordeStage + 1 gives 2, so slots 0 to 2 may start.
		var maxStage = G.Uc.User.HordeMaxStage >= EidTable.Stage.FirstHordeStage ? G.Uc.User.HordeMaxStage - EidTable.Stage.FirstHordeStage + 1 : 0;
		if (_currentIndex > maxStage)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("이전 난이도를 클리어해야 도전할 수 있습니다!"), Nls.Str("도전의 땅"), null);
			return;
		}

		G.MainContext.RegionId = horde.Id;
		// Slot 0 maps to stage horde.Id + 1.
		G.MainContext.StageId = horde.Id + _currentIndex + 1;

		// The key includes the uid so that each account on the device keeps its own last stage.
		PlayerPrefs.SetInt("HordeLastPlayedStage_" + G.Uid, G.MainContext.StageId);
		PlayerPrefs.Save();

		var argument = new MainScene_Adventure_Team.Argument
		{
			StageId = G.MainContext.StageId
		};

		GoTo("Adventure_Team", argument);
	}

	public void OnVisitButtonClick(GameObject sender)
	{
		// The uid is the parameter bound to the clicked object.
		var uid = sender.GetBoundParameter<int>();
		FriendTaskProcessor.VisitFriend(uid);
	}

	public void OnRewardInfoButtonClick()
	{
		G.UiManager.ShowModal(RewardInfoDialog, null, UiManager.ShowModalOption.BlackCurtain);
	}

	public void OnWeeklyRewardInfoButtonClick()
	{
		G.UiManager.ShowModal(WeeklyRewardInfoDialog, null, UiManager.ShowModalOption.BlackCurtain);
	}

	public void OnResetPlayCountButtonClick()
	{
		// A reset can only be bought once no plays remain.
		if (G.Uc.GetRemainingPlayCount(EidTable.Region.Horde) > 0)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("도전 횟수가 없을때만 사용할 수 있습니다."), Nls.Str("알림"), null);
			return;
		}

		// The label is refreshed only when the purchase callback reports success.
		PurchaseInductionDialog.Show(EidTable.ShopProduct.ResetRegionPlayCount, result =>
		                                     {
			                                     if (result)
			                                     {
													 //횟수 갱신
				                                     PlayCountLabel.text = G.Uc.GetRemainingPlayCount(EidTable.Region.Horde).ToString();		 
			                                     }
		                                     }, EidTable.Region.Horde);
	}
}
