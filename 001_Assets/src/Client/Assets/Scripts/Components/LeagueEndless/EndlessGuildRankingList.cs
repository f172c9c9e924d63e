/*
 * Displays a guild ranking inside a virtual scroll view. OnRankingListUpdate stores the pairs and
 * registers one 56-unit row for each entry. The view then calls OnShowItem to build a row from the
 * template when it scrolls into sight, and OnHideItem to destroy it. Start wires these callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Utility;

public class EndlessGuildRankingList : MonoBehaviour
{
	public GameObject SlotTemplate;
	public UIScrollVirtualView Slots;
	
	public UIEventListener.VoidDelegate OnViewDetailButtonClick;
	
	/// <summary>
	/// Snapshot of the last ranking, indexed by the row id the view passes back; a negative int
	/// means the guild has no record.
	/// </summary>
	private List<KeyValuePair<GameCommon.Message.GuildDigestData, int>> _list;
	
	public void Start()
	{
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;
	}
	
	public void OnRankingListUpdate(IEnumerable<KeyValuePair<GameCommon.Message.GuildDigestData, int>> rankingList)
	{
		// Copying to a list fixes the order and count that the row ids refer to.
		_list = rankingList.ToList();

		Slots.Clear();
		for (int i = 0; i < _list.Count; ++i)
		{
			Slots.AddItem(i, 56f);
		}
	}
	
	private GameObject OnShowItem(int id)
	{
		GameObject obj = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
		
		var slot = obj.GetComponent<EndlessGuildRankingSlotAccessor>();
		
		var guild = _list[id].Key;
		var distance = _list[id].Value;
		
        // A negative distance shows "-" instead of a rank. For example, index 2 with 150 shows
        // rank 3 and "150m".
        slot.RankLabel.text = distance >= 0 ? (id + 1).ToString() : "-";
        slot.NameLabel.text = guild.Name;
        slot.DistanceLabel.text = distance >= 0 ? distance + "m" : "기록 없음".Nls();

        // The button is bound only when a listener is set, with the guild id as click data.
        if (OnViewDetailButtonClick != null)
		{
			Utility.BindOnClick(slot.VisitButton.gameObject, OnViewDetailButtonClick, guild.GuildId);
		}
        
        // Hides the divider on the last row; the cover marks the viewer's own guild.
        slot.Line.gameObject.SetActive(id != _list.Count - 1);
        slot.Cover.gameObject.SetActive(guild.GuildId == G.Uc.User.GuildId);
        
		// Passing true also finds inactive children, so dragging anywhere on the row scrolls the
		// list.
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
}
