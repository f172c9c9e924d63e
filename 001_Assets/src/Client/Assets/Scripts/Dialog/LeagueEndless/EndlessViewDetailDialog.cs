/*
 * Dialog listing each member of a guild with their weekly best distance and their share of the
 * guild score. OnShow wires the scroll callbacks, clears the rows and starts a coroutine. The
 * coroutine requests the member scores, stores the guild score and the list, and waits until the
 * member digests are cached. Only then does it add a 60-unit row per member. OnShowItem reads
 * those cached digests to fill each row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using Core.Utility;

public class EndlessViewDetailDialog : UiDialog
{
	public GameObject ViewDetailSlotTemplate;
	public UIScrollVirtualView Slots;
	
	private int _guildScore;
	/// <summary>
	/// Row id i maps to entry i, shown as rank i + 1.
	/// </summary>
	private List<EndlessScore> _memberScores;
	
	public override void OnShow(object param)
	{		
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;
		
		Slots.Clear();

		// The param must be an Argument; any other type throws on the cast.
		var arg = (Argument)param;
		StartCoroutine(ProcessShowGuildLeagueDetailInfo(arg.GuildId));
	}
	
	private GameObject OnShowItem(int id)
	{
		GameObject obj = NGUITools.AddChild(Slots.gameObject, ViewDetailSlotTemplate);

		var data = G.UserDigestCache.Get(_memberScores[id].Uid);
		
		// The row stays inactive unless a digest is found, so a member missing from the cache
		// leaves an empty slot.
		obj.SetActive(false);
		
		if (data == null)
		{
			return obj;
		}
		
		var slot = obj.GetComponent<EndlessGuildViewDetailSlotAccessor>();
		
		int distance = _memberScores[id].WeeklyMaxDistance;
		
        slot.Rank.text = distance >= 0 ? (id + 1).ToString() : "-";
        slot.Name.text = data.Name;
        slot.Record.text = distance >= 0 ? distance + "m" : "기록 없음".Nls();

		// Only records ranked inside the threshold are multiplied. With threshold 3, multiplier 2
		// and guild score 4000, id 1 with 500 shows 1000m and 0.25.
		if (distance >= 0 && id < GameRule.Data.EndlessGuildHighRankerThreshold)
		{
			slot.Contribution_Bonus.gameObject.SetActive(true);
			int weightedRecord = distance * GameRule.Data.EndlessGuildHighRankerScoreMultiplier;
			slot.Contribution_Label.text = weightedRecord + "m";
			// A guild score of zero or less gives an empty bar instead of dividing by it.
			slot.Contribution.value = _guildScore > 0 ? (float)weightedRecord / (float)_guildScore : 0f;
		}
		else
		{
			slot.Contribution_Bonus.gameObject.SetActive(false);
			// A member with no record shows 0m.
			slot.Contribution_Label.text = distance >= 0 ? distance + "m" : "0m";
			slot.Contribution.value = _guildScore > 0 ? (float)distance / (float)_guildScore : 0f;
		}
		
		var childs = slot.gameObject.GetComponentsInChildren<UIDragForwarder>(true);
		foreach (UIDragForwarder d in childs)
		{
			d.Target = Slots;
		}

		obj.SetActive(true);
		return obj;
	}
	
	private void OnHideItem(int id, GameObject go)
	{
		DestroyObject(go);
	}
		
	private IEnumerator ProcessShowGuildLeagueDetailInfo(int guildId)
	{
		var call = new Communicator.Call(new PqGetGuildMemberScores
		{
			GuildId = guildId
		});

		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		var pr = (PrGetGuildMemberScores)call.Reply.Message;
		// With no reply the coroutine ends and the dialog stays empty.
		if (pr == null)
		{
			yield break;
		}
		
		// The score is stored before the list check, so it is kept even when the list is null.
		_guildScore = pr.GuildScore;
		_memberScores = pr.MemberScores;
		
		if (_memberScores == null)
		{
			yield break;
		}
        
		var uids = from s in pr.MemberScores select s.Uid;
		// Waiting here lets OnShowItem read the digests synchronously from the cache.
		yield return StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.Others));

		// Rows are added only after the cache fill, so the view never asks for a row before its
		// digest could be loaded.
		for (int i = 0; i < pr.MemberScores.Count; ++i)
		{
			Slots.AddItem(i, 60f);
		}
	}
	
	/// <summary>
	/// Parameter object that callers pass to OnShow.
	/// </summary>
	public class Argument
	{
		public int GuildId;
	}
}
