/*
 * Shows a confirmation dialog before a gacha draw. OnShow casts its parameter to Argument, looks
 * up the product's price in the shop product table, and fills the labels and the button icon
 * depending on whether the draw spends ruby or fame. Confirm closes the dialog with true as its
 * result and cancel with null, so the caller tells them apart by the value passed to Hide.
 */
using Core.Utility;
using GameCommon.Model;
using UnityEngine;

public class GachaConfirmDialog : UiDialog
{
    public GachaConfirmDialogAccessor Accessor;

    /// <summary>
    /// Passed to OnShow as the untyped param, so passing any other type makes the cast there throw.
    /// </summary>
    public class Argument
    {
        public CutSceneGacha.GachaType GachaType;
        public bool IsMultipleTypeMachine;
        public int ProductId;
        /// <summary>
        /// Read only on the fame path for multi-type machines, where it multiplies the unit price.
        /// </summary>
        public int Count;
    }

    public void OnConfirmButtonClick()
    {
        this.Hide(true);
    }

    public void OnCancelButtonClick()
    {
        this.Hide(null);
    }

    public override void OnShow(object param)
    {
        Argument a = (Argument)param;
        CutSceneGacha.GachaType type = a.GachaType;
        bool isMultipleTypeMachine = a.IsMultipleTypeMachine;
        // For ruby, both machine kinds show this price as it is; only the fame multi-type path
        // multiplies it by Count.
        int price = GameCommon.Data.ShopProduct.Table[a.ProductId].Price;

        if (type == CutSceneGacha.GachaType.RubySingle || type == CutSceneGacha.GachaType.RubyMultiple)
        {
            Accessor.Frame_ItemLabel.text = Nls.Str("보유 루비 :");
            Accessor.Frame_RemainLabel.text = $"{G.Uc.User.GetRuby()}";
            Accessor.GachaConfirmButton_Icon.spriteName = "Icon_Resource_01";
            Accessor.GachaConfirmButton_Label.text = Nls.Str("루비로 뽑기");

            if (!isMultipleTypeMachine)
            {
                Accessor.Frame_Label.text = Nls.Str("루비뽑기를 하시겠습니까?");
                Accessor.GachaConfirmButton_RubyLabel.text = $"{price}";
            }
            else
            {
                Accessor.Frame_Label.text = Nls.Str("11연차 루비뽑기를 하시겠습니까?");
                Accessor.GachaConfirmButton_RubyLabel.text = $"{price}";
            }
        }
        else if (type == CutSceneGacha.GachaType.FameSingle || type == CutSceneGacha.GachaType.FameMultiple)
        {
            Accessor.Frame_ItemLabel.text = Nls.Str("보유 우정 :");
            Accessor.Frame_RemainLabel.text = G.Uc.User.Fame.ToString();
            Accessor.GachaConfirmButton_Icon.spriteName = "Icon_Resource_03";
            Accessor.GachaConfirmButton_Label.text = Nls.Str("우정으로 뽑기");

            if (!isMultipleTypeMachine)
            {
                Accessor.Frame_Label.text = Nls.Str("우정뽑기를 하시겠습니까?");
                Accessor.GachaConfirmButton_RubyLabel.text = $"{price}";
            }
            else
            {
                Accessor.Frame_Label.text = Nls.Str("연속 우정뽑기를 하시겠습니까?");
                // The total is the unit price times the draw count, for example a price of 10 with
                // Count 5 shows 50.
                Accessor.GachaConfirmButton_RubyLabel.text = $"{price * a.Count}";
            }
        }
    }
}
