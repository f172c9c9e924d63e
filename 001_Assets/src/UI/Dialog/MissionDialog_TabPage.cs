/*
 * Shows one mission period (daily, weekly, monthly or achievements) as a virtual scroll list whose
 * rows are built only when shown and destroyed when hidden. OnPageShow filters the user's missions
 * by MissionPeriodType into MissionList, and ShowItems sorts that list, re-adds the row ids while
 * keeping the scroll position, and refreshes the completed-count label. A row's button either
 * claims the reward through a server call, playing gacha, mail and reward notices in turn before
 * rebuilding the list, or hides the dialog and queues navigation pages for the mission's content.
 * Developer controls send reset or replace requests and then rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static Communicator;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Core;
using Core.Utility;
using UnityEngine;

public class MissionDialog_TabPage : TabPage
{
	public UIScrollVirtualView Missions;
	public GameObject MissionTemplate;
	public UILabel MissionCountLabel;
	public GameObject Dev;
	public UIInput DevRankInput;
	/// <summary>
	/// Filters MissionList in OnPageShow and picks the label text in RefreshStatus.
	/// </summary>
	public MissionPeriodType MissionPeriodType;
	/// <summary>
	/// Holds Mission table entries, not UserMission records. OnPageShow rebuilds it and ShowItems
	/// re-sorts it in place.
	/// </summary>
	protected List<Mission> MissionList;

    public MissionDialog_TabPage()
	{
	}

	public override void OnPageLoad()
	{
	}

	public override void OnPageShow(object parameter)
	{
		this.Missions.OnShowItem = this.OnShowItem;
		this.Missions.OnHideItem = this.OnHideItem;
		// Starts from the user's mission keys rather than the whole table, so a mission with no
		// user record never appears; the table entry supplies Period.
		this.MissionList = (from m in G.Uc.Missions select Mission.Table[m.Key] into m
		where m.Period == this.MissionPeriodType
		select m).ToList();
		this.Dev.SetActive(G.DeveloperMode);
		this.ShowItems();
	}

	private void ShowItems()
	{
		// The offset is read before Clear and restored by Scroll after the rows are re-added, so a
		// rebuild after claiming a reward keeps the user's place.
		float viewOffset = this.Missions.ViewOffset;
		this.Missions.Clear();
		// Sorting before adding makes the row order follow CompareMission.
		this.MissionList.Sort(new System.Comparison<Mission>(MissionDialog_TabPage.CompareMission));
		for (int i = 0; i < this.MissionList.Count; i++)
		{
			// Each row is keyed by mission id with a height of 100; OnShowItem receives this id.
			this.Missions.AddItem(this.MissionList[i].Id, 100f);
		}
		this.Missions.ScrollBar.gameObject.SetActive(this.MissionList.Count > 0);
		this.Missions.Scroll(viewOffset);
		this.RefreshStatus();
	}

	protected void RefreshStatus()
	{
		// A mission counts as completed when progress has reached the goal, whatever its state, so
		// claimed missions still count; three such missions out of five give "(3/5)".
		int completedCount = this.MissionList.Count((Mission m) => m.Goal <= G.Uc.Missions[m.Id].Progress);
		string text = string.Empty;
		// A period outside these four leaves the text empty, so the label shows only the count.
		switch (this.MissionPeriodType)
		{
		case MissionPeriodType.Daily:
			text = Nls.Str("완료한 일일 미션");
			break;
		case MissionPeriodType.Weekly:
			text = Nls.Str("완료한 주간 미션");
			break;
		case MissionPeriodType.Monthly:
			text = Nls.Str("완료한 월간 미션");
			break;
		case MissionPeriodType.Achievement:
			text = Nls.Str("완료한 업적");
			break;
		}
		this.MissionCountLabel.text = text + string.Format(" ({0}/{1})", completedCount, this.MissionList.Count);
	}

	private GameObject OnShowItem(int id)
	{
		// The row stays inactive while it is filled and is activated just before it is returned.
		GameObject itemObject = NGUITools.AddChild(this.Missions.gameObject, this.MissionTemplate);
		itemObject.SetActive(false);
		MissionTemplateAccessor accessor = itemObject.GetComponent<MissionTemplateAccessor>();
		UserMission userMission = G.Uc.Missions[id];
		Mission mission = Mission.Table[id];
		// A mission's own icon name wins; otherwise the sprite falls back to a default for its
		// period.
		if (!string.IsNullOrEmpty(mission.IconName))
		{
			accessor.Icon_Sprite.spriteName = mission.IconName;
		}
		else
		{
			switch (mission.Period)
			{
			case MissionPeriodType.Daily:
				accessor.Icon_Sprite.spriteName = "Icon_Mission_Day";
				break;
			case MissionPeriodType.Weekly:
				accessor.Icon_Sprite.spriteName = "Icon_Mission_Week";
				break;
			case MissionPeriodType.Monthly:
				accessor.Icon_Sprite.spriteName = "Icon_Mission_month";
				break;
			case MissionPeriodType.Achievement:
				accessor.Icon_Sprite.spriteName = "Icon_Mission_Achievement";
				break;
			}
		}
		accessor.MissionTitle.text = mission.Desc;
		// DetailDesc is used as a format string whose {0} is filled with Goal.
		accessor.MissionDescription.text = string.Format(mission.DetailDesc, mission.Goal);
		// Progress is clamped to the goal, so progress 7 with goal 5 gives a full bar and the
		// label "5/5".
		accessor.ProgressBar.value = (float)System.Math.Min(userMission.Progress, mission.Goal) / (float)mission.Goal;
		accessor.ProgressBar_Label.text = string.Format("{0}/{1}", System.Math.Min(userMission.Progress, mission.Goal), mission.Goal);
		int rewardIndex = 0;
		// Rewards are laid out right to left, 70 units apart at half scale: the first at x 0, the
		// second at -70, the third at -140.
		foreach (Goods reward in mission.Rewards)
		{
			GameObject rewardObject = NGUITools.AddChild(accessor.Rewards, accessor.RewardTemplate.gameObject);
			rewardObject.SetActive(true);
			rewardObject.transform.localPosition = new UnityEngine.Vector3((float)(-(float)rewardIndex * 70), 0f, 0f);
			rewardObject.transform.localScale = new UnityEngine.Vector3(0.5f, 0.5f, 0.5f);
			MissionRewardAccessor rewardAccessor = rewardObject.GetComponent<MissionRewardAccessor>();
			// Both branches assign the goods; cash rewards also hide their count label.
			if (reward.Type == GoodsType.Cash)
			{
				rewardAccessor.ProductSlot.Goods = reward;
				rewardAccessor.ProductSlot.CountLabel.gameObject.SetActive(false);
			}
			else
			{
				rewardAccessor.ProductSlot.Goods = reward;
			}
			rewardIndex++;
		}
		// State is checked before progress, so locked and already claimed rows get the curtain
		// whatever their progress. Only after that does a finished row get the claim button, bound
		// to the mission id.
		if (userMission.State == MissionState.Locked)
		{
			accessor.Curtain.gameObject.SetActive(true);
			accessor.LockButton.gameObject.SetActive(true);
		}
		else if (userMission.State == MissionState.RewardReceived)
		{
			accessor.Curtain.gameObject.SetActive(true);
			accessor.CompleteButton.gameObject.SetActive(true);
		}
		else if (userMission.Progress >= mission.Goal)
		{
			accessor.ReceiveRewardButton.gameObject.SetActive(true);
			accessor.ReceiveRewardButton.BindOnClick(new UIEventListener.VoidDelegate(this.OnTakeRewardClick), id);
		}
		else
		{
			accessor.MoveButton.gameObject.SetActive(true);
			// React missions show the move button but bind no click handler to it.
			if (mission.Type != MissionType.React)
			{
				accessor.MoveButton.gameObject.BindOnClick(new UIEventListener.VoidDelegate(this.OnMoveButtonClick), mission);
			}
		}
		// Inactive children are included because the row is still inactive here; each forwarder
		// hands drags to the scroll view so that dragging on a row scrolls the list.
		UIDragForwarder[] dragForwarders = accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true);
		for (int i = 0; i < dragForwarders.Length; i++)
		{
			UIDragForwarder dragForwarder = dragForwarders[i];
			dragForwarder.Target = this.Missions;
		}
		itemObject.SetActive(true);
		return itemObject;
	}

	private void OnHideItem(int id, GameObject go)
	{
		// Rows are not pooled: each hide destroys the row and the next show builds it again from
		// the template.
		UnityEngine.Object.DestroyObject(go);
	}

	private void OnTakeRewardClick(GameObject sender)
	{
		// Reads the mission id that OnShowItem bound to the claim button.
		int missionId = sender.GetBoundParameter<int>();
		this.StartCoroutine(this.ProcessTakeReward(missionId));
	}

	private IEnumerator ProcessTakeReward(int missionId)
	{
		// Both lists are cleared before the request is sent.
		G.ClearNewlyAddedItemList();
		G.ClearNewlyCollectedCardList();
		Call call = new Call(new PqTakeMissionReward
		{
			TargetMissionId = missionId
		});
		yield return base.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		PrTakeMissionReward pr = (PrTakeMissionReward)call.Reply.Message;
		// When the reply holds no message, the presentation is skipped, but the list is still
		// rebuilt below.
		if (pr != null)
		{
			// Gacha goods play in shuffled order; more than one item selects the multi machine
			// type, and exactly one the single type.
			if (pr.GachaRewards != null && pr.GachaRewards.Any<Goods>())
			{
				yield return base.StartCoroutine(G.CutSceneManager.ProcessPlayCutScene(new CutSceneArgument
				{
					Id = "Gacha",
					Data = new CutSceneGacha.Argument
					{
						GoodsList = pr.GachaRewards.Shuffle<Goods>().ToList<Goods>(),
						MachineType = ((pr.GachaRewards.Count > 1) ? CutSceneGacha.GachaType.MultiAdd : CutSceneGacha.GachaType.SingleAdd)
					}
				}));
			}
			// Lists the goods that went to the mailbox in one message box and waits for it to
			// close before the reward displays that follow.
			if (pr.PostRewards != null && pr.PostRewards.Any<Goods>())
			{
				string itemList = string.Join(", ", (from x in pr.PostRewards
				select x.ToLocaleString()).ToArray<string>());
				UiDialogHandle dlg = UiMessageBox.ShowMessageBox(Nls.Str("수령하지 못한 아이템들이 우편으로 발송되었습니다.") + "\n" + itemList, Nls.Str("우편 발송 안내"), null);
				yield return base.StartCoroutine(dlg.WaitForHide());
			}
			// Item goods go to the acquired-items view first; every other goods type is queued as
			// a notice afterward.
			if (pr.Rewards != null)
			{
				yield return base.StartCoroutine(G.ShowAcquiredItemsInfo(false, (from g in pr.Rewards
				where g.Type == GoodsType.Item
				select g).ToList<Goods>()));
				G.UiNoticeManager.AddNoticeRewards((from g in pr.Rewards
				where g.Type != GoodsType.Item
				select g).ToList<Goods>(), false);
				G.UiNoticeManager.ShowNotice();
			}
		}
		// Rebuilding moves the claimed row to its place for its new state.
		this.ShowItems();
		yield break;
	}

	private void OnMoveButtonClick(GameObject sender)
	{
		// The mission dialog is hidden before any page is queued.
		G.UiManager.GetModalHandle<MissionDialog>().Dialog.Hide(null);
		PageNavigator activePageNavigator = G.ActivePageNavigator;
		Mission mission = sender.GetBoundParameter<Mission>();
		// Gated cases show a notice and return before AddPageHistoryDone. Types with no case queue
		// no page, but AddPageHistoryDone still runs.
		switch (mission.Type)
		{
		case MissionType.Stage:
		case MissionType.Stage_Material:
		case MissionType.Stage_SimpleInit:
		case MissionType.DungeonSweep:
		case MissionType.SpecialStage_Clear:
		case MissionType.SpecialStage_Win:
		case MissionType.StagePlay:
		case MissionType.HordePlay:
			this.AddStagePageHistory(activePageNavigator, mission);
			break;
		case MissionType.StagePlay_Any:
		case MissionType.LordcraftPlay_Any:
		case MissionType.LordcraftWin_Any:
		case MissionType.PracticePlay_Any:
		case MissionType.PracticeWin_Any:
			activePageNavigator.AddPageHistory("Adventure_World", null, null);
			break;
		case MissionType.AllowanceReceive:
			// Passes the mission's first parameter to the material dialog.
			MaterialInfoDialog.Show(mission.Parameters[0]);
			break;
		case MissionType.Raise:
			if (!GameRule.Data.CanUserRaise(G.Uc.User))
			{
				UiMessageBox.ShowMessageBox(Nls.Str("강화는 2-3 스테이지 클리어 이후에 가능합니다."), Nls.Str("알림"), null);
				return;
			}
			activePageNavigator.AddPageHistory("Character", new MainScene_Character.Argument
			{
				TabIndex = new int?(1)
			}, null);
			break;
		case MissionType.Evolve:
			if (!GameRule.Data.CanUserEvolve(G.Uc.User))
			{
				UiMessageBox.ShowMessageBox(Nls.Str("진화는 1-2 스테이지 클리어 이후에 가능합니다."), Nls.Str("알림"), null);
				return;
			}
			activePageNavigator.AddPageHistory("Character", new MainScene_Character.Argument
			{
				TabIndex = new int?(2)
			}, null);
			break;
		case MissionType.Awaken:
			if (!GameRule.Data.CanUserAwaken(G.Uc.User))
			{
				UiMessageBox.ShowMessageBox(Nls.Str("각성은 11랭크 도달시 가능합니다."), Nls.Str("알림"), null);
				return;
			}
			activePageNavigator.AddPageHistory("Character", new MainScene_Character.Argument
			{
				TabIndex = new int?(5)
			}, null);
			break;
		case MissionType.Transcend:
			if (!GameRule.Data.CanUserTranscend(G.Uc.User))
			{
				UiMessageBox.ShowMessageBox(Nls.Str("초월은 6랭크 도달시 가능합니다."), Nls.Str("알림"), null);
				return;
			}
			activePageNavigator.AddPageHistory("Character", new MainScene_Character.Argument
			{
				TabIndex = new int?(4)
			}, null);
			break;
		case MissionType.Team:
			activePageNavigator.AddPageHistory("Character", new MainScene_Character.Argument
			{
				TabIndex = new int?(6)
			}, null);
			break;
		case MissionType.Card_Collection:
			activePageNavigator.AddPageHistory("Character", new MainScene_Character.Argument
			{
				OpenCardBook = true
			}, null);
			break;
		case MissionType.Sell:
			if (!GameRule.Data.CanUserSell(G.Uc.User))
			{
				UiMessageBox.ShowMessageBox(Nls.Str("판매는 2-3 스테이지 클리어 이후에 가능합니다."), Nls.Str("알림"), null);
				return;
			}
			activePageNavigator.AddPageHistory("Character", new MainScene_Character.Argument
			{
				TabIndex = new int?(3)
			}, null);
			break;
		case MissionType.GachaRoll:
		case MissionType.TributeBurn:
			activePageNavigator.AddPageHistory("Shop", new MainScene_Shop.Argument
			{
				ProductId = EidTable.ShopProduct.FameGachaMultiple
			}, null);
			break;
		case MissionType.FriendAddOtherUser:
		case MissionType.FriendAddOtherLeader:
			activePageNavigator.AddPageHistory("Friend", new MainScene_Friend.Argument
			{
				TabIndex = new int?(2)
			}, null);
			break;
		case MissionType.PlazaMessagePost:
			activePageNavigator.AddPageHistory("Plaza", null, null);
			break;
		case MissionType.PlazaLikesGive:
			activePageNavigator.AddPageHistory("Plaza", null, null);
			break;
		// The product to open comes from the mission's first parameter.
		case MissionType.ShopBuyItemFromOther:
			activePageNavigator.AddPageHistory("Shop", new MainScene_Shop.Argument
			{
				ProductId = mission.Parameters[0]
			}, null);
			break;
		}
		activePageNavigator.AddPageHistoryDone();
	}

	/// <summary>
	/// Friend-raid and horde missions open their own pages after a rule check. Every other mission
	/// resolves a stage id and queues the world page with that stage.
	/// </summary>
	public void AddStagePageHistory(PageNavigator navigator, Mission missionDesc)
	{
		if (missionDesc.RegionType == RegionType.FriendRaid)
		{
			if (!GameRule.Data.CanUserPlayFriendRaid(G.Uc.User))
			{
				// The required stage id is split into two parts: 10203 / 100 % 100 gives 2 and
				// 10203 % 100 gives 3, so the text reads "2-3".
				UiMessageBox.ShowMessageBox(Nls.Format("절친레이드는 {0}-{1} 스테이지 클리어 이후에 가능합니다.", GameRule.Data.FriendRaidRequiredStageId / 100 % 100, GameRule.Data.FriendRaidRequiredStageId % 100), Nls.Str("알림"), null);
				return;
			}
			navigator.AddPageHistory("FriendRaid_List", null, null);
			return;
		}
		else
		{
			if (missionDesc.RegionType == RegionType.Horde)
			{
				if (!GameRule.Data.CanUserPlayHorde(G.Uc.User))
				{
					UiMessageBox.ShowMessageBox(Nls.Format("도전의 땅은 {0}-{1} 스테이지 클리어 이후에 가능합니다.", GameRule.Data.HordeRequiredStageId / 100 % 100, GameRule.Data.HordeRequiredStageId % 100), Nls.Str("알림"), null);
					return;
				}
				navigator.AddPageHistory("Adventure_Horde", null, null);
				return;
			}
			else
			{
				int regionId = missionDesc.RegionId;
				int stageId = missionDesc.StageId;
				// Event handling applies when the mission targets event regions in general or its
				// own region is an event region.
				if (missionDesc.RegionType == RegionType.EventRegion || (regionId != 0 && Region.Table[regionId].Type == RegionType.EventRegion))
				{
					// Only the first open festival is used.
					FestivalEventRegionOpen festival = FestivalManager.Instance.EventRegionOpenContext.GetFestivals(G.Uc).FirstOrDefault<FestivalEventRegionOpen>();
					if (festival == null)
					{
						// With no festival open, the notice is shown but the mission's own region
						// and stage stay in place and navigation goes on.
						UiMessageBox.ShowMessageBox(Nls.Str("현재 열려 있는 던전이 없습니다."), Nls.Str("알림"), null);
					}
					else if (regionId != 0 && !Region.Table[regionId].HasFestival(G.Uc))
					{
						// The mission's specific region is closed, so both ids are zeroed and the
						// fallbacks below pick the stage.
						UiMessageBox.ShowMessageBox(Nls.Str("해당 강림이 열려있지 않습니다."), Nls.Str("알림"), null);
						regionId = 0;
						stageId = 0;
					}
					else
					{
						// Otherwise the mission is redirected to the first stage of the open
						// festival's region.
						regionId = festival.RegionId;
						stageId = Region.Table[festival.RegionId].Stages[0].Id;
					}
				}
				// The main context gets the ids before the fallbacks below, so it can hold zeros.
				G.MainContext.RegionId = regionId;
				G.MainContext.StageId = stageId;
				stageId = ((stageId != 0) ? stageId : 0);
				// Fallbacks in order: the first stage of the mission's region, then the lowest
				// stage id in the lowest-id region of the mission's region type.
				if (stageId == 0)
				{
					stageId = (Region.Table.ContainsKey(regionId) ? Region.Table[regionId].Stages[0].Id : 0);
				}
				if (stageId == 0 && missionDesc.RegionType != RegionType.None)
				{
					stageId = Region.Table.Values.Where((Region p) => p.Type == missionDesc.RegionType).MinBy((Region p) => p.Id).Stages.Min((Stage p) => p.Id);
				}
				// Stage 0 passes no argument, so the world page opens without a chosen stage.
				navigator.AddPageHistory("Adventure_World", (stageId != 0) ? new MainScene_Adventure_World.Argument
				{
					StageId = stageId
				} : null, null);
				return;
			}
		}
	}

	public void OnDevResetButtonClick(GameObject go)
	{
		// Reads the key bound to the clicked object and sends it in the reset request.
		int key = go.GetBoundParameter<int>();
		this.StartCoroutine(this.ProcessMissionReset(key));
	}

	private IEnumerator ProcessMissionReset(int key)
	{
		Call call = new Call(new PqDevMissionReset
		{
			TargetKey = key
		});
		yield return base.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		// Reuses the current MissionList, so only the states and progress shown are refreshed.
		this.ShowItems();
		yield break;
	}

	public void OnDevReplaceAllButtonClick()
	{
		short rank;
		// Non-numeric or out-of-range text for a short shows a warning and sends nothing.
		if (!short.TryParse(this.DevRankInput.value, out rank))
		{
			UiMessageBox.ShowMessageBox(Nls.Str("올바른 값을 입력해 주세요."), Nls.Str("경고"), null);
			return;
		}
		this.StartCoroutine(this.ProcessMissionReplaceAll(rank));
	}

	private IEnumerator ProcessMissionReplaceAll(short rank)
	{
		Call call = new Call(new PqDevMissionReplaceAll
		{
			TargetRank = rank
		});
		yield return base.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		// Calls OnPageShow rather than ShowItems so that MissionList is filtered again from the
		// user's missions, which the replace request may have changed.
		this.OnPageShow(null);
		yield break;
	}

	/// <summary>
	/// Puts null missions and missions without a user record last, then orders by State in its enum
	/// order and then by id. Two missions in the same state with ids 3 and 7 keep 3 first.
	/// </summary>
	protected static int CompareMission(Mission x, Mission y)
	{
		if (y == null)
		{
			return -1;
		}
		if (x == null)
		{
			return 1;
		}
		UserMission userMission = G.Uc.Missions[x.Id];
		UserMission otherUserMission = G.Uc.Missions[y.Id];
		if (otherUserMission == null)
		{
			return -1;
		}
		if (userMission == null)
		{
			return 1;
		}
		int result = userMission.State.CompareTo(otherUserMission.State);
		if (result != 0)
		{
			return result;
		}
		return x.Id.CompareTo(y.Id);
	}
}
