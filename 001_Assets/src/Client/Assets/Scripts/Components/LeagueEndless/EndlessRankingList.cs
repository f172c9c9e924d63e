/*
 * Displays the player ranking as a tab page. Rows are built and destroyed on demand by a virtual
 * scroll view, whose callbacks are wired in OnPageLoad. OnRankingListUpdate stores the pairs and
 * adds one 52-unit row for each entry. Each row shows the rank, name, distance and profile photo,
 * and a visit button for other players.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Utility;

public class EndlessRankingList : TabPage
{
	public GameObject SlotTemplate;
	public UIScrollVirtualView Slots;
	
	public UIEventListener.VoidDelegate OnVisitButtonClick;
	
	private List<KeyValuePair<GameCommon.Message.UserDigestData, int>> _list;
	
	public override void OnPageLoad()
	{
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;
	}
	
	public void OnRankingListUpdate(IEnumerable<KeyValuePair<GameCommon.Message.UserDigestData, int>> rankingList)
	{
		// The list copy keeps row ids valid for later OnShowItem calls.
		_list = rankingList.ToList();

		Slots.Clear();
		for (int i = 0; i < _list.Count; ++i)
		{
			Slots.AddItem(i, 52f);
		}
	}
	
	private GameObject OnShowItem(int id)
	{
		GameObject obj = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
		
		var slot = obj.GetComponent<EndlessRankingSlotAccessor>();
		
		var user = _list[id].Key;
		var distance = _list[id].Value;
		
        // A negative distance means no record, and the rank shows "-".
        slot.RankLabel.text = distance >= 0 ? (id + 1).ToString() : "-";
        slot.NameLabel.text = user.Name;
        slot.DistanceLabel.text = distance >= 0 ? distance + "m" : "기록 없음".Nls();

		// Bound unconditionally, with the user's uid as click data.
		Utility.BindOnClick(slot.VisitButton.gameObject, OnVisitButtonClick, user.Uid);
		// The viewer's own row uses G.AuthPhotoUrl rather than the digest's PhotoUrl.
		var photoUrl = user.Uid == G.Uid
			? G.AuthPhotoUrl
			: user.PhotoUrl;
		slot.Profile.FindChildComponent<WebTexture>("Texture").Url = photoUrl;

        slot.Line.gameObject.SetActive(id != _list.Count - 1);
        // The own row is highlighted and gets no visit button.
        slot.Cover.gameObject.SetActive(user.Uid == G.Uid);
        slot.VisitButton.gameObject.SetActive(user.Uid != G.Uid);
        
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
		// Rows are destroyed, not pooled, so each show builds a new one.
		DestroyObject(go);
	}
}
