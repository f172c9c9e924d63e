/*
 * Shows a modal purchase prompt for one shop product, fills its text from the product id, and runs
 * the purchase when the buy button is pressed. Show, or AskAndShow after a confirmation question,
 * passes an Argument into OnShow. OnShow stores the product and parameter in fields that the buy
 * coroutine reads later. If the user lacks rubies, the buy flow offers the ruby shop and retries
 * after a successful top-up. The dialog's hide value reaches the caller's callback as a bool.
 */
using System;
using System.Collections;
using Common.Logging;
using GameCommon;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using TemplateTable;
using Core.Utility;

public class PurchaseInductionDialog : UiDialog
{
    public UILabel CaptionLabel;
    public UILabel DescriptionLabel1;
    public UILabel DescriptionLabel2;
    public UILabel ProductNameLabel;
    public UILabel PriceLabel;
    public GameObject DiscountNotice;
    public UILabel DiscountNoticeLabel;

    /// <summary>
    /// Set in OnShow and read by OnBuyButtonClick and ProcessBuyGoods, so the dialog must have been
    /// shown before the buy button can work.
    /// </summary>
    private ShopProduct _product;
    /// <summary>
    /// Extra argument passed through to the shop purchase; for ResetRegionPlayCount it is read as
    /// the region id.
    /// </summary>
    private int _parameter;

    public static UiDialogHandle Show(int productId, Action<bool> callback = null, int parameter = 0)
    {
        // Returns null when the modal cannot be opened, and then the callback is never attached or
        // called.
        var dlg = G.UiManager.ShowModalRoot<PurchaseInductionDialog>(new Argument { ProductId = productId, Parameter = parameter }, UiManager.ShowModalOption.BlackCurtain);
        if (dlg == null) return null;

        if (callback != null)
        {
            dlg.Hidden += (sender, returnValue) =>
            {
                G.UiNoticeManager.ShowNotice();
                // A null hide value is reported as false; any other value is unboxed as a bool.
                callback((returnValue != null) && (bool)returnValue);
            };
        }

        return dlg;
    }

    public override void OnShow(object param)
    {
        var argument = (Argument) param;

        _product = ShopProduct.Table[argument.ProductId];
        _parameter = argument.Parameter;

        var productName = _product.Name;
        var gold = _product.Value;
        // Read from the InventorySize product whatever product is shown, but only the
        // InventorySize caption uses it.
        var inventoryExpansion = ShopProduct.Table[EidTable.ShopProduct.InventorySize].Value;

        var price = G.Uc.GetProductPrice(_product);

        CaptionLabel.text = productName;

        string captionString1;
        string captionString2;
        switch (argument.ProductId)
        {
        case EidTable.ShopProduct.RefillStamina:

            captionString1 = Nls.Str("행동력이 부족해서 입장할 수 없습니다.");
            captionString2 = Nls.Format("루비 {0}개를 사용하여 행동력을 {1}만큼 채울 수 있습니다.", price, G.Uc.User.GetStaminaMaxCount()) + "\n\n";
            break;

        case EidTable.ShopProduct.InventorySize:

            captionString1 = Nls.Str("캐릭터가방의 공간이 부족해 진행 할 수 없습니다.");
            captionString2 = Nls.Str("캐릭터가방을 확장 하시겠습니까?") + "\n" + Nls.Format("(1회 구매시 {0}칸 확장)", inventoryExpansion);
            break;

        case EidTable.ShopProduct.Gold:

            captionString1 = Nls.Str("골드를 충전하시겠습니까");
            captionString2 = Nls.Format("1회 구매 시 {0}골드가 충전됩니다.", gold);
            break;

        case EidTable.ShopProduct.ContinueGame:

            captionString1 = "TODO";
            captionString2 = "TODO";
            break;
        case EidTable.ShopProduct.ResetFriendsCoolTime:

            captionString1 = Nls.Str("친구 대기시간 초기화를 구매 하시겠습니까?");
            captionString2 = Nls.Str("(모든 친구의 대기시간이 초기화 됩니다.)");
            break;
        case EidTable.ShopProduct.ResetRegionPlayCount:
            int regionId=_parameter;
            captionString1 = Nls.Format("이 지역의 도전 횟수를 {0}회로 초기화 하시겠습니까?",GameRule.Data.GetDailyMaxPlayCount(G.Uc,regionId));
            captionString2 = string.Empty;
            break;
        case EidTable.ShopProduct.RechargeQuickPlayCount:
            captionString1 = Nls.Format("빠른 전투 티켓을 {0}개 구입하시겠습니까?", _product.Value);
            captionString2 = string.Empty;
            break;

        default:
            // Unlisted product ids return here before any label is written, so the labels keep
            // their earlier text and the discount notice is not updated.
            return;
        }

        // When there is no second line, as for region reset or quick-play tickets, the first line
        // moves down 30 units; otherwise it sits at 0.
        DescriptionLabel1.transform.SetLocalPositionY(string.IsNullOrEmpty(captionString2) ? -30 : 0);
        DescriptionLabel1.text = captionString1;
        DescriptionLabel2.text = captionString2;
        ProductNameLabel.text = productName;
        PriceLabel.text = price.ToString();

        var dailyFirstDiscountRate = G.Uc.GetDailyFirstDiscountRate(_product);
        // The notice shows only for a positive rate; "#%" formats 0.1 as "10%". The label text is
        // set even when the notice is hidden.
        DiscountNotice.gameObject.SetActive(dailyFirstDiscountRate > 0f);
        DiscountNoticeLabel.text = Nls.Format("매일 첫 구매시 {0} 할인!", dailyFirstDiscountRate.ToString("#%"));
    }

