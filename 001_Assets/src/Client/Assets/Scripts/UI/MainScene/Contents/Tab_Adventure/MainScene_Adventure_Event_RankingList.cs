/*
 * Shows an event region ranking in a virtualized scroll view. OnRankingListUpdate stores the
 * entries and registers one 48-unit row per entry. The view then calls OnShowItem and OnHideItem
 * to create and destroy slot objects as rows enter and leave. Tapping another player's row asks
 * for confirmation before visiting them.
 */
using GameCommon.Message;
using GameCommon.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Utility;

public class MainScene_Adventure_Event_RankingList : TabPage
{
	public GameObject SlotTemplate;
	public UIScrollVirtualView Slots;
	private int _rankingStartForm;
	List<EventRegionPlayData> _list;

	public override void OnPageLoad()
	{
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;
	}

	/// <summary>
	/// rankingStartFrom is the rank of the first entry; a null list only clears the view.
	/// </summary>
	public void OnRankingListUpdate(IEnumerable<EventRegionPlayData> rankingList, int rankingStartFrom)
	{
		Slots.Clear();

		if (rankingList == null)
			return;

		_rankingStartForm = rankingStartFrom;
		_list = rankingList.ToList();

		for (var i = 0; i < _list.Count; i++)
		{
			Slots.AddItem(i, 48f);
		}
	}

	private GameObject OnShowItem(int id)
	{
		var go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
		go.SetActive(true);

		var accessor = go.GetComponent<EventRegionRankingSlotAccessor>();

		var item = _list[id];

		// Starting at 11, row id 2 shows "13".
		accessor.RankLabel.text = (_rankingStartForm + id).ToInvariantString();
		accessor.CharacterSlot.CharacterId = item.CharacterId;
		// Hides the divider line under the last row.
		accessor.Line.gameObject.SetActive(!(id == _list.Count - 1));

		accessor.NameLabel.text = item.Name;

		// The own row gets no click binding, so it cannot be visited.
		if (item.Uid != G.Uid)
		{
			Utility.BindOnClick(go, OnVisitButton, item);
		}

		accessor.ScoreLabel.text = item.Score.ToString();

		// Forwards drags to the scroll view so that dragging on a row scrolls the list.
		foreach (var drag in accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true))
		{
			drag.Target = Slots;
		}

		go.SetActive(true);

		return go;
	}

	private void OnHideItem(int id, GameObject go)
	{
		Object.DestroyObject(go);
	}

	private void OnVisitButton(GameObject sender)
	{
		var playData = Utility.GetBoundParameter<EventRegionPlayData>(sender);
		StartCoroutine(ProcessVisit(playData));
	}

	private IEnumerator ProcessVisit(EventRegionPlayData playData)
	{
		var dlg = UiMessageBox.ShowQuestionBox(Nls.Format("{0}님을 방문하시겠습니까?", playData.Name),
												Nls.Str("방문"), UiMessageBox.QuestionType.YesNo);

		yield return StartCoroutine(dlg.WaitForHide());

		// Only an explicit non-Yes answer cancels; a null return value still proceeds to the
		// visit.
		if (dlg.ReturnValue != null && (UiMessageBox.QuestionResult)dlg.ReturnValue != UiMessageBox.QuestionResult.Yes)
			yield break;

		FriendTaskProcessor.VisitFriend(playData.Uid);
	}
}
