/*
 * Builds a grid of toggle slots, one per FriendRewardTable entry, each checked when its bit is set
 * in the user's saturated desired-reward mask. OnShow resets the two parallel lists and the
 * counter, lays out the slots and binds each click to its index. A click flips one flag but
 * refuses to let the selected count fall below DesiredFriendRewardMinCount. OnConfirmButtonClick
 * packs the flags back into an int mask and passes it to Hide as the result.
 */
using System.Collections.Generic;
using UnityEngine;
using GameCommon.Data;
using Core.Utility;

public class MainScene_Plaza_GiftSettingDialog : UiDialog
{
	public GameObject SlotTemplate;
	public GameObject Slots;

	/// <summary>
	/// Parallel to _checkboxes: both are indexed by table index and filled together in OnShow.
	/// </summary>
	private List<bool> _isSelected;
	private List<UISprite> _checkboxes;
	/// <summary>
	/// Number of true entries in _isSelected, kept in step by the click handler.
	/// </summary>
	private int _selectCount;

	public override void OnShow(object param)
	{
		_isSelected = new List<bool>();
		_checkboxes = new List<UISprite>();
		_selectCount = 0;
		var friendRewardSetting = GameRule.Data.SaturateFriendRewardSetting(G.Uc.User.DesiredFriendRewardSetting);

		Utility.DestroyChildAll(Slots);

		const int widthSpacing = 102;
		const int heightSpacing = 142;

		for (int ii = 0; ii < GameRule.Data.FriendRewardTable.Length; ++ii)
		{
			GameObject slot = NGUITools.AddChild(Slots, SlotTemplate);
			slot.SetActive(true);
			// Five slots per row, with integer division picking the row: ii = 7 gives x = 102 * 0
			// = 0 and y = -142 * (-0.5 + 1) = -71, while row 0 sits at y = 71.
			int x = widthSpacing * (-2 + ii % 5);
			float y = -heightSpacing * (-0.5f + ii / 5);
			slot.transform.localPosition = new Vector3(x, y);

			var s = Utility.FindChildComponent<ProductSlot>(slot, "ProductSlotScaler/ProductSlot");
			s.Goods = GameRule.Data.FriendRewardTable[ii][0];

			// Only the first BoxCollider found, inactive children included, is turned off;
			// indexing [0] throws if there is none.
			s.gameObject.GetComponentsInChildren<BoxCollider>(true)[0].enabled = false;

			// Bit ii of the mask marks entry ii, so a mask of 5 selects entries 0 and 2.
			var isSelected = (friendRewardSetting & (1 << ii)) != 0;
			var checkbox = Utility.FindChildComponent<UISprite>(slot, "Checkbox");
			_isSelected.Add(isSelected);
			_checkboxes.Add(checkbox);
			// SetFriendRewardInfo writes by index, so both Add calls must come first.
			SetFriendRewardInfo(ii, isSelected);

			if (isSelected == true)
				++_selectCount;

			Utility.BindOnClick(slot, OnFriendRewardSlotButtonClick, ii);
			TweenUtility.TweenFrom(slot.transform, "localRotation", Quaternion.Euler(0.0f, 90, 0.0f), 0.3f);
		}
	}

	void SetFriendRewardInfo(int index, bool selected)
	{
		_isSelected[index] = selected;
		_checkboxes[index].spriteName = selected ? "Speed_Check_On" : "Speed_Check_Off";
	}

	void OnFriendRewardSlotButtonClick(GameObject sender)
	{
		int index = Utility.GetBoundParameter<int>(sender);
		// The count is changed before it is checked; the flag itself flips only after the check
		// passes.
		_selectCount += _isSelected[index] ? -1 : 1;
		// Only a deselect can lower the count, so the increment below undoes it: with a minimum of
		// 3 and 3 selected, a deselect gives 2, shows the message and restores 3.
		if (_selectCount < GameRule.Data.DesiredFriendRewardMinCount)
		{
			UiMessageBox.ShowMessageBox(Nls.Format("받고 싶은 선물을\n{0}개 이하로 설정할 수 없습니다.", GameRule.Data.DesiredFriendRewardMinCount - 1), Nls.Str("선물 설정"));
			++_selectCount;
			return;
		}

		SetFriendRewardInfo(index, !_isSelected[index]);
	}

	public void OnConfirmButtonClick()
	{
		int selected = 0;
		for (int ii = 0; ii < _isSelected.Count; ++ii)
		{
			// Each bit is set once, so XOR acts as OR: flags [true, false, true] give 5.
			if (_isSelected[ii])
				selected = selected ^ (1 << ii);
		}

		Hide(selected);
	}
}
