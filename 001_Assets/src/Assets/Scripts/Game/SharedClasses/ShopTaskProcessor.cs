/*
 * Static coroutines that carry out shop purchases with the server and show their results.
 * ProcessBuyGoods and ProcessBuyGacha send the request, log it, report the outcome and then call
 * an optional completion action. ProcessBuyGacha gets its goods through GetGoodsList, which writes
 * them into the argument and a Result object it is given. It then plays the gacha cut scene with a
 * machine type from GetMachineTypeByProductId. Every coroutine here is started on
 * G.ActiveSceneObject, and further helpers cover topping up rubies and the medal-shortage prompt.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;
using ModalResult = UiMessageBox.QuestionResult;

public static class ShopTaskProcessor
{
    public static IEnumerator ProcessBuyGoods(ShopProduct product, int parameter = 0, System.Action completeAction = null, System.Action failAction = null)
    {
        // Without a communicator nothing is bought and neither callback runs.
        if (G.Comm == null)
        {
            yield break;
        }

        var call = new Communicator.Call(new PqBuyShopProduct
        {
            ProductId = product.Id,
            Parameter = parameter,
        });
        yield return G.ActiveSceneObject.StartCoroutine(G.ChannelSend(call));

        // A non-negative reply code counts as success: the result message is shown and dismissed
        // before completeAction runs. A failure calls failAction instead, and notices are shown in
        // both cases.
        if (call.Reply.Code >= 0)
        {
            G.NudgeManager.LogPurchaseSoftCurrencyItem(product, parameter, 1);

            G.ActivityLogger.LogItem(System.DateTime.Now.ToString("o"), product.Name,
                G.Uc.GetProductPrice(product), 1, product.Id.ToString(), null, null);

            // The amount shown in the result message depends on the user's VIP level.
            var changedAmount = product.GetValue(G.Uc.User.VipLevel);
            var handle = UiMessageBox.ShowMessageBox(
                G.Uc.GetBuyShopProductResultMessage(product, changedAmount), Nls.Str("구매 결과"));

            yield return G.ActiveSceneObject.StartCoroutine(handle.WaitForHide());

            if (completeAction != null)
            {
                completeAction();
            }
        }
        else
        {
            if (failAction != null)
            {
                failAction();
            }
        }
        G.UiNoticeManager.ShowNotice();
    }
    public static IEnumerator ProcessBuyGacha(ShopProduct product, int count, System.Action completeAction = null)
    {
        var arg = new CutSceneGacha.Argument()
        {
            ProductId = product.Id,
            Count = count,
        };

        var result = new Result();
        // On failure the error is shown and completeAction is not called, so the caller's refresh
        // does not run.
        yield return G.ActiveSceneObject.StartCoroutine(GetGoodsList(arg, result));
        if (result.ResultCode != ResultCode.Ok)
        {
            yield return G.ActiveSceneObject.StartCoroutine(UiMessageBox.ShowMessageBox(result.ResultCode.ToLocaleString(), Nls.Str("오류")).WaitForHide());
            yield break;
        }
        // The received goods are shuffled before the cut scene, so the display order does not
        // follow the order of the returned list.
        var cutSceneArg = new CutSceneArgument()
        {
            Id = "Gacha",
            Data = new CutSceneGacha.Argument()
            {
                GoodsList = arg.GoodsList.Shuffle().ToList(),
                MachineType = GetMachineTypeByProductId(product, count),
            }
        };
        yield return G.ActiveSceneObject.StartCoroutine(G.CutSceneManager.ProcessPlayCutScene(cutSceneArg));
        G.UiNoticeManager.ShowNotice();

        if (completeAction != null)
        {
            completeAction();
        }
    }

    /// <summary>
    /// Returns its outcome through result and arg.GoodsList because an iterator method cannot have
    /// ref or out parameters. The result starts as Ok and is overwritten with the reply code on
    /// failure.
    /// </summary>
    public static IEnumerator GetGoodsList(CutSceneGacha.Argument arg, Result result)
    {
        // Cleared before every pull, whether or not the pull then succeeds.
        G.ClearNewlyAddedItemList();
        G.ClearNewlyCollectedCardList();

        result.ResultCode = ResultCode.Ok;

        var product = ShopProduct.Table[arg.ProductId];
        var count = arg.Count;
        List<Goods> goodsList;

        if (G.Comm != null)
        {
            var call = new Communicator.Call(new PqBuyGacha
            {
                ProductId = product.Id,
                Count = count,
            });
            // NoErrorDialog leaves error reporting to the caller, which ProcessBuyGacha does.
            yield return G.ActiveSceneObject.StartCoroutine(G.ChannelSend(call, SendOption.NoErrorDialog));

            if (call.Reply.Code < 0)
            {
                result.ResultCode = (ResultCode) call.Reply.Code;
                yield break;
            }

            var pr = (PrBuyGacha) call.Reply.Message;

            // The logged price covers all pulls with quantity 1, e.g. price 300 and count 10 log
            // 3000.
            var price = G.Uc.GetProductPrice(product) * count;

            G.NudgeManager.LogPurchaseSoftCurrencyItem(product, 0, count);

            G.ActivityLogger.LogItem(System.DateTime.Now.ToString("o"), product.Name,
                price, 1, product.Id.ToString(), null, null);
            goodsList = pr.GoodsList;

            // The per-user guide flag is reset to 0 unless the user is at rank 1 or lower and
            // exactly at the ruby-gacha tutorial stage.
            if (G.Uc.User.Rank > 1 || G.Uc.User.MaxStage != TutorialSequenceManager.TutorialStages[TutorialSequenceId.RubyGacha])
                PlayerPrefs.SetInt("GachaGuideTrigger_" + G.Uid, 0);
        }
        else
        {
            // Without a communicator no request is made and a fixed local list is used: ten
            // entries when the value times the count exceeds 1, otherwise one.
            if (product.GetValue(G.Uc.User.VipLevel)*count > 1)
            {
                goodsList = new List<Goods>
                {
                    Goods.Character(10000121, 1),
                    Goods.Character(10004121, 0),
                    Goods.Character(10004131, 0),
                    Goods.Character(10004141, 1),
                    Goods.Character(10004421, 1),
                    Goods.Character(10004432, 0),
                    Goods.Character(10004443, 1),
                    Goods.Character(10007642, 0),
                    Goods.Character(10006822, 0),
                    Goods.Character(10004143, 1),
                };
            }
            else
            {
                goodsList = new List<Goods>
                {
                    Goods.Character(10006632, 1),
                };
            }
        }

        arg.GoodsList = goodsList;
    }

    /// <summary>
    /// Calls completeAction at once when the user has enough rubies. Otherwise it asks whether to
    /// buy, opens the ruby shop and checks the balance again after the shop closes with true. If
    /// the balance is still short, a new run starts on its own, and this coroutine ends without
    /// waiting for it.
    /// </summary>
    public static IEnumerator ProcessBuyRuby(int price, System.Action completeAction = null)
    {
        if (G.Comm == null)
        {
            yield break;
        }

        if (G.Uc.User.GetRuby() < price)
        {
            var dlg = UiMessageBox.ShowQuestionBox(
                Nls.Str("루비가 부족합니다.") + "\n" + Nls.Str("구매하시겠습니까?"),
                Nls.Str("구매"), UiMessageBox.QuestionType.YesNo);

            yield return G.ActiveSceneObject.StartCoroutine(dlg.WaitForHide());
            // A null result counts as No.
            if (dlg.ReturnValue == null || (ModalResult) dlg.ReturnValue == ModalResult.No)
            {
                yield break;
            }

            var dlg2 = G.UiManager.ShowModalRoot<RubyShopDialog>(null, UiManager.ShowModalOption.BlackCurtain);
            yield return G.ActiveSceneObject.StartCoroutine(dlg2.WaitForHide());
            if (dlg2.ReturnValue == null || !(bool) dlg2.ReturnValue)
            {
                yield break;
            }


            if (G.Uc.User.GetRuby() < price)
            {
                G.ActiveSceneObject.StartCoroutine(ProcessBuyRuby(price, completeAction));
            }
            else if (completeAction != null)
            {
                completeAction();
            }
        }
        else if (completeAction != null)
        {
            completeAction();
        }
    }

    public static UiDialogHandle ShowMedalInsufficientDialog(string caption)
    {
        return ShowMedalInsufficientDialog(caption, Nls.Str("메달이 부족합니다."));
    }

    public static UiDialogHandle ShowMedalInsufficientDialog(string caption, string msg)
    {
        // Users who can sell get an OK/Cancel prompt. OK opens the friend-raid list when friend
        // raids are available, otherwise the character page at tab index 3. Other users get only a
        // message box.
        if (GameRule.Data.CanUserSell(G.Uc.User))
        {
            return UiMessageBox.ShowQuestionBox(
                msg,
                caption,
                UiMessageBox.QuestionType.OkCancel,
                result =>
                {
                    if (result == UiMessageBox.QuestionResult.Ok)
                    {
                        var pageNavigator = G.ActivePageNavigator;

                        if (GameRule.Data.CanUserPlayFriendRaid(G.Uc.User))
                        {
                            pageNavigator.AddPageHistory("FriendRaid_List");
                        }
                        else
                        {
                            pageNavigator.AddPageHistory(
                                "Character",
                                new MainScene_Character.Argument()
                                {
                                    TabIndex = 3,
                                });
                        }

                        pageNavigator.AddPageHistoryDone();
                    }
                },
                Nls.Str("메달모으기"));
        }
        else
        {
            return UiMessageBox.ShowMessageBox(msg, caption);
        }
    }

    public static CutSceneGacha.GachaType GetMachineTypeByProductId(ShopProduct product, int count)
    {
        // Example: a product value of 1 bought with count 10 gives 10 and a multi machine, while
        // value 1 with count 1 gives a single machine. Types that are not gacha get None.
        var value = product.GetValue(G.Uc.User.VipLevel) * count;
        switch(product.Type)
        {
            case ShopProductType.GachaNew:
                return value > 1 ? CutSceneGacha.GachaType.GachaMulti : CutSceneGacha.GachaType.GachaSingle;
            case ShopProductType.GachaMedal:
                return value > 1 ? CutSceneGacha.GachaType.MedalGachaMulti : CutSceneGacha.GachaType.MedalGachaSingle;
            default:
                return CutSceneGacha.GachaType.None;
        }
    }

    public class Result
    {
        public ResultCode ResultCode;
    }
}
