/*
 * Builds the ruby purchase page. In CbtMode, load leaves only AlertForTest active among the page's
 * direct children. Each show starts the portrait animation and rebuilds up to six product cards
 * from on-sale Ruby products sorted by StandOrder. The first product in that order sets the
 * ruby-per-price rate that splits every card's amount into base and bonus. A click opens the
 * first-order bonus dialog when such rewards exist and buys only if the dialog returns true;
 * otherwise it buys directly.
 */
using System;
using System.Linq;
using System.Collections;
using GameCommon.Data;
using UnityEngine;
using GameCommon.Model;

public class MainScene_Shop_Ruby : TabPage
{
	public GameObject AlertForTest;
	public UiDialog FirstOrderBonusDialog;
	public RubyShopVipAccessor VipAccessor;
	public GameObject RubyProducts;
	public GameObject RubyProductTemplate;

	public override void OnPageLoad()
	{
		if (G.CbtMode)
		{
			for (int ii = 0; ii < transform.childCount; ++ii)
			{
				var child = transform.GetChild(ii).gameObject;
				child.SetActive(child == AlertForTest);
			}
		}
	}

	public override void OnPageShow(object parameter)
	{
		VipAccessor.CharacterPortrait.SetCharacterAsync(10020731, portrait => 
		{
			portrait.PlayAnimation("Idle", true);
		});

		BuildRubyProducts();
	}

	void BuildRubyProducts()
	{
		Utility.DestroyChildAll(RubyProducts);

		const float WidthSpacing = 194;
		const float HeightSpacing = 250;

		var rubyProducts = ShopProduct.Table.Values
			.Where(p => p.SaleStand == SaleStandType.Ruby && p.Type == ShopProductType.Ruby && G.InAppPurchaseManager.IsOnSale(p.Id))
			.OrderBy(p => p.StandOrder).ToArray();
		// The reference product is the first by StandOrder; First() throws when no product
		// qualifies.
		var rubyFactor = rubyProducts.First();
		int productLength = Mathf.Min(rubyProducts.Length, 6);
		for (int ii = 0; ii < productLength; ++ii)
		{
			var product = rubyProducts[ii];

			var go = NGUITools.AddChild(RubyProducts, RubyProductTemplate);
			go.SetActive(true);

			// Three columns and two rows: x is -194, 0 or 194, and y is 125 for the first row and
			// -125 for the second.
			int x = ii % 3;
			int y = ii / 3;
			go.transform.localPosition = new Vector3(x * WidthSpacing - WidthSpacing, -y * HeightSpacing + HeightSpacing * 0.5f, 0);


			var acc = go.GetComponent<RubyShopProductAccessor>();

			// The background follows the card position, padded to two digits: ii = 0 gives
			// DP_Ruby_01.
			acc.Background.spriteName = string.Format("DP_Ruby_{0:00}", (ii + 1));

			// The price is read for every product, because the bonus below uses it even when the
			// label shows the store price.
			var price = G.Uc.GetProductPrice(product);
			if (product.PaymentOption == ShopProductPaymentOption.ExternalPayment)
			{
				acc.PriceLabel.text = G.InAppPurchaseManager.GetStoreProductPrice(product.Id);
				acc.PriceUnit.gameObject.SetActive(false);
			}
			else
			{
				acc.PriceLabel.text = price.ToString("#,###0");
				acc.PriceUnit.spriteName = product.GetPriceIconSpriteName();
				acc.PriceUnit.gameObject.SetActive(true);
			}

			int value = product.GetValue(G.Uc.User.VipLevel);
			// The base is the reference rate applied to this price, multiplied before the integer
			// division: a reference of 100 rubies for a price of 10 and a product of 550 rubies at
			// a price of 50 give a base of 500 and a bonus of 50.
			int bonus = value - (rubyFactor.Value * price / rubyFactor.Price);

			// value - bonus is the base amount, 500 in the example above.
			acc.Count.text = string.Format("{0}", value - bonus);

			if (bonus > 0)
				acc.BonusCount.text = string.Format("+{0}", bonus);
			else
			{
				acc.Bonus.gameObject.SetActive(false);
				acc.BonusCount.gameObject.SetActive(false);
			}
			
			// Only the marker's visibility depends on the first-order rewards; the rewards
			// themselves are fetched again when the card is clicked.
			Goods[] firstOrderBonus = FestivalManager.Instance.ShopProductContext.GetFirstOrderBonusRewards(G.Uc, product.Id, G.Uc.GetProductBuyTime(product));
			if ( firstOrderBonus != null && firstOrderBonus.Length > 0 )
				acc.FirstOrderBonus.SetActive(true);
			else
				acc.FirstOrderBonus.SetActive(false);

			Utility.BindOnClick(acc, OnRubyProductButtonClick, product.Id);
		}
	}

	void OnRubyProductButtonClick(GameObject sender)
	{
		var product = ShopProduct.Table[Utility.GetBoundParameter<int>(sender)];
		StartCoroutine(ProcessBuyRubyProduct(product));
	}

	IEnumerator ProcessBuyRubyProduct(ShopProduct product)
	{
		// The rewards are looked up again at click time, with the product's current buy time.
		var firstOrderBonus = FestivalManager.Instance.ShopProductContext.GetFirstOrderBonusRewards(G.Uc, product.Id, G.Uc.GetProductBuyTime(product));
		if (firstOrderBonus != null && firstOrderBonus.Length > 0)
		{
			var dlg = G.UiManager.ShowModal(FirstOrderBonusDialog, new BuyShopProductDialog.Argument { ShopProductId = product.Id, FirstOrderBonus = firstOrderBonus }, UiManager.ShowModalOption.BlackCurtain);
			yield return StartCoroutine(dlg.WaitForHide());
			// A null result and false both cancel; only true goes on to the purchase.
			if (dlg.ReturnValue == null || (bool) dlg.ReturnValue == false)
				yield break;
		}

		// Purchase is called without waiting, so the coroutine ends right after starting it.
		G.InAppPurchaseManager.Purchase(product.Id);
	}

	public void OnVipInfoButtonClick()
	{
		G.UiManager.ShowModalRoot<MyPageDialog>(MyPageTab.Vip, UiManager.ShowModalOption.BlackCurtain);
	}
}
