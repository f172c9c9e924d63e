/*
 * Lists the cash jewel-shop products that are on sale, ordered by StandOrder, as up to six buttons
 * in a three-column grid. Each button shows a price, a base amount and any bonus. A click starts a
 * purchase and adds to a running count, and closing passes Hide whether that count is above zero.
 * On iOS the coupon button is hidden and the close button is moved to x 0.
 */
using System.Linq;
using GameCommon;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class RubyShopDialog : UiDialog
{
    public GameObject RubyButtons;
    public GameObject RubyButtonTemplate;
    public GameObject CouponButton;
    public GameObject CloseButton;

    private int _boughtRubyCount;
    
    public override void OnShow(object param)
    {
        // The count is reset each time the dialog is shown, so the close result reflects only this
        // visit.
        _boughtRubyCount = 0;
        
        BuildRubyButtons();
        SetButtonLayout();
    }

    public void OnCloseButtonClick()
    {
        Hide(_boughtRubyCount > 0);
    }

    private void BuildRubyButtons()
    {
        Utility.DestroyChildAll(RubyButtons);

        const float distanceX = 186;
        const float distanceY = 208;
        const int startX = (int)-distanceX;
        const int startY = 128;

        var products = ShopProduct.Table.Values
            .Where(p => p.SaleStand == SaleStandType.JewelShop &&
                        p.Type == ShopProductType.Cash &&
                        G.InAppPurchaseManager.IsOnSale(p.Id))
            .OrderBy(p => p.StandOrder)
            .ToArray();

        // The first product in stand order sets the base rate for the bonus; First throws if no
        // product qualifies.
        var leastCp = products.First();

        for (int i = 0, count = Mathf.Min(products.Length, 6); i < count; i++)
        {
            var product = products[i];
            var go = NGUITools.AddChild(RubyButtons, RubyButtonTemplate);
            var accessor = go.GetComponent<RubyShopItemAccessor>();

            // For example, i=4 lands in column 1, row 1: x = 186 - 186 = 0 and y = -208 + 128 =
            // -80.
            go.transform.localPosition = new Vector3(i%3*distanceX + startX, i/3* -distanceY + startY);
            accessor.Icon.spriteName = string.Format("DP_Ruby_{0:00}", i + 1);
            accessor.Icon.transform.localScale = Vector3.one * 0.8f;

            int price = G.Uc.GetProductPrice(product);
            if (product.PaymentOption == ShopProductPaymentOption.Currency)
            {
                accessor.PriceLabel.text = G.InAppPurchaseManager.GetStoreProductPrice(product.Id);
                accessor.PriceUnit.gameObject.SetActive(false);
            }
            else
            {
                accessor.PriceLabel.text = price.ToString("#,###0");
                accessor.PriceUnit.spriteName = product.GetPriceIconSpriteName();
                accessor.PriceUnit.gameObject.SetActive(true);
            }

            int countValue = product.GetValue(G.Uc.User.VipLevel);
            // The bonus is the amount above the base rate at this price. With a base of 100 for
            // 1000 and a product giving 600 for 5000: 100*5000/1000 = 500, so the bonus is 100 and
            // the label shows 500 "+100". Integer division truncates.
            int bonusCp = countValue - leastCp.Value*price/leastCp.Price;

            accessor.CountLabel.text = string.Format("{0}", countValue - bonusCp);
            
            if (bonusCp > 0)
            {
                accessor.BonusLabel.text = string.Format("+{0}", bonusCp);
            }
            else
            {
                accessor.BonusTag.gameObject.SetActive(false);
                accessor.BonusLabel.gameObject.SetActive(false);
                accessor.BonusUnit.gameObject.SetActive(false);
            }

            // The product id is bound to the button and read back in OnRubyButtonClick.
            Utility.BindOnClick(go, OnRubyButtonClick, product.Id);
            go.SetActive(true);
        }

        RubyButtonTemplate.SetActive(false);
    }

    private void OnRubyButtonClick(GameObject sender)
    {
        var id = Utility.GetBoundParameter<int>(sender);
        var product = ShopProduct.Table[id];
        var count = product.GetValue(G.Uc.User.VipLevel);
        
        G.InAppPurchaseManager.Purchase(product.Id);
        // The amount is added right after Purchase is called, without waiting for any result from
        // it.
        _boughtRubyCount += count;
    }

    private void SetButtonLayout()
    {
        if (CommonConst.OsType == OsType.Ios)
        {
            CouponButton.SetActive(false);
            Utility.SetLocalPositionX(CloseButton.transform, 0);
        }
    }

    public void OnCouponButtonClick()
    {
        G.UiManager.ShowModalRoot<CouponDialog>(null, UiManager.ShowModalOption.BlackCurtain);
    }
}
