/*
 * Shop page that, on each show, hides the premium tab when no premium product is on sale, picks
 * the opening tab from an optional Argument, toggles per-stand event tags and fills the VIP level
 * and point display. Page lifecycle calls (show, show done, hide) are forwarded to TabController,
 * and the premium-tab check runs once per instance and is cached in a field.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Core.Utility;

public class MainScene_Shop : PageItem
{
	/// <summary>
	/// Navigation parameter: a nonzero ProductId takes precedence over SaleStand; an Argument with
	/// ProductId 0 and SaleStand None leaves the current tab unchanged.
	/// </summary>
	public class Argument
	{
		public SaleStandType SaleStand;
		public int ProductId;
		public bool ShowBuyProductDialog;
	}

	public TabController TabController;

	public UISprite PremiumEventTag;
	public UISprite MedalEventTag;
	public UISprite FunctionalEventTag;
	public UISprite RubyEventTag;

	public UISlider VipPointSlider;
	public UILabel VipPointSliderLabel;
	public UILabel VipRankLabel;

	public bool TestJackpotResult;
	public UiDialog TestJackpotResultDialog;

	/// <summary>
	/// Null means not yet checked; once set it is kept, so later changes in what is on sale do not
	/// bring the tab back.
	/// </summary>
	private bool? _isPremiumTabVisible;

	public override string Title { get { return Nls.Str("상점"); } }
	public override string BGM { get { return "Lobby"; } }

	protected void OnEnable()
	{
	}

	protected void OnDisable()
	{
		// Drops every event listener registered by this page while it is inactive.
		G.EventSystem.UnregisterListenerAll(this);
	}

	public override void OnPageLoad()
	{
	}

	public override void OnPageShow(object parameter, bool forward)
	{
		TabController.NotifyShow();

		// 원기구입 탭
		// 일본판의 경우 게임내 재화관련 상품이 하나도 없으면 제거
		if (_isPremiumTabVisible == null)
			_isPremiumTabVisible = ShopProduct.Table.Values.Any(p => p.SaleStand == SaleStandType.Premium && G.InAppPurchaseManager.IsOnSale(p.Id));
		// The button is hidden before RefreshTabButtonPositions so the remaining tabs are laid out
		// without a gap.
		if (_isPremiumTabVisible == false)
		{
			var tabIndex = TabController.GetTabIndex<MainScene_Shop_Premium>();
			TabController.TabButtons[tabIndex].SetActive(false);
		}
		TabController.RefreshTabButtonPositions();

		// The parameter must be an Argument or null; any other type makes this cast throw.
		var argument = (Argument)parameter;
		if (argument == null)
		{
			// default tab
			TabController.SelectTab<MainScene_Shop_Premium>();
		}
		else if (argument.ProductId != 0)
		{
			SelectTabByProduct(argument.ProductId, argument.ShowBuyProductDialog);
		}
		else if (argument.SaleStand != SaleStandType.None)
		{
			SelectTabBySaleStand(argument.SaleStand);
		}

		ShowEventTags();

		// The shop nudge is shown only when TutorialSequenceId is 0.
		if (G.MainContext.TutorialSequenceId == 0)
			G.NudgeManager.ShowMessage(NudgeManager.MomentType.Shop);

		if (TestJackpotResult)
			TestJackpot();

		// Caps the shown level at the length of VipLevelPoints, e.g. level 12 with 10 entries is
		// shown as 10.
		short vipLevel = (short) Math.Min(G.Uc.User.VipLevel, GameRule.Data.VipLevelPoints.Length);
		int vipPoint = G.Uc.User.VipPoint;
		UiUtility.SetVipPointSlider(vipLevel, vipPoint, VipPointSlider, VipPointSliderLabel);
		VipRankLabel.text = Nls.Format("VIP {0}등급", (object)vipLevel);
	}
	
	public void SelectTabByProduct(int productId, bool showBuyProductDialog)
	{
		// The indexer throws if the id is not in the table.
		var product = ShopProduct.Table[productId];
		if (product.SaleStand != SaleStandType.None)
		{
			SelectTabBySaleStand(product.SaleStand, productId);
		}
		else
		{
			TabController.SelectTab<MainScene_Shop_Premium>();
		}

		if (showBuyProductDialog)
		{
			// The dialog opens through the first ShopProductView under whichever tab was just
			// selected; if that tab has none, nothing opens.
			var tab = TabController.TabPages[TabController.CurrentTabIndex];
			var productView = tab.GetComponentInChildren<ShopProductView>();
			if (productView != null)
				productView.OnProductButtonClick(productId);
		}
	}

	/// <summary>
	/// Only the Functional and Medal tabs preselect productId; Ruby and Premium ignore it, and any
	/// other stand leaves the tab as it is.
	/// </summary>
	public void SelectTabBySaleStand(SaleStandType saleStand, int productId = 0)
	{
		switch (saleStand)
		{
		case SaleStandType.Ruby:
			TabController.SelectTab<MainScene_Shop_Ruby>();
			break;
		case SaleStandType.Premium:
			TabController.SelectTab<MainScene_Shop_Premium>();
			break;
		case SaleStandType.Functional:
			TabController.SelectTab<MainScene_Shop_Functional>().ShopProductView.SelectProduct(productId);
			break;
		case SaleStandType.Medal:
			TabController.SelectTab<MainScene_Shop_Medal>().ShopProductView.SelectProduct(productId);
			break;
		}
	}

	void ShowEventTags()
	{
		PremiumEventTag.gameObject.SetActive(SaleStandType.Premium.HasEvent());
		MedalEventTag.gameObject.SetActive(SaleStandType.Medal.HasEvent());
		FunctionalEventTag.gameObject.SetActive(SaleStandType.Functional.HasEvent());
		RubyEventTag.gameObject.SetActive(SaleStandType.Ruby.HasEvent());
	}

	/// <summary>
	/// Builds a fixed target and dummy goods list and shows the jackpot result dialog modally
	/// behind a black curtain.
	/// </summary>
	private void TestJackpot()
	{
		var manager = G.UiManager;
		var dialog = TestJackpotResultDialog;
		var argument = new JackpotResultDialog.Argument();
		argument.TargetGoods = new Goods(GoodsType.Character, 10000121, 0);

		var goodsList = new List<Goods>();

		goodsList.Add(new Goods(GoodsType.Character, 10006132, 0));
		goodsList.Add(new Goods(GoodsType.Character, 10006331, 0));
		goodsList.Add(new Goods(GoodsType.Character, 10006221, 0));
		goodsList.Add(new Goods(GoodsType.SoulStonePiece, 311002, 0));
		goodsList.Add(new Goods(GoodsType.SoulStonePiece, 311002, 0));
		goodsList.Add(new Goods(GoodsType.Enchant, 1000000, 0));
		goodsList.Add(new Goods(GoodsType.Enchant, 1000000, 0));
		goodsList.Add(new Goods(GoodsType.Exp, 1000000, 0));
		goodsList.Add(new Goods(GoodsType.Exp, 1000000, 0));

		argument.DummyGoodsList = goodsList;
		manager.ShowModal(dialog, argument, UiManager.ShowModalOption.BlackCurtain);
	}
	
	public override void OnPageShowDone()
	{
		TabController.NotifyShowDone();
	}

	public override void OnPageHide(bool onDestroy)
	{
		TabController.NotifyHide(onDestroy);
	}

	public void OnGachaButtonClick()
	{
		// Goes to the Gacha page without a parameter.
		GoTo("Gacha", null);
	}
}
