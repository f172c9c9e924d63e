/*
 * A confirmation dialog that shows a title, messages and the balance of one currency before and
 * after the cost. OnShow fills the labels from an Argument, and the two buttons close the dialog
 * with true for confirm or false for cancel.
 */
using Core.Utility;
using UnityEngine;
using GameCommon;
using GameCommon.Data;
using GameCommon.Model;

/// <summary>
/// 공용 최종확인 윈도우
/// </summary>
public class TankConfirmDialog : UiDialog
{
    public TankConfirmDialogAccessor Accessor;

    void SetProductInfo(Argument arg)
    {
        Accessor.CaptionLabel.text = arg.Title;
        Accessor.MessageLabel.text = arg.Message;
        Accessor.Cost_Message.text = arg.DetailMessage;

        var moneyCaptionString = string.Empty;
        var beforeBuyMoney = 0;

        // Only Gold, Ruby and Medal are handled. Any other CostType leaves the caption empty and
        // the balance at 0, so the after label shows the cost negated.
        if (arg.CostType == GoodsType.Gold)
        {
            moneyCaptionString = Nls.Str("보유 골드");
            beforeBuyMoney = G.Uc.User.Gold;
        }
        else if (arg.CostType == GoodsType.Ruby)
        {
            moneyCaptionString = Nls.Str("보유 루비");
            beforeBuyMoney = G.Uc.User.GetRuby();
        }
        else if (arg.CostType == GoodsType.Medal)
        {
            moneyCaptionString = Nls.Str("보유 메달");
            beforeBuyMoney = G.Uc.User.Medal;
        }

        Accessor.Cost_CaptionLabel.text = moneyCaptionString;
        Accessor.Cost_BeforeBuyLabel.text = string.Format("{0:#,###0}", beforeBuyMoney);
        // The result can be negative: holding 500 with a Cost of 800 shows -300, and 12345 shows
        // as 12,345.
        Accessor.Cost_AfterBuyLabel.text = string.Format("{0:#,###0}", beforeBuyMoney - arg.Cost);

    }

    public override void OnShow(object param)
    {
        var arg = (Argument)param;
        // A null param passes the cast, is logged, and leaves the labels as they were.
        if (arg == null)
        {
            G.Logger.DebugFormat("TankConfirmDialog.Argument Missing");
            return;
        }

        SetProductInfo(arg);
    }

    public void OnButtonConfirmClick()
    {
        Hide(true);
    }

    public void OnButtonCancelClick()
    {
        Hide(false);
    }

    public class Argument
    {
        public string Title;
        public string Message;
        public string DetailMessage;
        public GoodsType CostType;
        public int Cost;
    }

}
