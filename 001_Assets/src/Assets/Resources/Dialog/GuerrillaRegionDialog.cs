/*
 * Lists the open counter-attack planet regions as stacked selection buttons, marks rank-locked
 * ones, and shows the festival time left. It then selects one region and shows its stages in the
 * region scroll view. _regionButtonMap links region ids to their buttons so a selection can
 * restyle both the old and the new button. Selecting also writes the region to
 * G.MainContext.RegionId, and picking a stage passes its id to Hide.
 */
using GameCommon.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Utility;
using System;

public class GuerrillaRegionDialog : UiDialog
{
	public RegionScrollView RegionScrollView;
	public GameObject Menus;
	public UIButton SelectRegionButton;

	private Dictionary<int, SelectRegionButtonAccessor> _regionButtonMap = new Dictionary<int, SelectRegionButtonAccessor>();
	private int _selectedRegionId;

	public override void OnShow(object param)
	{
		_regionButtonMap.Clear();
		Menus.DestroyChildAll();

		// Keeps planet regions of either counter-attack subtype that the festival context reports
		// as open for this user.
		var regions = Region.Table.Values.Where(r => r.Type == RegionType.Planet && (r.SubType == RegionSubType.CounterAttack || r.SubType == RegionSubType.CounterAttackAndSiege))
								.Where(k => FestivalManager.Instance.RegionOpenContext.IsRegionOpen(G.Uc, k.Id))
			.ToList();

		var counter = 0;
		foreach (var region in regions)
		{
			var button = NGUITools.AddChild(Menus, SelectRegionButton.gameObject);
			button.SetActive(true);
			// Buttons stack downward 69 units apart; the third (counter 2) sits at y = -138.
			button.transform.localPosition = new Vector3(0, -1f * 69 * counter, 0);

			var accessor = button.GetComponent<SelectRegionButtonAccessor>();
			_regionButtonMap.Add(region.Id, accessor);
			accessor.NameLabel.text = region.Name;

			button.BindOnClick<int>(sender =>
			{
				OnRegionSelected(sender.GetBoundParameter<int>());
			}, region.Id);

			// Developer mode bypasses the rank lock. Locked buttons are disabled as tabs and show
			// the lock icon.
			if (G.Uc.User.Rank < region.RequiredRank && !G.DeveloperMode)
			{
				UiUtility.SetTabButtonEnable(accessor.gameObject, false);

				accessor.LockIcon.gameObject.SetActive(true);
				accessor.LockIcon.color = Color.white;
				accessor.TimeLabel.color = new Color(169 / 255f, 92 / 255f, 92 / 255f, 128 / 255f);

			}
			else
			{
				accessor.LockIcon.gameObject.SetActive(false);
			}
			counter++;

			var festivalRegion = FestivalManager.Instance.RegionOpenContext.GetFestivalRegion(G.Uc, region.Id);

			if (festivalRegion == null)
				continue;

			var time = festivalRegion.GetLeftTimeUntilClose(Clock.ServiceNow);

			if (time.HasValue)
			{
				accessor.TimeLabel.gameObject.SetActive(true);
				accessor.TimeLabel.text = Nls.Format("{0}일 {1}시간 {2}분 남음", time.Value.Days, time.Value.Hours, time.Value.Minutes);
			}
		}

		var setRegion = param as Region;

		// Prefers the region passed as the parameter when it has a button, otherwise the first
		// listed one. FirstOrDefault yields 0 when the list is empty.
		var selectRegionId = setRegion != null && _regionButtonMap.ContainsKey(setRegion.Id) == true ? setRegion.Id : _regionButtonMap.Keys.FirstOrDefault();

		if (selectRegionId == 0)
		{
			Hide();
		}

		// Resetting to 0 makes OnRegionSelected run even for the previously selected id. For id 0
		// it returns at once, so an empty list only hides the dialog.
		_selectedRegionId = 0;
		OnRegionSelected(selectRegionId);
	}
	public override void OnHide()
	{
		RegionScrollView.Clear();
	}
	private void OnRegionSelected(int regionId)
	{
		// Reselecting the current region does nothing. Otherwise the old button is restyled as
		// normal before the new one is styled as selected.
		if (_selectedRegionId == regionId)
			return;

		ToggleRegionButton(_selectedRegionId, false);

		_selectedRegionId = regionId;
		ToggleRegionButton(_selectedRegionId, true);

		G.MainContext.RegionId = regionId;

		var region = Region.Table[regionId];

		RegionScrollView.Show(region, 4, stageId => Hide(stageId));
	}

	private void ToggleRegionButton(int regionId, bool selected)
	{
		SelectRegionButtonAccessor accessor;

		if (_regionButtonMap.TryGetValue(regionId, out accessor) == false)
			return;

		var button = accessor.GetComponent<UIButton>();
		// The sprite name is a fixed prefix plus Select or Normal.
		button.normalSprite = "Tab_Main_Type_01_" + (selected ? "Select" : "Normal");

		UiUtility.ApplyTabButtonLabel(accessor.NameLabel, selected);
	}
}
