/*
 * Shows one festival notice image and picks its bottom button. A product id found in the shop
 * product table gets buy, a sale stand gets go-to-shop, and anything else gets close. ProcessShow
 * runs notices in order, waiting for each dialog to hide before the next. It skips notices marked
 * don't-show for today unless forced, and package notices that are off sale or sold out. The
 * don't-show flag is kept per festival id in PlayerPrefs as today's date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using GameCommon.Message;
using TemplateTable;
using UnityEngine;
using Random = System.Random;

// 축제 배너를 보여줍니다.
public class FestivalNoticePopupDialog : UiDialog {
	public class Argument {
		public FestivalNotice Notice;
		public bool ForceShow;
	}

	public WebTexture Image;
	public GameObject DontShowButton;
	public GameObject BuyButton;
	public GameObject CloseButton;
	public GameObject GoShopButton;

	FestivalNotice _notice;

	/// <summary>
	/// The caller runs the nested waits, since this static coroutine has no MonoBehaviour of its
	/// own.
	/// </summary>
	public static IEnumerator ProcessShow(MonoBehaviour caller, List<FestivalNotice> notices, bool forceShow = false) {
		if (notices == null) {
			yield break;
		}

		// Where is evaluated lazily, so each notice's don't-show flag is read just before it is
		// considered.
		foreach (var n in notices.Where(n => forceShow || GetDontShowForToday(n.Id) == false)) {
			if (CanShowDialog(n) == false) {
				continue;
			}

			var dlg = G.UiManager.ShowModalRoot<FestivalNoticePopupDialog>(new Argument { Notice = n, ForceShow = forceShow }, UiManager.ShowModalOption.BlackCurtain);
			// Waiting for the hide keeps only one of these popups on screen at a time.
			yield return caller.StartCoroutine(dlg.WaitForHide());
		}
	}
	public override void OnShow(object param) {
		var arg = (Argument)param;
		_notice = arg.Notice;
		DontShowButton.SetActive(arg.ForceShow == false);

		var url = _notice.PopupImageUrl.Replace("%LANG%", LocalizationManager.GetLangKey());
		Image.Url = url;

		// A package product wins over a sale stand when both are set.
		if (IsPackageProduct(_notice)) {
			BuyButton.SetActive(true);
			GoShopButton.SetActive(false);
			CloseButton.SetActive(false);
		} else if (_notice.SaleStandType != SaleStandType.None) {
			BuyButton.SetActive(false);
			GoShopButton.SetActive(true);
			CloseButton.SetActive(false);
		} else {
			BuyButton.SetActive(false);
			GoShopButton.SetActive(false);
			CloseButton.SetActive(true);
		}
	}

	static bool GetDontShowForToday(int festivalId) {
		var key = string.Format("FestivalNoticePopupDialogOff_{0}", festivalId);
		var val = PlayerPrefs.GetString(key);

		return val != null && val.Equals(DateTime.Now.Date.ToString("yyyyMMdd"));
	}

	static void SetDontShowForToday(int festivalId) {
		var key = string.Format("FestivalNoticePopupDialogOff_{0}", festivalId);

		PlayerPrefs.SetString(key, DateTime.Now.Date.ToString("yyyyMMdd"));
		PlayerPrefs.Save();
	}

	public void OnDontShowDialogButtonClick() {
		SetDontShowForToday(_notice.Id);
		Hide();
	}

	public void OnImageButtonClick() {
		if (string.IsNullOrEmpty(_notice.PopupImageLink)) {
			return;
		}

		var link = _notice.PopupImageLink.Replace("%LANG%", LocalizationManager.GetLangKey());
		Application.OpenURL(link);
	}

	public void OnBuyButtonClick() {
		G.InAppPurchaseManager.Purchase(_notice.ProductId);
		Hide();
	}

	public void OnGoShopButtonClick() {
		if (_notice.SaleStandType == SaleStandType.None) {
			return;
		}

		// Queues the shop page for this sale stand, then keeps hiding the last modal until none is
		// left, closing this dialog and any under it.
		G.ActivePageNavigator.AddPageHistory("Shop", new MainScene_Shop.Argument { SaleStand = _notice.SaleStandType });
		G.ActivePageNavigator.AddPageHistoryDone();

		while (G.UiManager.GetLastModalHandle() != null) {
			G.UiManager.GetLastModalHandle().Dialog.Hide();
		}
	}

	public static bool IsPackageProduct(FestivalNotice notice) {
		// A zero id means no product, and an id missing from the table also counts as not a
		// package.
		return notice.ProductId != 0 && ShopProduct.Table.ContainsKey(notice.ProductId);
	}

	public static bool CanShowDialog(FestivalNotice notice) {
		// Non-package notices can always show; package notices must be on sale and pass a one-unit
		// buy check.
		if (IsPackageProduct(notice) == false) {
			return true;
		}

		if (G.InAppPurchaseManager.IsOnSale(notice.ProductId) == false) {
			return false;
		}

		// 구매제한 1회 상품에 대해서 다 팔렸는지만 체크한다.
		var r = G.Uc.CheckBuyCondition(ShopProduct.Table[notice.ProductId], 0, 1);
		// Only these two result codes hide the popup; any other code still lets it show.
		if (r == ResultCode.ShopItemCountNotEnoughProduct || r == ResultCode.ShopProducCheckBuyTypeExceedCount) {
			return false;
		}

		return true;
	}
}
