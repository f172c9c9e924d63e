/*
 * Static coroutine helpers for team, item, selling and crafting requests. Each server request is
 * wrapped in a Communicator.Call and sent through G.ChannelSend, run on G.ActiveSceneObject. A
 * reply code of zero or more counts as success, and completion callbacks run only then. When
 * G.Comm is null the helpers take an offline path: team data is written locally, or the request is
 * skipped. Selling takes three steps: SellItems checks the list, ProcessStartSell totals the
 * rewards and asks for up to two confirmations, and ProcessSell sends the request, reports the
 * result and logs each sold item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public static class CharacterTaskProcessor
{
    /// <summary>
    /// Offline, the team is written into G.Uc.Teams, UserTeamChangeEvent is fired and
    /// completeAction runs. Online, only PqSetTeam is sent; on success the attack power score is
    /// submitted when this is the main team, then completeAction runs.
    /// </summary>
    public static IEnumerator ProcessTeamSetting(byte teamId, string name, int[] members, Action completeAction = null)
    {
        if (G.Comm == null)
        {
            G.Uc.Teams[teamId] = new UserTeam(name, members);
            G.EventSystem.Trigger(new UserTeamChangeEvent());
            if(completeAction != null)
            {
                completeAction();
            }
            yield break;
        }

        var call = new Communicator.Call(new PqSetTeam { TeamId = teamId, Name = name, Members = members });
        // Yielding on the nested coroutine suspends until the send finishes, so call.Reply is read
        // only after it has been filled.
        yield return G.ActiveSceneObject.StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        // A negative code ends the coroutine without calling completeAction.
        if (call.Reply.Code >= 0)
        {
            if (teamId == G.Uc.User.MainTeamId) {
                // 메인 팀 전투력 보드 데이터를 최신화 합니다
                LeaderBoardTaskProcessor.SubmitAttackPowerScore();
            }
            if (completeAction != null)
            {
                completeAction();
            }
        }
    }

    /// <summary>
    /// The offline path sets MainTeamId directly and returns without calling completeAction.
    /// </summary>
    public static IEnumerator ProcessSetMainTeam(byte teamId, Action completeAction = null)
    {
        if (G.Comm == null)
        {
            G.Uc.User.MainTeamId = teamId;
            yield break;
        }
          
        var call = new Communicator.Call(new PqSetMainTeam{ TeamId= teamId });
        yield return G.ActiveSceneObject.StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        if (call.Reply.Code >= 0)
        {
            // The score is submitted only if the locally held MainTeamId equals teamId when the
            // reply arrives.
            if (teamId == G.Uc.User.MainTeamId) {
                // 메인 팀 전투력 보드 데이터를 최신화 합니다
                LeaderBoardTaskProcessor.SubmitAttackPowerScore();
            }
            if (completeAction != null)
            {
                completeAction();
            }
        }
    }

    /// <summary>
    /// The reply is never inspected, and offline nothing happens at all.
    /// </summary>
    public static IEnumerator ProcessSetItemFlag(byte flag, int itemId)
    {
        if (G.Comm == null)
            yield break;

        var call = new Communicator.Call(new PqSetItemFlag { Flag = flag, TargetItemId = itemId });
        yield return G.ActiveSceneObject.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
    }

    /// <summary>
    /// Every item is checked before anything starts, and the first failing item cancels the whole
    /// sale. An empty list, a team member or a protected item shows a message box, while an item
    /// missing from G.Uc stops silently. The method returns at once, and completeAction runs later
    /// from ProcessSell.
    /// </summary>
    public static void SellItems(List<int> targetItemIds, Action completeAction = null)
    {
        if (targetItemIds.Count == 0)
        {
            UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("판매할 캐릭터를 선택해 주세요!"), Core.Utility.Nls.Str("판매"), null);
            return;
        }

        foreach (int itemId in targetItemIds)
        {
            UserItem item = G.Uc.GetItem(itemId);
            if(item == null)
            {
                return;
            }
            if (G.Uc.IsItemInTeam(itemId))
            {
                UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("팀에 소속된 캐릭터는 판매할 수 없습니다."), Core.Utility.Nls.Str("판매"), null);
                return;
            }
            if (item.IsProtected)
            {
                UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("좋아요 상태의 캐릭터는 판매할 수 없습니다."), Core.Utility.Nls.Str("판매"), null);
                return;
            }
        }

        G.ActiveSceneObject.StartCoroutine(ProcessStartSell(targetItemIds, completeAction));
    }

    /// <summary>
    /// The sale is stopped if either warning dialog is closed with anything other than Ok.
    /// </summary>
    static IEnumerator ProcessStartSell(List<int> targetItemIds, Action completeAction)
    {
        // Both totals are summed from each item's descriptor and shown in both dialogs, e.g. items
        // worth 100 gold and 1 medal plus 250 gold and 0 medals show 350 gold and 1 medal.
        int totalGold = 0;
        int totalMedal = 0;

        foreach (int itemId in targetItemIds)
        {
            var item = G.Uc.GetItem(itemId);
            var charDesc = item.GetDescriptor();
            totalGold += charDesc.SellGold;
            totalMedal += charDesc.SellMedal;
        }

        // The first warning lists only items with PowerLevel above zero.
        var powerCharsToBeSold = targetItemIds.Where((i) => G.Uc.GetItem(i).PowerLevel > 0).ToList();
        if (powerCharsToBeSold.Any())
        {
            var dlgPower = CharacterMessageDialog.Show(new CharacterMessageDialog.Argument
            {
                WarningMessage = Core.Utility.Nls.Str("판매한 캐릭터는 사라집니다."),
                Message = Core.Utility.Nls.Str("판매 캐릭터에 공격력 강화 캐릭터가 포함되어 있습니다.")
                + "\n"
                + Core.Utility.Nls.Str("정말 판매하시겠습니까?"),
                Caption = Core.Utility.Nls.Str("판매 경고"),
                GoldCostName = Core.Utility.Nls.Str("획득할 골드"),
                GoldCost = totalGold,
                MedalCostName = Core.Utility.Nls.Str("획득할 메달"),
                MedalCost = totalMedal,
                ItemIds = powerCharsToBeSold
            });

            yield return G.ActiveSceneObject.StartCoroutine(dlgPower.WaitForHide());

            UiMessageBox.QuestionResult result = (UiMessageBox.QuestionResult)dlgPower.ReturnValue;
            if (result != UiMessageBox.QuestionResult.Ok)
            {
                yield break;
            }

        }

        // The second warning covers grade 3 or higher and material characters. An item can match
        // both filters, in which case it appears in both dialogs.
        var charsToBeSold = targetItemIds.Where((i) => {
            var d = G.Uc.GetItem(i).GetDescriptor();
            return d.Grade >= 3 || d.IsMaterial;
        }).ToList();
        if (charsToBeSold.Any())
        {
            var dlg = CharacterMessageDialog.Show(new CharacterMessageDialog.Argument
            {
                WarningMessage = Nls.Str("판매한 캐릭터는 사라집니다."),
                Message = Nls.Str("3성 이상 혹은 재료 캐릭터가 포함되어 있습니다.")
                + "\n"
                + Nls.Str("정말 판매하시겠습니까?"),
                Caption = Nls.Str("판매 경고"),
                GoldCostName = Nls.Str("획득할 골드"),
                GoldCost = totalGold,
                MedalCostName = Nls.Str("획득할 메달"),
                MedalCost = totalMedal,
                ItemIds = charsToBeSold
            });

            yield return G.ActiveSceneObject.StartCoroutine(dlg.WaitForHide());

            UiMessageBox.QuestionResult result = (UiMessageBox.QuestionResult)dlg.ReturnValue;

            if (result != UiMessageBox.QuestionResult.Ok)
            {
                yield break;
            }
        }

        // The sale coroutine is started, not yielded, so this coroutine ends while the sale goes
        // on independently.
        G.ActiveSceneObject.StartCoroutine(ProcessSell(targetItemIds, completeAction));
    }

    static IEnumerator ProcessSell(List<int> targetItemIds, Action completeAction)
    {
        // Offline, completeAction runs without any request being sent.
        if(G.Comm == null)
        {
            if (completeAction != null)
                completeAction();
            yield break;
        }

        // Built in the same order as targetItemIds, so targetCharacterIds[i] belongs to
        // targetItemIds[i] in the logging loop below.
        var targetCharacterIds = targetItemIds.Select(id => G.Uc.GetItem(id).CharacterId).ToList();

        Communicator.Call call = new Communicator.Call(new PqSellItem { TargetItemIds = targetItemIds });
        yield return G.ActiveSceneObject.StartCoroutine(G.ChannelSend(call, SendOption.Normal));

        if (call.Reply.Code >= 0)
        {
            PrSellItem pr = (PrSellItem)call.Reply.Message;

            if (G.Config.Sound)
                AudioController.Play("CharacterSell");

            // The result box appears only when pr.Gold is above zero, and medals are reported in
            // that same box.
            if (pr.Gold > 0)
                UiMessageBox.ShowMessageBox(Core.Utility.Nls.Format("{0} 골드를 획득했습니다.", pr.Gold) + "\n"
                    + Core.Utility.Nls.Format("{0} 메달을 획득했습니다.", pr.Medal), Core.Utility.Nls.Str("판매 결과"), null);
            // Names of unsold items are looked up again through G.Uc and joined with ", ". The
            // coroutine waits for this box to close before it logs and calls completeAction.
            if (pr.UnsoldItemIds != null && pr.UnsoldItemIds.Any())
            {
                var itemDesc = string.Join(", ", pr.UnsoldItemIds.Select(x => G.Uc.GetItem(x).Character.Name).ToArray());
                var dlg = UiMessageBox.ShowMessageBox(Core.Utility.Nls.Format("골드 또는 메달이 가득 차 {0}을 판매할 수 없습니다", itemDesc), Core.Utility.Nls.Str("판매 결과"), null);
                yield return G.ActiveSceneObject.StartCoroutine(dlg.WaitForHide());
            }

            // One Sell event is logged per item that the reply did not list as unsold.
            for (int i = 0; i < targetItemIds.Count; i++)
            {
                if (pr.UnsoldItemIds != null && pr.UnsoldItemIds.Contains(targetItemIds[i]))
                    continue;
                G.ActivityLogger.LogEvent("Character", "Sell", null, targetCharacterIds[i]);
            }

            if (completeAction != null)
                completeAction();
        }
    }

    /// <summary>
    /// targetItemId is sent as the SoulStoneId. On success completeAction runs first, then the
    /// crafted character is logged, notices are shown and the CharacterAcquired cut scene is
    /// awaited. Offline, or on failure, completeAction is not called.
    /// </summary>
    public static IEnumerator ProcessCraft(int targetItemId, Action completeAction)
    {
        if (G.Comm == null)
            yield break;

        Communicator.Call call = new Communicator.Call(new PqCraftingSoulStone { SoulStoneId = targetItemId });
        yield return G.ActiveSceneObject.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
        if (call.Reply.Code >= 0)
        {
            var pr = (PrCraftingSoulStone)call.Reply.Message;

            if (completeAction != null)
                completeAction();

            G.ActivityLogger.LogEvent("Character", "Craft", null, pr.Character.Value);

            G.UiNoticeManager.ShowNotice();
            // The cut scene runs on G.ApplicationComponent rather than the active scene object.
            // New is true when the crafted character is in G.GetNewlyCollectedCardList.
            yield return G.ApplicationComponent.StartCoroutine(G.CutSceneManager.ProcessPlayCutScene(new CutSceneArgument
                {
                    Id = "CharacterAcquired",
                    Data = new CutSceneCharacterAcquired.Argument
                    {
                        CharacterId = pr.Character.Value,
                        PowerLevel = 0,
                        New = G.GetNewlyCollectedCardList().Contains(pr.Character.Value),
                    }
                }));
        }
    }
}
