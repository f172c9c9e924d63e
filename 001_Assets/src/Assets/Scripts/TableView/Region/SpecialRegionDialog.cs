/*
 * Shows Special regions with a non-zero StandOrder as a column of tab buttons in StandOrder. Each
 * button is labelled with the time until its region closes or opens. OnShow rebuilds the buttons
 * and the id-to-button map, then picks a region: the passed one if it is listed, else the previous
 * selection, else the first open region, else the first listed. If none is found, the dialog
 * hides. Selecting a region swaps the tab highlight, stores MainContext.RegionId, and fills the
 * scroll view, whose stage callback hides the dialog with the stage id.
 */
using System;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using TemplateTable;
using UnityEngine;

public class SpecialRegionDialog : UiDialog
{
	public RegionScrollView RegionScrollView;

	public GameObject Menus;

	public UIButton SelectRegionButton;

	private int _selectedRegionId;

	/// <summary>
	/// Maps each listed region id to its button; selection and highlighting look buttons up here.
	/// </summary>
	private System.Collections.Generic.Dictionary<int, SelectRegionButtonAccessor> _regionButtonMap = new System.Collections.Generic.Dictionary<int, SelectRegionButtonAccessor>();

	public override void OnShow(object param)
	{
		_regionButtonMap.Clear();
		Utility.DestroyChildAll(Menus);
		// A StandOrder of 0 keeps a Special region out of the list.
		System.Collections.Generic.List<GameCommon.Data.Region> list = Region.Table.Values.Where((GameCommon.Data.Region r) => r.Type == RegionType.Special && r.StandOrder != 0).OrderBy((GameCommon.Data.Region r) => r.StandOrder).ToList();
		int buttonIndex = 0;
		foreach (GameCommon.Data.Region item in list)
		{
			GameObject gameObject = NGUITools.AddChild(Menus, SelectRegionButton.gameObject);
			gameObject.SetActive(true);
			// Buttons stack downward, 69 units apart.
			gameObject.transform.localPosition = new Vector3(0f, -69 * buttonIndex, 0f);
			SelectRegionButtonAccessor component = gameObject.GetComponent<SelectRegionButtonAccessor>();
			_regionButtonMap.Add(item.Id, component);
			// The lock icon is shown only for closed regions below; ToggleRegionButton reads its
			// state.
			component.LockIcon.gameObject.SetActive(false);
			// An open festival takes precedence over the weekday schedule.
			if (FestivalManager.Instance.RegionOpenContext.IsRegionOpen(G.Uc, item.Id))
			{
				FestivalRegionOpen festivalRegion = FestivalManager.Instance.RegionOpenContext.GetFestivalRegion(G.Uc, item.Id);
				System.TimeSpan? leftTimeUntilClose = festivalRegion.GetLeftTimeUntilClose(Clock.ServiceNow);
				component.TimeLabel.text = "(" + Nls.Str("이벤트") + ") ";
				if (leftTimeUntilClose.HasValue)
				{
					UILabel timeLabel = component.TimeLabel;
					timeLabel.text += GetFormatString(leftTimeUntilClose.Value, toBeOpened: false);
				}
			}
			else if (item.IsOpenDay)
			{
				// Starts with the time to midnight and adds a day for each following day that is
				// also open. For example, at 20:00 Monday with Monday to Wednesday open: 4 hours
				// plus 2 days, so the label reads closes in 2 days.
				System.TimeSpan timeSpan = System.TimeSpan.FromDays(1.0) - Clock.ServiceNow.TimeOfDay;
				// The Goddess region counts only to the end of today.
				if (item.Id != EidTable.Region.Goddess)
				{
					System.DayOfWeek dayOfWeek = Clock.ServiceNow.DayOfWeek;
					for (int i = 0; i < 7; i++)
					{
						dayOfWeek = (System.DayOfWeek)(((int)dayOfWeek + 1) % 7);
						if (item.OpenDays.Contains(dayOfWeek))
						{
							timeSpan += System.TimeSpan.FromDays(1.0);
							continue;
						}
						break;
					}
				}
				component.TimeLabel.text = GetFormatString(timeSpan, toBeOpened: false);
			}
			else
			{
				// Mirrors the case above: counts the consecutive closed days until the first open
				// day.
				System.TimeSpan timeSpan2 = System.TimeSpan.FromDays(1.0) - Clock.ServiceNow.TimeOfDay;
				System.DayOfWeek dayOfWeek2 = Clock.ServiceNow.DayOfWeek;
				for (int j = 0; j < 7; j++)
				{
					dayOfWeek2 = (System.DayOfWeek)(((int)dayOfWeek2 + 1) % 7);
					if (!item.OpenDays.Contains(dayOfWeek2))
					{
						timeSpan2 += System.TimeSpan.FromDays(1.0);
						continue;
					}
					break;
				}
				component.TimeLabel.text = GetFormatString(timeSpan2, toBeOpened: true);
				UiUtility.SetTabButtonEnable(component.gameObject, enable: false);
				// The button gets the disabled tab look but stays clickable.
				component.GetComponent<UIButton>().isEnabled = true;
				component.LockIcon.gameObject.SetActive(true);
				component.LockIcon.color = Color.white;
				component.TimeLabel.color = new Color(0.6627451f, 0.36078432f, 0.36078432f, 0.5f);
			}
			component.NameLabel.text = item.Name;
			Utility.BindOnClick(gameObject, delegate(GameObject sender)
			{
				OnRegionSelected(Utility.GetBoundParameter<int>(sender));
			}, item.Id);
			buttonIndex++;
		}
		GameCommon.Data.Region region = (GameCommon.Data.Region)param;
		// The parameter is used only if that region has a button here.
		int regionId = ((region != null && _regionButtonMap.ContainsKey(region.Id)) ? region.Id : _selectedRegionId);
		if (regionId == 0 || !Region.Table[regionId].IsOpen(G.Uc))
		{
			// Falls back to the first open listed region, then to any listed region; 0 if the list
			// is empty.
			regionId = (_regionButtonMap.Any((System.Collections.Generic.KeyValuePair<int, SelectRegionButtonAccessor> p) => Region.Table[p.Key].IsOpen(G.Uc)) ? _regionButtonMap.First((System.Collections.Generic.KeyValuePair<int, SelectRegionButtonAccessor> p) => Region.Table[p.Key].IsOpen(G.Uc)).Key : _regionButtonMap.Keys.FirstOrDefault());
		}
		if (regionId == 0)
		{
			Hide();
			return;
		}
		// The selection is cleared so OnRegionSelected sees a change and does not skip the call.
		_selectedRegionId = 0;
		OnRegionSelected(regionId);
	}

