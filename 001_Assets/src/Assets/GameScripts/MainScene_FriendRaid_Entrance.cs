/*
 * Shows the entrance screen for one friend raid: boss status and rewards, the current user's
 * standing, and a scrolling list of participants ranked by damage. OnPageShow takes the raid data
 * from its Argument, looks up the raid's table definition, fills the info and user panels and sets
 * the enter button state. It then starts a coroutine that loads other participants' digests before
 * building the rows. The virtual view asks OnShowItem and OnHideItem for rows by id, and each id
 * is an index into the list that coroutine builds. Entering checks expiry, rank, stamina and
 * friendship before handing off to the team page, and closing the reward dialog redraws the info
 * panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Utility;

using GameCommon.Model;
using GameCommon.Data;
using GameCommon.Message;

public class MainScene_FriendRaid_Entrance : PageItem
{
	/// <summary>
	/// Passed to OnPageShow. A null argument or a null Instance leaves every panel as it was.
	/// </summary>
	public class Argument
	{
		public FriendRaidData Instance;
	}

	public FriendRaidInfoAccessor FriendRaidInfo;
	public FriendRaidUserInfoAccessor UserInfo;
	public UIScrollVirtualView Slots;
	public GameObject SlotTemplate;

	public UILabel ParticipantCountLabel;
	public UIButton EnterButton;
	public UILabel StaminaLabel;
	public FriendRaidRewardDialog FriendRaidRewardDialog;

	/// <summary>
	/// Kept so OnPageHide can close the reward dialog if it is still open when the page goes away.
	/// </summary>
	private UiDialogHandle _friendRaidRewardDialogHandle;
	private FriendRaid _raid;
	private FriendRaidData _instance;
	private FriendRaidParticipant _myData;
	/// <summary>
	/// Backs the virtual list: the id the view passes to OnShowItem is an index into this list. It
	/// is rebuilt by PrepareListAndShow on every show.
	/// </summary>
	private List<Item> _participants;

	/// <summary>
	/// Pairs a participant with a name that is resolved once while the list is built. The name
	/// stays empty when the user digest cache has no entry for that uid.
	/// </summary>
	class Item
	{
		public FriendRaidParticipant Participant;
		public string Name;
	}

	public override string Title
	{
		get { return Nls.Str("절친 레이드"); }
	}

	public override void OnPageLoad()
	{
		// The callbacks are registered once at load, so every later show reuses them.
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;
	}

	public override void OnPageShow(object parameter, bool forward)
	{
		var arg = (Argument)parameter;
		_instance = arg != null ? arg.Instance : null;

		// Validation
		if (_instance == null)
			return;

		_raid = FriendRaid.Table.TryGet(_instance.FriendRaidId);
		if (_raid == null)
			return;

		// Null when the current user has not taken part yet. SetUserInfo then shows a zeroed
		// record instead.
		_myData = _instance.GetParticipantData(G.Uid);

		SetFriendRaidInfo(_raid, _instance);
		SetUserInfo(_raid, _instance, _myData);
		// A grey stamina label marks the button as disabled.
		if (_instance.IsEnterable(G.Uc, G.Uid))
		{
			UiUtility.SetButtonEnable(EnterButton.gameObject, true);
			StaminaLabel.color = new Color32(255, 255, 255, 255);
		}
		else
		{
			UiUtility.SetButtonEnable(EnterButton.gameObject, false);
			StaminaLabel.color = new Color32(91, 91, 91, 255);
		}
		StaminaLabel.text = GameRule.Data.FriendRaidStaminaCost.ToString();

		// The participant list fills in asynchronously, so ParticipantCountLabel only updates
		// after the digests have loaded.
		StartCoroutine(PrepareListAndShow());
	}

	public override void OnPageHide(bool onDestroy)
	{
		if (_friendRaidRewardDialogHandle != null && _friendRaidRewardDialogHandle.Visible)
			_friendRaidRewardDialogHandle.Dialog.Hide();
	}

	public void OnShowFriendRaidRewardDialog()
	{
		if (_instance == null)
			return;

		StartCoroutine(ProcessShowFriendRaidRewardDialog(_instance));
	}

	private IEnumerator ProcessShowFriendRaidRewardDialog(FriendRaidData instance)
	{
		// Reward types are passed only once FinishTime has passed. While the raid is still
		// running, the dialog receives null.
		_friendRaidRewardDialogHandle = G.UiManager.ShowModal(FriendRaidRewardDialog, new FriendRaidRewardDialog.Argument { FriendRaidInstance = instance, RaidRewardTypes = instance.FinishTime < Clock.ServiceNow ? instance.GetRewardTypes(G.Uid) : null }, UiManager.ShowModalOption.BlackCurtain);
		yield return StartCoroutine(_friendRaidRewardDialogHandle.WaitForHide());

		// The info panel is redrawn after the dialog closes so the remaining time and result tags
		// reflect the current clock.
		SetFriendRaidInfo(_raid, _instance);
	}

	public void OnEnterButtonClick(GameObject sender)
	{
		if (_raid == null || _raid.StageId <= 0)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("레이드 정보가 없습니다."), Nls.Str("오류"));
			return;
		}
		if (_instance.FinishTime < Clock.ServiceNow)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("이미 종료된 레이드 입니다."), Nls.Str("오류"));
			return;
		}
		// The stage is looked up with the indexer rather than TryGet, so _raid.StageId must exist
		// in Stage.Table.
		var stage = Stage.Table[_raid.StageId];
		if (stage.RequiredRank > G.Uc.User.Rank)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("입장 불가능한 랭크입니다."), Nls.Str("입장 불가"));
			return;
		}
		if (G.Uc.User.RaidStamina < GameRule.Data.FriendRaidStaminaCost)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("레이드 행동력이 부족합니다."), Nls.Str("입장 불가"));
			return;
		}
		// Entry is allowed only to the raid's finder or to someone who has the finder in their
		// friend map.
		if (_instance.FinderUid != G.Uid && !G.Uc.Friends.ContainsKey(_instance.FinderUid))
		{
			UiMessageBox.ShowMessageBox(Nls.Str("절친의 레이드가 아닙니다."), Nls.Str("입장 불가"));
			return;
		}


		// The main context is updated before GoTo so the team page sees the raid's stage and
		// region.
		G.MainContext.StageId = stage.Id;
		G.MainContext.RegionId = stage.ParentRegion.Id;

		var arg = new MainScene_Adventure_Team.Argument
		{
			StageId = _raid.StageId,
			FriendRaidInstance = _instance,
		};
		GoTo("Adventure_Team", arg);
	}

	private void SetFriendRaidInfo(FriendRaid raid, FriendRaidData instance)
	{
		// Validation
		if (raid == null || instance == null)
			return;

		// A FinishTime equal to now counts as ended. Hours and Minutes are the TimeSpan's
		// components, so 3h 25m left prints 3 and 25.
		if (instance.FinishTime > Clock.ServiceNow)
		{
			FriendRaidInfo.ResultTag.gameObject.SetActive(false);

			var timeRemaining = instance.FinishTime - Clock.ServiceNow;
			FriendRaidInfo.TimeLabel.text = Nls.Format("{0}시간 {1}분 남음", timeRemaining.Hours, timeRemaining.Minutes);
		}
		else if (instance.ClearFailed)
		{
			FriendRaidInfo.ResultTag.gameObject.SetActive(true);
			FriendRaidInfo.ResultTag_Success.gameObject.SetActive(false);
			FriendRaidInfo.ResultTag_Failure.gameObject.SetActive(true);
			FriendRaidInfo.FrameFailure.gameObject.SetActive(true);
			FriendRaidInfo.TimeLabel.text = Nls.Str("토벌 보상 없음");
			FriendRaidInfo.TimeLabel.color = Color.white;
			FriendRaidInfo.TimeLabel.alpha = 0.4f;
		}
		else
		{
			FriendRaidInfo.ResultTag.gameObject.SetActive(true);
			FriendRaidInfo.ResultTag_Success.gameObject.SetActive(true);
			FriendRaidInfo.ResultTag_Failure.gameObject.SetActive(false);
			FriendRaidInfo.TimeLabel.text = Nls.Str("토벌 보상 우편으로 지급");
		}

		var monster = Monster.Table.TryGet(raid.MonsterId);

		FriendRaidInfo.RaidNameLabel.text = string.Format("{0}\n({1})", raid.Name, Nls.Format("랭크{0}", raid.Rank));
		// The icon loads asynchronously, and the callback may run after the page is gone, hence
		// the null check on FriendRaidInfo.
		G.ResourceManager.LoadCharacterIconAsync(monster.CharacterId, (characterId, tex) =>
		{
			// 화면에 표시되지 않는 경우 Bail Out
			if (FriendRaidInfo == null)
				return;
			if (tex == null)
				G.Logger.WarnFormat("<CHARICON> NO TEXTURE ({0}, {1})", monster.CharacterId, characterId);

			FriendRaidInfo.BossSlot_Image.mainTexture = tex;
			FriendRaidInfo.BossSlot_Image.gameObject.SetActive(true);
			FriendRaidInfo.BossSlot_EliteFrame.gameObject.SetActive(raid.Type == FriendRaidType.Monster_Elite);
		});

		// The denominator is the larger of current and max HP, so the bar never goes past 1. With
		// HP 120 and max 100 the bar is full, while the label below uses the raw ratio and prints
		// 120%.
		FriendRaidInfo.HpBar.value = (float)instance.BossHp / Math.Max(instance.BossHp, raid.BossMaxHp);
		FriendRaidInfo.HpBar_Label.text = string.Format("{0}/{1}({2:0%})", instance.BossHp, raid.BossMaxHp, (float)instance.BossHp / (float)raid.BossMaxHp);

		// 1도전 하고 토벌까지 해서 획득 가능한 최대 보상을 표시
		var playReward = raid.GetReward(FriendRaidRewardType.Play);
		// An empty play reward is shown as a zero medal so the slot is not blank. The label still
		// prints playReward.Value.
		FriendRaidInfo.PlayReward_ProductSlot.Goods = playReward != Goods.Empty ? playReward : Goods.Medal(0);
		FriendRaidInfo.PlayReward_ProductSlot.CountLabel.gameObject.SetActive(false);
		FriendRaidInfo.PlayReward_Label.text = playReward.Value.ToString();

		// 개설자인 경우 토벌자와 참가 보상을 모두 수령하므로 그 합계를,
		// 그렇지 않은 경우 최대 보상을 표시한다
		Goods clearReward;
		if (instance.FinderUid == G.Uid)
		{
			clearReward = raid.GetReward(FriendRaidRewardType.Finder, FriendRaidRewardType.Play);
		}
		else
		{
			var clearRewardTypeA = raid.GetReward(FriendRaidRewardType.Finisher, FriendRaidRewardType.Play);
			var clearRewardTypeB = raid.GetReward(FriendRaidRewardType.Contribution, FriendRaidRewardType.Play);
			// When the two values are equal, the Contribution total is chosen.
			clearReward = clearRewardTypeA.Value > clearRewardTypeB.Value ? clearRewardTypeA : clearRewardTypeB;
		}
		FriendRaidInfo.ClearReward_ProductSlot.Goods = clearReward;
		FriendRaidInfo.ClearReward_ProductSlot.CountLabel.gameObject.SetActive(false);
		FriendRaidInfo.ClearReward_Label.text = clearReward.Value.ToString();
	}

	private void SetUserInfo(FriendRaid raid, FriendRaidData instance, FriendRaidParticipant myData)
	{
		if (myData == null)
		{
			myData = new FriendRaidParticipant
			{
				Uid = G.Uid,
				Damage = 0,
				PlayCount = 0,
				TeamCharacterIds = new List<int>() { -1 },
			};
		}
		
		UserInfo.NameLabel.text = G.Uc.User.Name;

		UserInfo.CharacterSlot.GetComponent<CharacterSlot>().CharacterId = myData.TeamCharacterIds != null && myData.TeamCharacterIds.Any() ? myData.TeamCharacterIds.First() : -1;
		// Remaining plays are the max minus the plays used. With a max of 5 and 2 played, the
		// label reads "3 / 5".
		UserInfo.RemainingCount_Label.text = string.Format("{0} / {1}", raid.GetMaxPlayCount(G.Uc) - myData.PlayCount, raid.GetMaxPlayCount(G.Uc));
		// Damage as a share of max HP: 2500 against 10000 prints "2500 (25.00%)".
		UserInfo.TotalDamage_Label.text = string.Format("{0} ({1:0.00%})", myData.Damage, (float)myData.Damage / (float)raid.BossMaxHp);

		// Every tag is first reset to the dimmed default look, because the panel is reused across
		// shows. Earned tags are then highlighted below.
		foreach (var component in UserInfo.RewardTag.GetComponentsInChildren<UISprite>())
			component.spriteName = "FriendRaid_Tag_Default";
		foreach (var component in UserInfo.RewardTag.GetComponentsInChildren<UILabel>())
		{
			component.color = new Color(1f, 1f, 1f, 0.5f);
			component.applyGradient = false;
			component.effectStyle = UILabel.Effect.None;
		}

		var rewardTypes = instance.GetRewardTypes(G.Uid);
		foreach (var rewardType in rewardTypes)
		{
			switch (rewardType)
			{
				case FriendRaidRewardType.Finder:
					UserInfo.RewardTag_Finder_Background.spriteName = "FriendRaid_Tag_Finder";
					ApplyLabelEffect(UserInfo.RewardTag_Finder_Label);
					break;
				case FriendRaidRewardType.Contribution:
					UserInfo.RewardTag_Contribution_Background.spriteName = "FriendRaid_Tag_Contribution";
					ApplyLabelEffect(UserInfo.RewardTag_Contribution_Label);
					break;
				case FriendRaidRewardType.Finisher:
					UserInfo.RewardTag_Finisher_Background.spriteName = "FriendRaid_Tag_Finisher";
					ApplyLabelEffect(UserInfo.RewardTag_Finisher_Label);
					break;
			}
		}
	}

	/// <summary>
	/// The highlighted style for an earned reward tag: white text with a gradient and an eight-way
	/// outline.
	/// </summary>
	private static void ApplyLabelEffect(UILabel label)
	{
		label.color = Color.white;
		label.applyGradient = true;
		label.effectStyle = UILabel.Effect.Outline8;
	}

	private IEnumerator PrepareListAndShow()
	{
		// Cleared first so repeated shows do not stack rows from earlier visits.
		Slots.Clear();

		if (_instance.Participants != null)
		{
			// The current user is left out of the digest request, since their name comes from
			// G.Uc.
			var uids = _instance.Participants.Where(x => x.Uid != G.Uid).Select(x => x.Uid);
			yield return StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.Others));
		}

		_participants = new List<Item>();
		if (_instance.Participants != null)
		{
			// The sorted list is written back into the shared raid data, so its order persists
			// beyond this page.
			_instance.Participants = _instance.Participants.OrderByDescending(p => p.Damage).ToList();

			int count = 0;
			foreach (var participant in _instance.Participants)
			{
				// Participants with no team are skipped. count only advances for rows that are
				// added, so view ids stay contiguous and match _participants indexes.
				if (participant.TeamCharacterIds == null)
					continue;

				string name = string.Empty;
				if (participant.Uid == G.Uid)
					name = G.Uc.User.Name;
				else
				{
					var userData = G.UserDigestCache.Get(participant.Uid);
					if (userData != null)
						name = userData.Name;
				}

				_participants.Add(new Item
				{
					Participant = participant,
					Name = name
				});

				// The view id equals this row's index in _participants.
				Slots.AddItem(count, 105f);
				count++;
			}
		}

		// Counts only the rows that were listed, so skipped participants are not included.
		ParticipantCountLabel.text = Nls.Format("참여 인원 {0}명", _participants.Count);
	}

	private GameObject OnShowItem(int id)
	{
		// A fresh row is cloned each time the view shows an id, and OnHideItem destroys it.
		GameObject go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
		var item = go.GetComponent<FriendRaidParticipantSlotAccessor>();
		var dataItem = _participants.ElementAtOrDefault(id);

		// For an id with no data, the bare clone is returned unfilled.
		if (dataItem == null || dataItem.Participant == null)
			return go;

		item.NameLabel.text = dataItem.Name;

		// 본인의 경우 배경 변경
		if (dataItem.Participant.Uid == G.Uid)
			item.Frame.spriteName = "FriendRaid_Entrance_Player_List_Frame_02";

		// 캐릭터 목록 작성
		int index = 0;
		// The first character is drawn large at the left. The others are drawn at half that scale
		// in a row, 50 units apart: index 1 at -208, index 2 at -158.
		foreach (var characterId in dataItem.Participant.TeamCharacterIds)
		{
			GameObject characterSlot = NGUITools.AddChild(item.Characters_Slots, item.Characters_SlotTemplate);
			characterSlot.SetActive(true);
			characterSlot.GetComponent<CharacterSlot>().CharacterId = characterId;
			// Each slot is bound to the participant's uid, so a click can offer a visit.
			characterSlot.BindOnClick(OnParticipantCharacterClick, dataItem.Participant.Uid);
			if (index == 0)
			{
				characterSlot.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
				characterSlot.transform.localPosition = new Vector3(-276, 1);
			}
			else
			{
				characterSlot.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
				characterSlot.transform.localPosition = new Vector3(-208 + ((index - 1) * 50), -18);
			}
			++index;
		}
		// The total is at least the play count, so 6 plays against a max of 5 prints "6/6" rather
		// than "6/5".
		item.PlayCount_Label.text = string.Format("{0}/{1}", dataItem.Participant.PlayCount, Mathf.Max(_raid.GetMaxPlayCount(G.Uc), dataItem.Participant.PlayCount));
		int damage = dataItem.Participant.Damage;
		item.TotalDamage_Label.text = string.Format("{0} ({1:0.00%})", damage, (float)damage / (float)_raid.BossMaxHp);

		var rewardTypes = _instance.GetRewardTypes(dataItem.Participant.Uid);
		foreach (var rewardType in rewardTypes)
		{
			switch (rewardType)
			{
				case FriendRaidRewardType.Finder:
					item.RewardTag_Finder_Background.spriteName = "FriendRaid_Tag_Finder";
					ApplyLabelEffect(item.RewardTag_Finder_Label);
					break;
				case FriendRaidRewardType.Contribution:
					item.RewardTag_Contribution_Background.spriteName = "FriendRaid_Tag_Contribution";
					ApplyLabelEffect(item.RewardTag_Contribution_Label);
					break;
				case FriendRaidRewardType.Finisher:
					item.RewardTag_Finisher_Background.spriteName = "FriendRaid_Tag_Finisher";
					ApplyLabelEffect(item.RewardTag_Finisher_Label);
					break;
			}
		}

		// The group request button stays active only for other users when CheckSendRequest reports
		// success. Otherwise it is disabled and faded.
		if (dataItem.Participant.Uid != G.Uid && FriendTaskProcessor.CheckSendRequest(dataItem.Participant.Uid, FriendRequestType.JoinGroup) == ResultCode.Application_Success)
		{
			// The row object is bound together with its data so the click handler can reach that
			// row's accessor.
			item.GroupRequestButton.BindOnClick(OnGroupRequestButtonClick, new KeyValuePair<Item, GameObject>(dataItem, go));
		}
		else
		{
			item.GroupRequestButton.isEnabled = false;
			item.GroupRequestButton.FindChildComponent<UILabel>("Label").color = new Color32(255, 255, 255, 50);
		}


		// Drag forwarders inside the row, including inactive ones, point at the list, so dragging
		// a row scrolls the view.
		foreach (var forwarder in go.GetComponentsInChildren<UIDragForwarder>(true))
		{
			forwarder.Target = Slots;
		}

		go.SetActive(true);
		return go;
	}

	public void OnParticipantCharacterClick(GameObject sender)
	{
		int id = sender.GetBoundParameter<int>();
		// Clicking one's own characters does nothing.
		if (id == G.Uid) return;
		UiMessageBox.ShowQuestionBox(
			Nls.Str("방문 하시겠습니까?"),
			Nls.Str("친구 방문"),
			UiMessageBox.QuestionType.YesNo,
			(UiMessageBox.QuestionResult result) =>
			{
				if (result != UiMessageBox.QuestionResult.Yes) return;
				FriendTaskProcessor.VisitFriend(id);
			});
	}

	private void OnHideItem(int id, GameObject go)
	{
		DestroyObject(go);
	}

	void OnGroupRequestButtonClick(GameObject sender)
	{
		var paramMap = sender.GetBoundParameter<KeyValuePair<Item, GameObject>>();
		var dataItem = paramMap.Key;

		var accessor = paramMap.Value.GetComponent<FriendRaidParticipantSlotAccessor>();
		// The button is disabled only when the callback reports success. A failed request leaves
		// it usable for another try.
		FriendTaskProcessor.SendRequest(dataItem.Participant.Uid, dataItem.Name, FriendRequestType.JoinGroup, ret =>
		{
			if (ret)
			{
				accessor.GroupRequestButton.isEnabled = false;
				accessor.GroupRequestButton.FindChildComponent<UILabel>("Label").color = new Color32(255, 255, 255, 50);
			}
		});
	}
}
