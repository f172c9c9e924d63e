/*
 * Lists the user's pending guild join requests, each with its remaining time and a cancel button.
 * ProcessLoadGuildData first caches the digest of every requested guild, then ShowItems adds one
 * virtual slot per request, and OnShowItem reads the cached guild and the request time to fill
 * each row. A cancel sends the request to the server, drops the matching local entries and
 * rebuilds the list. It reloads whenever GuildUserJoinRequestReceived fires while enabled.
 */
using GameCommon;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using static Communicator;
using GameCommon.Message;

using GameCommon.Data;

using Core.Utility;

public class MainScene_Guild_RequestListFrame : MonoBehaviour
{
	public GuildRequestListFrameAccessor Accessor;

	UIScrollVirtualView _slots;

	void Awake()
	{
		_slots = Accessor.Slots.GetComponent<UIScrollVirtualView>();
		_slots.OnShowItem = OnShowItem;
		_slots.OnHideItem = OnHideItem;
	}

	protected void OnEnable()
	{
		G.EventSystem.RegisterListener<GuildUserJoinRequestReceived>(OnGuildUserJoinRequestReceived);		
	}

	protected void OnDisable()
	{
		G.EventSystem.UnregisterListenerAll(this);
	}

	public void OnPageShow()
	{
		StartCoroutine(ProcessLoadGuildData());
	}

	IEnumerator ProcessLoadGuildData()
	{
		// Guild digests must be cached before ShowItems, because OnShowItem reads them from the
		// cache without a fetch.
		yield return StartCoroutine(G.GuildDigestCache.Ensure(G.Guild.UserJoinRequests.Select(r => r.GuildId)));
		ShowItems();
	}

	GameObject OnShowItem(int id)
	{
		var go = NGUITools.AddChild(_slots.gameObject, Accessor.SlotTemplate.gameObject);
		var item = go.GetComponent<GuildRequestSlotTemplateAccessor>();
		go.SetActive(false);
		
		// Slot ids are indexes into G.Guild.UserJoinRequests, so the list is rebuilt whenever that
		// collection changes.
		var guildUserJoinRequest = G.Guild.UserJoinRequests[id];
		var gdd = G.GuildDigestCache.Get(guildUserJoinRequest.GuildId);

		item.Name.text = string.Format("Lv. {0} {1}", gdd.Level, gdd.Name);

		TimeSpan diffTime = Clock.ServiceNow - guildUserJoinRequest.RequestTime;

		// Remaining time is the expiration period minus the time since the request, truncated to
		// whole minutes and floored at 0. Example: with a 24-hour period and 23.5 hours elapsed
		// this gives 30 minutes; with 2 hours elapsed it gives 1320 minutes, shown as 22 hours.
		int remainMinute = (int)Math.Max((GameRule.Data.GuildJoinRequestExpirationTime - diffTime).TotalMinutes, 0);

		if (remainMinute > 0)
		{
			// Under an hour the label shows minutes; otherwise it shows hours rounded, so 100
			// minutes shows as 2.
			item.InfoPanel_TimeLabel.text = remainMinute < 60
				? Nls.Format("승인대기중({0}분 남음)", Mathf.RoundToInt(remainMinute))
				: Nls.Format("승인대기중({0}시간 남음)", Mathf.RoundToInt(remainMinute / 60.0f));
		}
		else
		{
			item.InfoPanel_TimeLabel.text = Nls.Str("만료");
		}

		Utility.BindOnClick(item.CancelButton, OnCancelButtonClick, guildUserJoinRequest.GuildId);

		// 드래그가 버튼 안에 배치된 몇몇 곳에서 잘 동작하지 않는 계기가 된다.
		UIDragForwarder[] drags = go.GetComponentsInChildren<UIDragForwarder>(true);
		foreach (var drag in drags)
		{
			drag.Target = _slots;
		}

		go.SetActive(true);
		return go;
	}

	void OnHideItem(int id, GameObject go)
	{
		GameObject.DestroyObject(go);
	}

	public void ShowItems()
	{
		_slots.Clear();

		Accessor.WaitingCountLabel.text = Nls.Format("신청현황 ({0})", G.Guild.UserJoinRequests.Count);
		// With no requests only the count label is updated.
		if (G.Guild.UserJoinRequests.Count == 0)
			return;

		for (int jIndex = 0; jIndex < G.Guild.UserJoinRequests.Count; jIndex++)
		{
			_slots.AddItem(jIndex, 92);
		}
	}

	void OnCancelButtonClick(GameObject sender)
	{
		var guildId = Utility.GetBoundParameter<int>(sender);
		StartCoroutine(ProcessCancelGuildJoinRequest(guildId));
	}

	IEnumerator ProcessCancelGuildJoinRequest(int guildId)
	{
		if (G.Comm != null)
		{
			Call call = new Call(new PqCancelGuildJoinRequest() { GuildId = guildId });
			yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

			if (call.Reply != null && call.Reply.Code == (int)ErrorCode.Success)
			{
				// Every local entry for that guild is removed on success.
				G.Guild.UserJoinRequests.RemoveAll(p => p.GuildId == guildId);
			}
		}

		// Runs even when the request fails or there is no connection, so the list is redrawn
		// either way.
		ShowItems();
	}

	/// <summary>
	/// Raised after a new pending request is recorded; reloading caches the new guild's digest
	/// before its row is drawn.
	/// </summary>
	void OnGuildUserJoinRequestReceived()
	{
		StartCoroutine(ProcessLoadGuildData());
	}
}
