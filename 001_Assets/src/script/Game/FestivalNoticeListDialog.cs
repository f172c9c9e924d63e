/*
 * Lists festival notices that can show in the current market type and have a banner image, one
 * virtual-scroll slot per notice. Slot objects are made on demand by OnShowItem and destroyed by
 * OnHideItem, and each loads its banner with the language key put into the URL. Clicking a slot
 * opens the popup dialog when the notice has a popup image, and otherwise opens its link. The
 * don't-show button is hidden on forced shows. It stores today's local date in PlayerPrefs, so
 * Show returns null for the rest of that day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Message;
using TemplateTable;
using UnityEngine;
using Random = System.Random;

// 축제 리스트 다이얼로그입니다.
public class FestivalNoticeListDialog : UiDialog {
	public class Argument {
		public FestivalNotice Festival;
		public bool ForceShow;
	}

	public UIScrollVirtualView Slots;
	public GameObject SlotTemplate;
	public GameObject DontShowButton;

	/// <summary>
	/// Slot ids are indexes into this list, which is why it is rebuilt right after Slots.Clear.
	/// </summary>
	List<FestivalNotice> _notices;

	public static UiDialogHandle Show(bool forceShow = false) {
		// When suppressed, the caller gets null instead of a handle.
		if (forceShow == false && GetDontShowForToday() == true) {
			return null;
		}

		var handle = G.UiManager.ShowModalRoot<FestivalNoticeListDialog>(new Argument { ForceShow = forceShow }, UiManager.ShowModalOption.BlackCurtain);
		return handle;

	}

	protected void Start() {
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;
	}

	public override void OnShow(object param) {
		var arg = (Argument)param;
		DontShowButton.SetActive(arg.ForceShow == false);

		ShowNoticeList();
	}

	void ShowNoticeList() {
		Slots.Clear();

		_notices = FestivalManager.Instance.NoticeContext.GetFestivals(G.Uc).Where(f => f.CanShowMarket(CommonConst.MarketType) && !string.IsNullOrEmpty(f.BannerImageUrl)).ToList();
		for (var index = 0; index < _notices.Count; index++) {
			// Only the height, 210, is registered here; the slot GameObject is created when the
			// view calls OnShowItem.
			Slots.AddItem(index, 210.0f);

		}
	}

	GameObject OnShowItem(int id) {
		var notice = _notices[id];
		var go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
		go.SetActive(true);

		// The index is bound as the click parameter and read back in OnSlotButtonClick.
		go.BindOnClick(OnSlotButtonClick, id);
		var dragForwarders = go.GetComponentsInChildren<UIDragForwarder>(true);
		// Drags on a banner are forwarded to the scroll view so the list still scrolls when the
		// drag starts on a slot.
		foreach (var forwarder in dragForwarders) {
			forwarder.Target = Slots;
		}

		var url = notice.BannerImageUrl.Replace("%LANG%", LocalizationManager.GetLangKey());
		var webTexture = go.GetComponent<WebTexture>();
		webTexture.Url = url;

		return go;
	}

	static bool GetDontShowForToday() {
		var key = string.Format("FestivalNoticeListDialogOff");
		var val = PlayerPrefs.GetString(key);

		// The stored value is the yyyyMMdd string of the local date, so the flag stops matching
		// once the local date changes.
		return val != null && val.Equals(DateTime.Now.Date.ToString("yyyyMMdd"));
	}

	static void SetDontShowForToday() {
		var key = string.Format("FestivalNoticeListDialogOff");

		PlayerPrefs.SetString(key, DateTime.Now.Date.ToString("yyyyMMdd"));
		PlayerPrefs.Save();
	}

	public void OnDontShowDialogButtonClick() {
		SetDontShowForToday();
		Hide();
	}

	void OnHideItem(int id, GameObject go) {
		DestroyObject(go);
	}

	void OnSlotButtonClick(GameObject sender) {
		var index = (int)(UIEventListener.Get(sender).parameter);
		var notice = _notices[index];

		// A popup image takes priority over a link; a notice with neither does nothing on click.
		if (string.IsNullOrEmpty(notice.PopupImageUrl) == false) {
			// ForceShow is true here so the popup hides its own don't-show button.
			G.UiManager.ShowModalRoot<FestivalNoticePopupDialog>(new FestivalNoticePopupDialog.Argument { Notice = notice, ForceShow = true }, UiManager.ShowModalOption.BlackCurtain);
		} else if (string.IsNullOrEmpty(notice.PopupImageLink) == false) {
			var link = notice.PopupImageLink.Replace("%LANG%", LocalizationManager.GetLangKey());
			Application.OpenURL(link);
		}
	}

}