    public void OnBuyButtonClick()
    {
        StartCoroutine(ProcessBuyGoods(_product.Id, _parameter));
    }

    private IEnumerator ProcessBuyGoods(int productId, int parameter)
    {
        // The price comes from the stored _product, not from the productId argument.
        var price = G.Uc.GetProductPrice(_product);

        if (G.Uc.User.GetRuby() < price)
        {
            // In CBT mode the ruby shop is not offered: an insufficient-ruby message is shown and
            // the dialog hides with false.
            if (G.CbtMode)
            {
                yield return StartCoroutine(UiMessageBox.ShowMessageBox(Nls.Str("루비가 부족해서 구매할 수 없습니다."), Nls.Str("구매")).WaitForHide());
                Hide(false);
                yield break;
            }

            var dlg = UiMessageBox.ShowQuestionBox(Nls.Str("루비가 부족합니다") + "\n" + Nls.Str("구매하시겠습니까?"), Nls.Str("구매"), UiMessageBox.QuestionType.YesNo);
            yield return StartCoroutine(dlg.WaitForHide());
            // A null result, from a box closed without an answer, counts as No.
            if (dlg.ReturnValue == null || (int)dlg.ReturnValue == (int)UiMessageBox.QuestionResult.No)
            {
                Hide();
                yield break;
            }

            var dlg2 = G.UiManager.ShowModalRoot<RubyShopDialog>(null, UiManager.ShowModalOption.BlackCurtain);
            yield return StartCoroutine(dlg2.WaitForHide());
            if ((dlg2.ReturnValue == null) || ((bool)dlg2.ReturnValue == false))
            {
                Hide();
                yield break;
            }

            // After a successful ruby purchase the coroutine starts itself again without waiting,
            // so the balance is checked again. The user can loop through the ruby shop until the
            // price is covered or they decline.
            StartCoroutine(ProcessBuyGoods(productId, parameter));
            yield break;
        }


        var product = ShopProduct.Table[productId];

        // Success hides the dialog with true, while the failure callback hides it without a value.
        yield return StartCoroutine(ShopTaskProcessor.ProcessBuyGoods(product, parameter, () =>
        {
            Hide(true);
        }, () =>
        {
            Hide();
        }));
    }

    /// <summary>
    /// Asks a question first and opens the dialog only if the user answers Ok. Only Gold and
    /// RechargeQuickPlayCount are handled; for any other id nothing is shown and the callback is
    /// never called.
    /// </summary>
    public static void AskAndShow(int productId, Action<bool> callback = null, int parameter = 0)
    {
        string message;
        string question;

        switch (productId)
        {
        //골드가 부족할 경우
        case EidTable.ShopProduct.Gold:
            message = Nls.Str("골드가 부족합니다.") + "\n" + Nls.Str("지금 바로 충전 하시겠습니까?");
            question = Nls.Str("골드 충전");
            break;
        case EidTable.ShopProduct.RechargeQuickPlayCount:
            message = Nls.Str("빠른전투 티켓을 모두 소모 하였습니다.") + "\n" + Nls.Str("지금 바로 구입 하시겠습니까?");
            question = Nls.Str("빠른전투 구입");
            break;

        default:
            return;
        }

        UiMessageBox.ShowQuestionBox(message, question, UiMessageBox.QuestionType.OkCancel, result =>
        {
            if (result == UiMessageBox.QuestionResult.Ok)
            {
                Show(productId, callback, parameter);
            }
        });
    }

    /// <summary>
    /// Passed through ShowModalRoot as OnShow's param; OnShow casts it directly, so any other param
    /// type throws.
    /// </summary>
    public class Argument
    {
        public int ProductId;
        public int Parameter;
    }
}
