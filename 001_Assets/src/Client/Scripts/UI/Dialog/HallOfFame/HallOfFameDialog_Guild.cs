/*
 * Shows the guild reputation ranking as a virtual list with one header row and one row per guild,
 * and lets the player visit a listed guild or ask to join it. On show it fetches the ranking into
 * static fields at most once every five minutes. It then fills the guild digest cache and, from
 * that, the leaders' user digests before building rows. Joining sends a request, and the reply
 * decides the outcome: either the player becomes a member at once and the shared guild state is
 * replaced, or a pending join request is recorded. In both cases the rows are rebuilt afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

public class HallOfFameDialog_Guild : TabPage
{
	private const int SlotSize = 80;
	private const int CategorySize = 60;

	public UIScrollVirtualView Slots;
	public GameObject SlotTemplate;
	public GameObject CategoryTemplate;

	/// <summary>
	/// Static, so the five-minute throttle and the cached ranking are shared across instances and
	/// reopenings.
	/// </summary>
	private static ActiveTimer _updateTimer;
	private static List<GuildReputationData> _guildHallOfFame;

	private void Awake()
	{
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;

		if (_updateTimer == null)
			_updateTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
	}

	public override void OnPageShow(object parameter)
	{
		StartCoroutine(PrepareListAndShow());
	}

	private IEnumerator PrepareListAndShow()
	{
		if (G.Comm != null)
		{
			if (!_updateTimer.Active)
			{
				Communicator.Call call = new Communicator.Call(new PqGuildReputationHallOfFame());
				yield return StartCoroutine(G.ChannelSend(call));
				// Only a positive reply code replaces the cached ranking and starts the timer;
				// otherwise the old data is kept and the next show asks again.
				if (0 < call.Reply.Code)
				{
					_updateTimer.Start((float)TimeSpan.FromMinutes(5).TotalSeconds);

					_guildHallOfFame = ((PrGuildReputationHallOfFame)call.Reply.Message).GuildRankings;
				}
			}

			if (_guildHallOfFame != null)
			{
				List<int> gids = _guildHallOfFame.Where(g => g != null).Select(g => g.GuildId).Distinct().ToList();

				// Guild digests must be cached first, because the leader uids are read from them.
				yield return StartCoroutine(G.GuildDigestCache.Ensure(gids));

				List<int> uids = gids.Select(g => G.GuildDigestCache.Get(g)).Where(g => g != null).Select(g => g.LeaderUid).ToList();

				yield return StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.Others));
			}
		}

		ShowItems();
	}

	private void ShowItems()
	{
		Slots.Clear();

		// The single header uses id -1 so it cannot collide with the ranker ids 0 to n-1.
		Slots.AddItem(-1, CategorySize);

		if (_guildHallOfFame != null)
		{
			for (int i = 0; i < _guildHallOfFame.Count; ++i)
			{
				Slots.AddItem(i, SlotSize);
			}
		}
	}

	private GameObject OnShowItem(int id)
	{
		// Negative ids are the header; all others index _guildHallOfFame directly.
		if (0 <= id)
			return OnShowRanker(id);
		else
			return OnShowCategory(id);
	}

	private GameObject OnShowRanker(int id)
	{
		GameObject instance = NGUITools.AddChild(Slots.gameObject, SlotTemplate);

		GuildReputationData data = _guildHallOfFame[id];

		GuildDigestData guildData = G.GuildDigestCache.Get(data.GuildId);
		// Without a cached guild digest, this method returns the row without filling or activating
		// it.
		if (guildData == null)
			return instance;

		UserDigestData leaderData = G.UserDigestCache.Get(guildData.LeaderUid);

		GuildHallOfFameSlotTemplateAccessor slot = instance.GetComponent<GuildHallOfFameSlotTemplateAccessor>();

		// Every row gets the same mark sprite, "GuildMark_01".
		slot.Guild_Mark.spriteName = string.Format("GuildMark_{0:D2}", 1);
		// For ids below 100 the rank is id+1; for example, id 0 shows first place.
		slot.Guild_Ranking.text = Nls.Format("{0}위", (id % 100) + 1);
		slot.Guild_Name.text = guildData.Name;
		if (leaderData != null)
		{
			slot.Leader_Profile_Texture.GetComponent<WebTexture>().Url = leaderData.PhotoUrl;
			slot.Leader_Level.text = string.Format("Lv.{0}", leaderData.Level);
			slot.Leader_Name.text = leaderData.Name;
		}
		slot.Reputation.text = string.Format("{0}", guildData.Reputation);

		slot.MemberCount.text = string.Format("{0}/{1}", guildData.MemberCount, GameRule.Data.GetGuildMemberMaxCount(guildData.Level));
		int maxCount = GameRule.Data.GetGuildMemberMaxCount(guildData.Level);
		// A full guild shows only the cannot-join button. Otherwise exactly one of the join and
		// auto-join buttons appears, chosen by AutoApproval, and both send the same request.
		if (guildData.MemberCount >= maxCount)
		{
			slot.JoinButton.gameObject.SetActive(false);
			slot.AutoJoinButton.gameObject.SetActive(false);
			slot.CannotJoinButton.gameObject.SetActive(true);
		}
		else
		{
			slot.JoinButton.gameObject.SetActive(!guildData.AutoApproval);
			slot.AutoJoinButton.gameObject.SetActive(guildData.AutoApproval);
			slot.CannotJoinButton.gameObject.SetActive(false);
			slot.JoinButton.BindOnClick(OnSlotJoinButtonClick, guildData.GuildId);
			slot.AutoJoinButton.BindOnClick(OnSlotJoinButtonClick, guildData.GuildId);
		}
		slot.VisitButton.BindOnClick(OnSlotVisitButtonClick, guildData.GuildId);

		foreach (UIDragForwarder dragForwarder in slot.GetComponentsInChildren<UIDragForwarder>(true))
			dragForwarder.Target = Slots;

		instance.SetActive(true);

		return instance;
	}

	private GameObject OnShowCategory(int id)
	{
		GameObject instance = NGUITools.AddChild(Slots.gameObject, CategoryTemplate);

		instance.SetActive(true);

		return instance;
	}

	private void OnHideItem(int id, GameObject go)
	{
		DestroyObject(go);
	}

	private void OnSlotVisitButtonClick(GameObject go)
	{
		int guildId = go.GetBoundParameter<int>();
		// Opens the guild info dialog with whatever digest is cached for the bound guild id.
		G.UiManager.ShowModalRoot<GuildInfoDialog>(new GuildInfoDialog.Argument { GuildData = G.GuildDigestCache.Get(guildId), },
			UiManager.ShowModalOption.BlackCurtain);
	}

	private void OnSlotJoinButtonClick(GameObject go)
	{
		// Refuses locally, without contacting the server, once the player's pending join requests
		// have reached the allowed maximum.
		if (G.Guild.UserJoinRequests.Count >= GameRule.Data.GuildJoinRequestMaxCount)
		{
			UiMessageBox.ShowMessageBox(Nls.Format("길드 가입 요청은 {0}개까지 가능합니다.", GameRule.Data.GuildJoinRequestMaxCount), Nls.Str("길드 가입"));
			return;
		}

		int guildId = go.GetBoundParameter<int>();
		StartCoroutine(ProcessJoinGuild(guildId));
	}

	private IEnumerator ProcessJoinGuild(int guildId)
	{
		if (G.Comm != null)
		{
			Communicator.Call call = new Communicator.Call(new PqJoinGuild { GuildId = guildId });
			yield return StartCoroutine(G.ChannelSend(call));

			PrJoinGuild pr = (PrJoinGuild)call.Reply.Message;
			// A successful reply that carries a guild digest means the player joined immediately.
			// A successful reply with no message means a request was filed. Any other outcome
			// changes nothing.
			if (pr != null && call.Reply.Code == Communicator.Call.ReplyCode.Success)
			{
				if (pr.GuildDigestData != null)
				{
					// 길드 들어감
					G.Guild.GuildId = pr.GuildDigestData.GuildId;
					G.Guild.GuildDigestData = pr.GuildDigestData;
					G.Guild.GuildMembers = pr.GuildMembers;
					// Joining clears both request lists, because the player is now a member.
					G.Guild.JoinRequests = new List<GuildJoinRequest>();
					G.Guild.UserJoinRequests = new List<GuildUserJoinRequest>();

					IEnumerable<int> uids = pr.GuildMembers.Select(p => p.Uid);
					// Member digests are loaded on the active scene object's coroutine runner
					// before listeners are told the guild changed.
					yield return G.ActiveSceneObject.StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.MyGuildMember));

					G.EventSystem.Trigger<GuildContextChanged>(new GuildContextChanged());

					ShowItems();

					UiMessageBox.ShowMessageBox(Nls.Str("길드에 가입되었습니다."), Nls.Str("길드 가입"));
				}
			}
			else if (call.Reply.Code == Communicator.Call.ReplyCode.Success)
			{
				// The pending request is recorded locally with the service clock, so the
				// request-limit check above counts it.
				G.Guild.UserJoinRequests.Add(new GuildUserJoinRequest { GuildId = guildId, RequestTime = Clock.ServiceNow, });
				G.EventSystem.Trigger<GuildUserJoinRequestReceived>(new GuildUserJoinRequestReceived());

				// The target guild's digest is refreshed before the rows are rebuilt.
				yield return StartCoroutine(G.GuildDigestCache.Ensure(guildId.Yield()));
                ShowItems();

				UiMessageBox.ShowMessageBox(Nls.Str("길드 가입을 신청했습니다."), Nls.Str("길드 가입"));
			}
		}
	}
}
