/*
 * Builds one label that lists the VIP points granted by each premium product on sale. Products are
 * split into base ones, which need no prior purchase, and follow-up ones, which do. Base products
 * are sorted by name in ordinal order. For each base product, the follow-up that requires it is
 * looked up. If the prices match, both names share one line with the base point value. If they
 * differ, each gets its own line with its own value. A follow-up whose required product is not a
 * listed base product never appears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using UnityEngine;

public class VipPointInfoDialog : UiDialog
{
    public UILabel DescLabel;

    /// <summary>
    /// Written as a hex code into NGUI color tags of the form [rrggbb]text[-].
    /// </summary>
    private static readonly Color VipPointColor = new Color32(255 , 200 , 0 , 255);

    public override void OnShow(object param)
    {
        List<ShopProduct> vipPointIapProducts = ShopProduct.Table.Values.Where(p => p.SaleStand == SaleStandType.Premium && p.RequiredPrePurchaseProductId == 0 && p.VipPoint > 0 && p.OnSale).ToList();

        List<ShopProduct> vipPointPpIapProducts = ShopProduct.Table.Values.Where(p => p.SaleStand == SaleStandType.Premium && p.RequiredPrePurchaseProductId != 0 && p.VipPoint > 0 && p.OnSale).ToList();
        
        vipPointIapProducts.Sort((x , y) => String.Compare(x.Name , y.Name , StringComparison.Ordinal));

        // The first line states a fixed 10 points per ruby, not a value read from the product
        // table.
        DescLabel.text = Nls.Format("루비상품: 루비 1개당 {0} VIP 포인트 상승", string.Format("[{0}]{1}[-]", VipPointColor.GetRgbHexString(), 10));

        foreach (var premiumProduct in vipPointIapProducts)
        {
            DescLabel.text += "\n" + premiumProduct.Name;

            string ipVipPointColorText = string.Format("[{0}]{1}[-]", VipPointColor.GetRgbHexString(), premiumProduct.VipPoint);
            // Find returns only the first follow-up pointing at this product.
            var targetProductPrePPProduct = vipPointPpIapProducts.Find(p => p.RequiredPrePurchaseProductId == premiumProduct.Id);
            if (targetProductPrePPProduct != null)
            {
                if (premiumProduct.Price == targetProductPrePPProduct.Price)
                {
                    DescLabel.text += ", " + targetProductPrePPProduct.Name;
                }
                else
                {
                    string ppVipPointColorText = string.Format("[{0}]{1}[-]", VipPointColor.GetRgbHexString(), targetProductPrePPProduct.VipPoint);
                    DescLabel.text += ": " + Nls.Format("{0} VIP 포인트 상승", ipVipPointColorText);
                    DescLabel.text += "\n" + targetProductPrePPProduct.Name + ": " + Nls.Format("{0} VIP 포인트 상승", ppVipPointColorText);
                    continue;
                }
            }

            DescLabel.text += ": " + Nls.Format("{0} VIP 포인트 상승", ipVipPointColorText);
        }
    }
}
