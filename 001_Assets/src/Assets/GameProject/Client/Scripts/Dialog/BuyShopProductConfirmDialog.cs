/*
 * Fills a purchase confirmation dialog for one shop product. OnShow casts its parameter to
 * Argument (product id and count), and the Argument overload of SetProductInfo looks the product
 * up, chooses which balance to show, computes the total cost and builds the texts by product type.
 * The string overload then writes these to the Accessor labels and fills any text left null with
 * the default ruby-purchase wording. The confirm button only hides the dialog.
 */
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using TemplateTable;

public class BuyShopProductConfirmDialog : UiDialog
{
    public class Argument
    {
        public int ProductId;
        public int Count = 1;
    }

    public BuyShopProductConfirmDialogAccessor Accessor;

    private void SetProductInfo(Argument arg)
    {
        // Total cost is the unit price times Count, for example a price of 100 with Count 10 gives
        // 1000; Count defaults to 1.
        var shopProduct = ShopProduct.Table[arg.ProductId];
        var amount = G.Uc.User.GetRuby();
        var cost = G.Uc.GetProductPrice(shopProduct, 0) * arg.Count;

        string caption = null;
        string message;
        string costMessage = null;
        string costCaption = null;
        string confirmText = null;

        if (shopProduct.Type == ShopProductType.JackpotKey)
        {
            amount = G.Uc.User.JackpotKey;
            costMessage = Nls.Format("{0}의 열쇠가 소모됩니다.", cost);
            costCaption = Nls.Str("보유열쇠");
            caption = Nls.Str("구매 확인");
            message = Nls.Format("{0}을(를) 하시겠습니까?", shopProduct.Name);
            confirmText = Nls.Str("상자열기");
        }
        else if (shopProduct.IsGacha())
        {
            // Fame and medal gachas replace the ruby balance and cost text; any other gacha keeps
            // the ruby defaults and changes only the wording.
            if ((shopProduct.Id == EidTable.ShopProduct.FameGacha) || (shopProduct.Id == EidTable.ShopProduct.FameGachaMultiple))
            {
                amount = G.Uc.User.Fame;
                costMessage = Nls.Format("{0}의 우정포인트가 소모됩니다.", cost);
                costCaption = Nls.Str("보유우정");
            }
            if ((shopProduct.Id == EidTable.ShopProduct.MedalGachaMultiple))
            {
                amount = G.Uc.User.Medal;
                costMessage = Nls.Format("{0}의 메달포인트가 소모됩니다.", cost);
                costCaption = Nls.Str("보유메달");
            }
            switch (shopProduct.Id)
            {
                case EidTable.ShopProduct.FameGachaMultiple:
                    message = Nls.Format("{0}회 연속 우정 뽑기를 진행하시겠습니까?", arg.Count);
                    break;
                case EidTable.ShopProduct.MedalGachaMultiple:
                    message = Nls.Format("{0}회 연속 메달 뽑기를 진행하시겠습니까?", arg.Count);
                    break;
                default:
                    message = Nls.Format("{0}를 진행하시겠습니까?", shopProduct.Name);
                    break;
            }

            caption = Nls.Str("뽑기 확인");
            confirmText = Nls.Str("뽑기");
        }
        else if (shopProduct.Id == 300353 || shopProduct.Id == 300354)
        {
            message = Nls.Format("{0}을(를) 구매 하시겠습니까?", shopProduct.Name);
        }
        else
        {
            message = Nls.Format("{0}을(를) 하시겠습니까?", shopProduct.Name);
        }

        SetProductInfo(caption, message, costMessage, costCaption, amount, cost, confirmText);
    }

    private void SetProductInfo(string caption, string message, string costMessage, string costCaption, int amount, int cost, string confirmButtonName)
    {
        // A null argument means "use the ruby default", which is why the first overload
        // initializes its optional texts to null.
        Accessor.CaptionLabel.text = caption ?? Nls.Str("구매 확인");
        Accessor.MessageLabel.text = message;
        Accessor.Cost_Message.text = costMessage ?? Nls.Format("{0}개의 루비가 소모됩니다.", cost);
        Accessor.Cost_CaptionLabel.text = costCaption ?? Nls.Str("보유루비");
        Accessor.Cost_BeforeBuyLabel.text = string.Format("{0:#,###0}", amount);
        // For example, a balance of 1200 and a cost of 300 show "1,200" before and "900" after.
        Accessor.Cost_AfterBuyLabel.text = string.Format("{0:#,###0}", amount - cost);
        Accessor.ButtonConfirm_Label.text = confirmButtonName ?? Nls.Str("구매");
    }


    public override void OnShow(object param)
    {
        // A non-null param of another type throws here; a null param is logged and leaves the
        // labels unchanged.
        var arg = (Argument) param;

        if (arg == null)
        {
            G.Logger.DebugFormat("BuyShopProductConfirmDialog.Argument Missing");
            return;
        }

        SetProductInfo(arg);
    }

    public void OnButtonConfirmClick()
    {
        this.Hide(true);
    }
}
