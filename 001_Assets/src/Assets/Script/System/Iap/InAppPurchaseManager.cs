/*
 * Runs in-app purchases through a store object that Awake creates only on Android, as a chain of
 * nested coroutines on this MonoBehaviour. A purchase checks the store, may offer account linking,
 * warns guest players, asks the server for a transaction id, runs store billing, sends the receipt
 * to the server and finally consumes the purchase. Stages report back through IapResponse objects
 * passed in and changed in place, where Code 0 alone means success. Each failure before the
 * receipt is accepted cancels the promotion purchase and stops the chain. Purchases left
 * unfinished can be resumed after the player confirms, then sent to the server and consumed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class InAppPurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Stays null on platforms other than Android; the public query methods check for null and
    /// return false or an empty string.
    /// </summary>
    private IapStoreBase _iapStore;

    protected void Awake()
    {
        _iapStore = null;

        // Only Android gets a store, so elsewhere TryToInit does nothing and IsOnSale is false.
        if (Application.platform == RuntimePlatform.Android)
        {
            _iapStore = new IapStoreGooglePlay();
            // For the Amazon market the store is constructed again here; other markets keep the
            // instance created above.
            switch (CommonConst.MarketType)
            {
                case MarketType.Amazon:
                    _iapStore = new IapStoreGooglePlay();
                    break;
            }
        }
    }

    public void TryToInit()
    {
        // Skips when there is no store or it is already connected, so repeated calls don't start
        // more load coroutines.
        if (_iapStore == null || _iapStore.IsConnected)
            return;

        StartCoroutine(_iapStore.ProcessLoadStore());
    }

    public bool IsOnSale(int productId)
      => _iapStore != null && _iapStore.IsOnSale(productId);

    public string GetStoreProductPrice(int productId)
    {
      return _iapStore != null ? _iapStore.GetStoreProductPrice(productId) : string.Empty;
    }

    /// <summary>
    /// Returns at once; callers that must wait for the result should yield ProcessPurchase instead.
    /// </summary>
    public void Purchase(int productId, Action onPurchased = null)
    {
        StartCoroutine(ProcessPurchase(productId, onPurchased));
    }

    public IEnumerator ProcessPurchase(int productId, Action onPurchased = null)
    {
        // 결제 중 대기 메시지 보여줌
        var handle = ShowLoadingDialog();
        // A yield break inside the internal coroutine only ends that coroutine, so the dialog
        // below is hidden on every exit path.
        yield return StartCoroutine(ProcessPurchaseInternal(productId, onPurchased));
        handle.Dialog.Hide(null);
    }

    private static UiDialogHandle ShowLoadingDialog()
    {
        var handle = UiMessageBox.ShowMessageBox(
            Nls.Str("결제 중입니다..."),
            Nls.Str("결제 정보"));
        // The dialog is created but deactivated at once; the handle is kept so ProcessPurchase can
        // hide it afterwards.
        handle.Dialog.gameObject.SetActive(false);
        return handle;
    }

    private IEnumerator ProcessPurchaseInternal(int productId, Action onPurchased)
    {
        var product = ShopProduct.Table[productId];

        // 스토어에 등록된 상품이 없거나 다른 결제 중인 경우 실패
        var res = new IapResponse();
        // The response starts at -1 and is set to 0 only when every store check passes.
        yield return StartCoroutine(
            ProcessPurchasePrepare(productId, res));
        if (!res.IsSucceeded)
        {
            G.NudgeManager.Plugin.CancelPromotionPurchase();
            yield break;
        }

        // 레드 계정 연동 확인 창
        if (G.SocialPlatformManager.AuthMap.All(auth => auth.Key == AuthType.Guest))
            yield return StartCoroutine(MultiAuthProcessor.ProcessLeadToAuth(this));

        // Guest계정이면 재확인
        if (G.SocialPlatformManager.AuthMap.All(auth => auth.Key == AuthType.Guest))
        {
            var dlg = UiMessageBox.ShowQuestionBox(
                Nls.Str("게스트 모드에서 결제한 상품은 로그아웃시 모두 초기화 됩니다.") + '\n' +
                Nls.Str("결제를 계속 하시겠습니까?"),
                Nls.Str("결제 경고"), UiMessageBox.QuestionType.YesNo);
            yield return StartCoroutine(dlg.WaitForHide());
            // A null ReturnValue continues the purchase; only a returned answer other than Yes
            // cancels it.
            if (dlg.ReturnValue != null && (UiMessageBox.QuestionResult) (int) dlg.ReturnValue != UiMessageBox.QuestionResult.Yes)
            {
                G.NudgeManager.Plugin.CancelPromotionPurchase();
                yield break;
            }
        }

        // Prepare구매
        var call = new Communicator.Call(new PqBuyCashProductPrepare
        {
            ProductId = productId,
            Market = CommonConst.MarketType
        });
        yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        // Negative reply codes mean the server refused the purchase; zero and positive codes go
        // on.
        if (call.Reply.Code < 0)
        {
            G.NudgeManager.Plugin.CancelPromotionPurchase();
            yield break;
        }

        var pr = (PrBuyCashProductPrepare)call.Reply.Message;

        // 스토어 결제 진행화면 띄우고 대기
        var billingResult = new IapBillingResult();
        // The server's Tid goes to the store, which fills billingResult.Response and
        // billingResult.Purchase.
        yield return StartCoroutine(_iapStore.ProcessPurchase(productId, pr.Tid, billingResult));
        res = billingResult.Response;
        if (!res.IsSucceeded)
        {
            _iapStore.CancelPurchase();

            // Code -2 is shown as a cancel by the player; any other failure shows message and
            // code, e.g. message "X" with code -5 gives "…\nX(-5)".
            var msg = res.Code == -2
                ? Nls.Str("결제를 취소하셨습니다.")
                : Nls.Str("결제에 실패하였습니다.") + '\n' + res.Message + "(" + res.Code + ")";

            UiMessageBox.ShowMessageBox(msg, Nls.Str("결제 정보"));
            G.NudgeManager.Plugin.CancelPromotionPurchase();
            yield break;
        }

        // 완료 처리
        res = new IapResponse();
        yield return StartCoroutine(ProcessBuyCashProduct(billingResult.Purchase, res));
        if (!res.IsSucceeded)
        {
            // The server did not accept the receipt, so the store purchase is cancelled instead of
            // consumed.
            _iapStore.CancelPurchase();
            G.NudgeManager.Plugin.CancelPromotionPurchase();
            yield break;
        }

        // 구매에 대한 결제상품 소모
        yield return StartCoroutine(_iapStore.ProcessConsume(billingResult.Purchase));

        // 구매 완료 핸들러 호출
        if (onPurchased != null)
            onPurchased();
    }

    /// <summary>
    /// The code is set to -1 first so each early yield break reports failure; the checks run in
    /// order and the first one that fails ends the coroutine.
    /// </summary>
    private IEnumerator ProcessPurchasePrepare(int productId, IapResponse res)
    {
        if (res != null)
            res.Code = -1;

        // 스토어 접근
        yield return StartCoroutine(_iapStore.ProcessLoadStore());

        // 결제 서버 접근 실패
        if (!_iapStore.IsConnected)
        {
            UiMessageBox.ShowMessageBox(
                Nls.Str("결제 서버 접속에 실패했습니다.") + '\n' +
                Nls.Str("앱을 다시 실행해주세요."),
                Nls.Str("결제 정보"));
            yield break;
        }

        // 하나도 읽혀지지 않음
        if (!_iapStore.HasProducts)
        {
            UiMessageBox.ShowMessageBox(
                Nls.Str("스토어에 등록된 상품이 없습니다."),
                Nls.Str("결제 정보"));
            yield break;
        }

        // 이미 결제 중
        if (_iapStore.IsPurchasing)
        {
            UiMessageBox.ShowMessageBox(
                Nls.Str("다른 결제를 진행 중입니다.") + '\n' +
                Nls.Str("잠시 후 다시 시도해주세요."),
                Nls.Str("결제 정보"));
            yield break;
        }

        // 처리되지 않은 구매 정보가 있음
        if (_iapStore.HasUnfinishedPurchases)
        {
            // The player is offered the resume prompt instead, and this purchase counts as failed.
            TryResumeUnfinishedPurchases();
            yield break;
        }

        // 판매중인 상품이 아님
        if (!_iapStore.IsOnSale(productId))
        {
            UiMessageBox.ShowMessageBox(
                Nls.Str("구매할 수 없는 상품입니다."),
                Nls.Str("결제 정보"));
            yield break;
        }

        if (res != null)
            res.Code = 0;
    }

    /// <summary>
    /// Sends every receipt field to the server and turns the reply into res: NoError,
    /// ReceiptAlreadyExists and ReceiptAlreadyWithdrawn all count as success.
    /// </summary>
    private IEnumerator ProcessBuyCashProduct(
        InAppPurchaseTemplate purchase,
        IapResponse res)
    {
        G.Logger.TraceFormat("[IAP] ProcessBuyCashProduct: start", purchase);

        var product = ShopProduct.Table[purchase.ProductId];
      var call = new Communicator.Call(new PqBuyCashProduct
      {
        ProductId = purchase.ProductId,
        Tid = purchase.Tid,
        Market = CommonConst.MarketType,
        Price = purchase.Price,
        ReceiptKey = purchase.ReceiptKey,
        ReceiptEncrypted = purchase.ReceiptEncrypted,
        ReceiptJson = purchase.ReceiptJson,
        StoreProductId = purchase.StoreProductId,
        Date = purchase.Date
      });
      yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

      if (res != null)
      {
        var res1 = (ResultCode) call.Reply.Code;
        switch (res1)
        {
          case ResultCode.ReceiptAlreadyWithdrawn:
          case ResultCode.ReceiptAlreadyExists:
          case ResultCode.NoError:
            res.Code = 0;
            break;
          default:
            res.Code = -1;
            break;
        }

        // Builds that are not public targets also treat PaymentNotExist as success and tell the
        // player it was recovered.
        if (!BuildSetting.IsPublicTarget && res1 == ResultCode.PaymentNotExist)
        {
          UiMessageBox.ShowMessageBox(
            Nls.Format("{0}의 결제 정보가 서버에 존재하지 않아 자동으로 복구했습니다.", product.Name),
            Nls.Str("결제 정보"));
          G.Logger.InfoFormat("Automatic Recovery For PaymentNotExist: {0}", purchase);
          res.Code = 0;
        }
      }

      // The raw reply code decides here, not res: a negative code ends before analytics and the
      // result dialog even if res was set to 0 above.
      if (call.Reply.Code < 0)
        yield break;

            double price = 0;
            // On a failed parse TryParse leaves price at 0; the purchase is still reported with
            // that price.
            if(!double.TryParse(purchase.Price, out price))
            {
                G.Logger.InfoFormat("Error in parsing price. Price={0}", purchase.Price);
            }

            G.NudgeManager.LogPurchaseHardCurrencyItem(product, purchase.PriceCurrencyCode, price);
            G.MobileAppTracker.SendEventPurchase(purchase, purchase.PriceCurrencyCode, price);

      var handle = ShowBuyResultMessageBox(product);
      yield return StartCoroutine(handle.WaitForHide());

      // The message is cast only after the negative-code exit above.
      var pr = (PrBuyCashProduct)call.Reply.Message;
      if (pr.VipLevelUpCount > 0)
        yield return StartCoroutine(ProcessShowVipLevelUp(pr.VipLevelUpCount));

      G.Logger.TraceFormat("[IAP] ProcessBuyCashProduct: finished", purchase);
    }

    /// <summary>
    /// Product type picks the dialog: ruby and key products show the amount for the current VIP
    /// level, four package types open the package result dialog, and any other type gets a generic
    /// message.
    /// </summary>
    private static UiDialogHandle ShowBuyResultMessageBox(ShopProduct product)
    {
        UiDialogHandle handle;
        switch (product.Type)
        {
            case ShopProductType.RubyAddTo:
                handle = UiMessageBox.ShowMessageBox(
                  Nls.Format("루비 {0} 개를 얻었습니다.", product.GetValue(G.Uc.User.VipLevel)),
                  Nls.Str("구매 결과"));
                break;
            case ShopProductType.KeyAddTo:
                handle = UiMessageBox.ShowMessageBox(
                  Nls.Format("열쇠 {0} 개를 얻었습니다.", product.GetValue(G.Uc.User.VipLevel)),
                  Nls.Str("구매 결과"));
                break;
            case ShopProductType.RevivalPackage:
            case ShopProductType.BeginnerPackage:
            case ShopProductType.SinglePackage:
            case ShopProductType.ActivityPackage:
                handle = G.UiManager.ShowModalRoot<PackageBuyResultDialog>(
                          new PackageBuyResultDialog.Argument { ProductId = product.Id },
                          UiManager.ShowModalOption.BlackCurtain);
                break;
            default:
                handle = UiMessageBox.ShowMessageBox(
                  Nls.Format("{0} 구매 완료", product.Name),
                  Nls.Str("구매 결과"));
                break;
        }

        return handle;
    }

    /// <summary>
    /// Shows one dialog per level gained, lowest first; with VipLevel 7 and count 3 the levels
    /// shown are 5, 6 and 7.
    /// </summary>
    private IEnumerator ProcessShowVipLevelUp(int count)
    {
        for (var i = 0; i < count; ++i)
        {
            // VipLevel already holds the level after the purchase, so earlier levels are counted
            // back from it.
            var level = G.Uc.User.VipLevel - (count - 1 - i);
            var handle = G.UiManager.ShowModalRoot<VipLevelUpDialog>(
                new VipLevelUpDialog.Argument { Level = level },
              UiManager.ShowModalOption.BlackCurtain);
            yield return StartCoroutine(handle.WaitForHide());
        }
    }

    /// <summary>
    /// Returns true once the prompt is shown, not when resuming ends; resuming starts only if the
    /// player answers Yes.
    /// </summary>
    public bool TryResumeUnfinishedPurchases()
    {
        if (!_iapStore.IsConnected || !_iapStore.HasProducts || !_iapStore.HasUnfinishedPurchases)
            return false;

        UiMessageBox.ShowQuestionBox(
          Nls.Str("완료되지 않은 기존 결제 정보가 존재합니다.") + '\n' +
          Nls.Str("완료하시겠습니까?"),
          Nls.Str("결제 정보"),
          UiMessageBox.QuestionType.YesNo,
          result =>
          {
              if (result != UiMessageBox.QuestionResult.Yes)
                  return;

              StartCoroutine(ProcessResumePurchases());
          });

        return true;
    }

    /// <summary>
    /// Resumable purchases go to the server; those the server rejects are collected and not
    /// consumed, while purchases that are not resumable are consumed without a server call and
    /// produce one warning after the loop.
    /// </summary>
    private IEnumerator ProcessResumePurchases()
    {
        G.Logger.TraceFormat("[IAP] ProcessResumePurchases: start");
        var hasUnresumablePurchases = false;
        var canceledProductIds = new List<int>();

        foreach (var purchase in _iapStore.UnfinishedPurchases)
        {
            if (purchase.IsResumable)
            {
                var res = new IapResponse();
                yield return StartCoroutine(ProcessBuyCashProduct(purchase, res));
                if (!res.IsSucceeded)
                {
                    canceledProductIds.Add(purchase.ProductId);
                    continue;
                }
            }
            else
            {
                // Don't run the coroutine, warning user after loop below.
                hasUnresumablePurchases = true;
            }

            yield return StartCoroutine(_iapStore.ProcessConsume(purchase));
        }

        // Remove cancel purchases
        if (canceledProductIds.Any())
            _iapStore.CancelResumePurchases(canceledProductIds);

        // if some purchase is not resumable, warn it to user
        if (hasUnresumablePurchases)
        {
            UiMessageBox.ShowMessageBox(
              Nls.Str("기존 결제 처리 중 오류가 발생했습니다."),
              Nls.Str("결제 정보"));
        }

        G.Logger.TraceFormat("[IAP] ProcessResumePurchases: finished");
    }
}

#region Data

/// <summary>
/// IsSucceeded is true only for 0, so positive codes also count as failure even though they show no
/// specific message.
/// </summary>
public class IapResponse
{
    /// <summary>
    /// 0: No Error
    /// 음수: 실패
    /// 양수: 기타(특정 메세지 보여주지 않음)
    /// </summary>
    public int Code;
    public string Message;
    public bool IsSucceeded
    {
        get { return Code == 0; }
    }
}

/// <summary>
/// Holds one store purchase; Price stays a string and is parsed only when purchase analytics are
/// sent.
/// </summary>
public class InAppPurchaseTemplate
{
    public int ProductId;
    public long Tid;
    public string Price;
    public string PriceCurrencyCode;
    public string ReceiptKey;
    public string ReceiptEncrypted;
    public string ReceiptJson;
    public string StoreProductId;
    public bool IsResumable;
    public string Date;

    /// <summary>
    /// Pipe-joined for logs; ReceiptJson, IsResumable and Date are left out.
    /// </summary>
    public override string ToString()
    {
        return new StringBuilder().Append(ProductId).Append('|')
            .Append(Tid).Append('|')
            .Append(Price).Append('|')
            .Append(PriceCurrencyCode).Append('|')
            .Append(ReceiptKey).Append('|')
            .Append(ReceiptEncrypted).Append('|')
            .Append(StoreProductId).ToString();
    }
}

/// <summary>
/// Filled by the store's ProcessPurchase; Purchase is passed on to the server and consumed only
/// when Response succeeded.
/// </summary>
public class IapBillingResult
{
    public IapResponse Response;
    public InAppPurchaseTemplate Purchase;
}

#endregion
