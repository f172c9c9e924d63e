/*
 * Summarises a list of drawn character ids in two views. A virtual scrolling list has one row per
 * distinct character with its count, highest grade first, and a column shows per-grade totals with
 * percentages. OnShow wires the scroll callbacks first, then builds the aggregated rows, then the
 * grade rows, which read the same aggregated list. The scroll view creates slot objects on demand
 * by row index, and OnHide clears the list, the scroll view and the grade rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using TemplateTable;

public class DevGachaResultDialog : UiDialog
{
	/// <summary>
	/// These are row heights in UI units; grade rows are stacked downward in steps of
	/// GradeStatisticsHeight.
	/// </summary>
	private const int SlotHeight = 44;
	private const int GradeStatisticsHeight = 50;
	public UIScrollVirtualView Slots;
	public GameObject SlotTemplate;
	public GameObject GradeStatistics;
	public GameObject GradeTemplate;
	private List<int> _characterIds;
	private List<CharacterAndCount> _items = new List<CharacterAndCount>();

	public class Argument
	{
		public List<int> CharacterIds;
	}

	public override void OnShow(object param)
	{
		var arg = (Argument)param;
		_characterIds = arg.CharacterIds;

		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;

		ShowCharacterList();
		ShowGradeList();
	}

	private void ShowCharacterList()
	{
		var characterMap = new Dictionary<int, int>();
		// Duplicates are folded into counts, so ids [3, 3, 7] give {3: 2, 7: 1}.
		foreach (var id in _characterIds)
		{
			characterMap[id] = characterMap.GetValueOrDefault(id) + 1;
		}

		_items = characterMap.Select(i => new CharacterAndCount()
		{
			Id = i.Key,
			Count = i.Value,
		}).ToList();

		// Rows are sorted by grade, highest first. List.Sort is not stable, so characters of equal
		// grade have no fixed order.
		_items.Sort((x, y) =>
			{
				var x2 = Character.Table[x.Id];
				var y2 = Character.Table[y.Id];

				return y2.Grade.CompareTo(x2.Grade);
			});

		// This only registers row indices and heights; OnShowItem builds each visible row from
		// _items at that index.
		for (int i = 0; i < _items.Count; ++i)
		{
			Slots.AddItem(i, SlotHeight);
		}
	}

	private void ShowGradeList()
	{
		var list = new List<int>();
		for (int i = 0; i < GameCommon.Data.Character.MAX_STAR; ++i)
		{
			list.Add(0);
		}

		int total = 0;
		foreach (var item in _items)
		{
			var row = ((Character)Character.Table[item.Id]);
			// Grades must lie in 1..MAX_STAR, or this index is out of range.
			list[row.Grade - 1] += item.Count;
			total += item.Count;
		}

		Utility.DestroyChildAll(GradeStatistics);

		int j = 0;
		// Grades are walked from MAX_STAR down to 1 and empty ones are skipped, so rows pack
		// without gaps. For example, if only grades 5 and 3 occur, they land at y 0 and -50.
		for (int i = 0; i < GameCommon.Data.Character.MAX_STAR; ++i)
		{
			int grade = GameCommon.Data.Character.MAX_STAR - i;

			int index = grade - 1;
			if (list[index] == 0)
			{
				continue;
			}

			var newObject = NGUITools.AddChild(GradeStatistics, GradeTemplate);
			newObject.transform.SetLocalPositionY(j * -GradeStatisticsHeight);
			newObject.SetActive(true);

			var gradeInfo = newObject.GetComponent<DevGachaResult_GradeInfo>();
			gradeInfo.Grade = grade;
			gradeInfo.CharacterCount = list[index];
			gradeInfo.TotalCharacterCount = total;

			++j;
		}
	}

	private GameObject OnShowItem(int id)
	{
		var newObject = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
		newObject.GetComponent<UIDragForwarder>().Target = Slots;
		newObject.SetActive(true);

		var info = newObject.GetComponent<DevGachaResult_CharacterInfo>();
		info.CharacterId = _items[id].Id;
		info.Count = _items[id].Count;

		return newObject;
	}

	private void OnHideItem(int id, GameObject go)
	{
		go.SetActive(false);
	}

	public override void OnHide()
	{
		base.OnHide();

		_items.Clear();
		Slots.Clear();
		Utility.DestroyChildAll(GradeStatistics);
	}
}
