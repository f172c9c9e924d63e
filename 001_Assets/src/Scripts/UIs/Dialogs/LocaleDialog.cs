/*
 * Lets the player pick a locale and choose whether downloaded localization is used. OnShow
 * rebuilds one clickable label per locale and marks the current one red, OnItemClick moves that
 * red mark, and OnOkButtonClick saves any changes and hides the dialog.
 */
using System.Collections.Generic;
using GameCommon.Data;
using UnityEngine;
using TemplateTable;

public class LocaleDialog : UiDialog {
	public LocaleDialogAccessor Accessor;

	private string _selectedLangKey;
	private Dictionary<string, UILabel> _locale2LabelMap = new Dictionary<string, global::UILabel>();

	public override void OnShow(object param) {
		// Destroys labels from an earlier showing so that reopening the dialog does not stack
		// duplicate items.
		foreach (var oldLabel in _locale2LabelMap.Values)
			Object.Destroy(oldLabel.gameObject);
		_locale2LabelMap.Clear();

        _selectedLangKey = LocalizationManager.GetLangKey();
		float itemY = 0;
		foreach (var info in LocalizationManager.LocaleInfos) {
			var item = NGUITools.AddChild(Accessor.LocaleList, Accessor.LocaleItem.gameObject);
			var label = item.GetComponent<UILabel>();

			label.text = info.LangKey;

            if (info.LangKey == _selectedLangKey)
				label.color = Color.red;

			_locale2LabelMap[info.LangKey] = label;

			Utility.SetLocalPositionY(item.transform, itemY);
			Utility.BindOnClick(item, OnItemClick, info.LangKey);

		    item.SetActive(true);

			// Each item sits 50 units below the previous one, giving Y positions 0, -50, -100 and
			// so on.
			itemY = itemY - 50;
		}

        Accessor.LocaleList.GetComponent<UIScrollView>().ResetPosition();
		Accessor.ToggleAutoUpdate.value = LocalizationManager.UseDownloadLocalization;
    }

	public void OnItemClick(GameObject sender) {
		// The indexer throws if the current key has no label, so this needs that key to be among
		// LocaleInfos.
		_locale2LabelMap[_selectedLangKey].color = Color.black;
		_selectedLangKey = Utility.GetBoundParameter<string>(sender);
		_locale2LabelMap[_selectedLangKey].color = Color.red;
	}

	public void OnOkButtonClick() {
		bool dirty = false;

		if (LocalizationManager.UseDownloadLocalization != Accessor.ToggleAutoUpdate.value)
		{
			LocalizationManager.UseDownloadLocalization = Accessor.ToggleAutoUpdate.value;
			dirty = true;
		}

		if (LocalizationManager.GetLangKey() != _selectedLangKey)
		{
			// The chosen key is only stored under the "Locale" preference here.
			PlayerPrefs.SetString("Locale", _selectedLangKey);
			dirty = true;
		}

		// Passes true if either setting changed.
		Hide(dirty);
	}
}