	private string GetFormatString(System.TimeSpan leftTime, bool toBeOpened)
	{
		if (toBeOpened)
		{
			if (leftTime.Days > 0)
			{
				return Nls.Format("{0}일 후 열림", leftTime.Days);
			}
			if (leftTime.Hours > 0)
			{
				return Nls.Format("{0}시간 후 열림", leftTime.Hours);
			}
			// Under one hour shows minutes, which can read 0.
			return Nls.Format("{0}분 후 열림", leftTime.Minutes);
		}
		// Seven or more days shows no text, for example for a region open every day.
		if (leftTime.Days >= 7)
		{
			return string.Empty;
		}
		if (leftTime.Days > 0)
		{
			return Nls.Format("{0}일 후 닫힘", leftTime.Days);
		}
		if (leftTime.Hours > 0)
		{
			return Nls.Format("{0}시간 후 닫힘", leftTime.Hours);
		}
		return Nls.Format("{0}분 후 닫힘", leftTime.Minutes);
	}

	public override void OnHide()
	{
		RegionScrollView.Clear();
	}

	private void OnRegionSelected(int regionId)
	{
		if (_selectedRegionId != regionId)
		{
			ToggleRegionButton(_selectedRegionId, selected: false);
			_selectedRegionId = regionId;
			ToggleRegionButton(_selectedRegionId, selected: true);
			G.MainContext.RegionId = regionId;
			GameCommon.Data.Region region = Region.Table[regionId];
			RegionScrollView.Show(region, 4f, delegate(int stageId)
			{
				Hide(stageId);
			});
		}
	}

	private void ToggleRegionButton(int regionId, bool selected)
	{
		if (_regionButtonMap.TryGetValue(regionId, out var value))
		{
			value.Background.spriteName = "Tab_Main_Type_01_" + (selected ? "Select" : "Normal");
			// A locked, unselected region's name is greyed and half transparent.
			if (value.LockIcon.gameObject.activeSelf && !selected)
			{
				value.NameLabel.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			}
			else
			{
				UiUtility.ApplyTabButtonLabel(value.NameLabel, selected);
			}
		}
	}
}
