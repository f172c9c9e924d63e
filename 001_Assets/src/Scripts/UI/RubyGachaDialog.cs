/*
 * Fills a dialog with two purchase options from two shop product entries, a single and a multiple
 * gacha. For each one it shows the product's Value in a localized "draws" label, the product
 * description, and a price that G.Uc computes. It then binds each button to the matching callback
 * in the Argument given to OnShow.
 */
using System;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class RubyGachaDialog : UiDialog
{
    /// <summary>
    /// OnShow casts its param to this type, so a caller must pass an Argument; an object of another
    /// type makes the cast throw InvalidCastException.
    /// </summary>
    public class Argument
    {
        public Action SingleGachaAcion;
        public Action MultipleGachaAcion;
    }

    public RubyGachaDialogAccessor Accessor;
    
    public override void OnShow(object param)
    {
        var typedParam = (Argument)param;
        
        // Single Gacha
        {
            var shopProduct = ShopProduct.Table[EidTable.ShopProduct.RubyGacha];
            var price = G.Uc.GetProductPrice(shopProduct);

            Accessor.SingleGachaButton_Label.text = Nls.Format("{0}회 뽑기", shopProduct.Value);
            Accessor.SingleGachaButton_Description.text = shopProduct.Description;
            Accessor.SingleGachaButton_GachaButton_Label.text = string.Format("{0}", price);
            // The lambda captures typedParam, so the callback delegate is read when the button is
            // clicked, not when it is bound.
            Utility.BindOnClick(Accessor.SingleGachaButton_GachaButton, g =>
                {
                    typedParam.SingleGachaAcion();
                });
        }
        
        // Multiple Gacha
        {
            var shopProduct = ShopProduct.Table[EidTable.ShopProduct.RubyGachaMultiple];
            var price = G.Uc.GetProductPrice(shopProduct);

            Accessor.MultipleGachaButton_Label.text = Nls.Format("{0}회 뽑기", shopProduct.Value);
            Accessor.MultipleGachaButton_Description.text = shopProduct.Description;
            Accessor.MultipleGachaButton_GachaButton_Label.text = string.Format("{0}", price);
            Utility.BindOnClick(Accessor.MultipleGachaButton_GachaButton, g =>
            {
                typedParam.MultipleGachaAcion();
            });
        }
    }
}
