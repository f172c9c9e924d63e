/*
 * Shows a horde score ranking in a virtual scroll view. OnPageLoad hooks up the row callbacks.
 * OnRankingListUpdate keeps a copy of the ranking and adds one 48-unit row per entry. The view
 * then calls OnShowItem to build each row when it is needed and OnHideItem to destroy it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MainScene_Adventure_Horde_RankingList : TabPage
{
	public GameObject SlotTemplate;
	public UIScrollVirtualView Slots;
	public MainScene_Adventure_Horde MainSceneAdventureHorde;

	List<GameCommon.Message.HordeScoreData> _list;

	public override void OnPageLoad()
	{
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;
	}

	public void OnRankingListUpdate(IEnumerable<GameCommon.Message.HordeScoreData> rankingList)
	{
		// The ranking is copied into a list because OnShowItem looks rows up by id, which is the
		// list position.
		_list = rankingList.ToList();
		Slots.Clear();
		for (var i = 0; i < _list.Count; ++i)
		{
			Slots.AddItem(i, 48f);
		}
	}

	GameObject OnShowItem(int id)
	{
		var go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
		var accessor = go.GetComponent<HordeRankingSlotAccessor>();

		var data = _list[id];
		// The rank is the position plus one, so id 0 shows 1.
		accessor.RankLabel.text = (id + 1).ToString();
		accessor.NameLabel.text = data.Name;
		accessor.ScoreLabel.text = data.Score.ToString();
		accessor.VisitButton.gameObject.BindOnClick(MainSceneAdventureHorde.OnVisitButtonClick, data.Uid);
		accessor.Profile.FindChildComponent<WebTexture>("Texture").Url = data.PhotoUrl;
		// The separator line is hidden on the last row; with 5 entries that is id 4.
		accessor.Line.gameObject.SetActive(id != _list.Count - 1);

		// The local player's own entry shows the cover and gets no visit button.
		accessor.Cover.gameObject.SetActive(data.Uid == G.Uid);
		accessor.VisitButton.gameObject.SetActive(data.Uid != G.Uid);

		// Every drag forwarder, inactive ones included, is pointed at Slots.
		var dragForwarders = accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true);
		foreach (var forwarder in dragForwarders)
			forwarder.Target = Slots;

		go.SetActive(true);
		return go;
	}

	void OnHideItem(int id, GameObject go)
	{
		Destroy(go);
	}
}
