/*
 * Runs one simple tutorial as a chain of coroutines that StartTutorial drives from start to end.
 * It first clears any open message box and the black screen, then picks the next tutorial sequence
 * id from the user's max stage and tutorial flags. It looks up the tutorial talk whose first
 * parameter is that sequence's stage, plays the talk, runs a guide chosen per sequence and finally
 * reports tutorial progress. The fields are set once in StartTutorial and read by every later
 * step, so the private sequences only work when called from it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using Core;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using TemplateTable;
using UnityEngine;

/// <summary>
/// Most guides follow one pattern: ShowMoveQuestionDialog offers a move to a page, and the rest of
/// the guide runs only if CurrentPageName shows the player actually arrived there.
/// </summary>
public class TutorialTutor_Main_SimpleTutorial : TutorialTutor_Main_Base
{
    /// <summary>
    /// Set at the start of StartTutorial; every helper reaches the toolkit, veil and page waits
    /// through it.
    /// </summary>
    private TutorialTutor_Main _tutorMain;
    /// <summary>
    /// May stay null when no tutorial talk matches the stage; Sequence_Talk then shows nothing.
    /// </summary>
    private TalkSequence _talk;
    private TutorialSequenceId _tutorial;
    
    /// <summary>
    /// Order matters: the talk and sequence id must be resolved before Sequence_Talk,
    /// Sequence_TutorialGuide and Sequence_EndTutorial read them.
    /// </summary>
    public override IEnumerator StartTutorial(TutorialTutor_Main tutorMain)
    {
        _tutorMain = tutorMain;
        yield return new WaitForSeconds(1f);

        // 메시지 박스가 보여지고 있는 경우 버튼이 클릭될 때 까지 대기함
        TutorialAnchor messageSimpleBox = _tutorMain.GetTutorialAnchor("MessageSimpleBox");
        if (messageSimpleBox != null)
        {
            // First() throws if the box has no buttons; the first button is the one the player
            // must press.
            var okButton = messageSimpleBox.GetComponent<UiMessageBox>().Buttons.First();
            yield return StartCoroutine(_tutorMain.Toolkit.WaitForTargetButtonClicked(okButton));
        }
        
        // 블랙 스크린을 페이드 아웃으로 끌 때 까지 기다림 
        yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

        // Chooses the sequence from stored user data, so the same progress always leads to the
        // same tutorial.
        _tutorial = TutorialSequenceManager.GetNextTutorialSequenceId(G.Uc.User.MaxStage, G.Uc.User.Tutorial);

        // The dictionary indexer throws if the chosen sequence has no stage entry in
        // TutorialStages.
        int stageId = TutorialSequenceManager.TutorialStages[_tutorial];
        // Matches on Parameters[0] only; when several talks share the stage id, the first one in
        // table order wins.
        _talk = TalkSequence.Table.Values.FirstOrDefault(t => t.AppearTime == TalkSequence.TalkSequenceAppearTime.Tutorial && t.Parameters != null && t.Parameters[0] == stageId);
        
        _logger.Info("StartSequence: Sequence_Talk");
        yield return StartCoroutine(Sequence_Talk());
        
        // Removes the veil so the guide that follows can show its own dialogs.
        _tutorMain.Toolkit.HideVeil();

        _logger.Info("StartSequence: Sequence_TutorialGuide");
        yield return StartCoroutine(Sequence_TutorialGuide());
        
        _logger.Info("StartSequence: Sequence_EndTutorial");
        yield return StartCoroutine(Sequence_EndTutorial());
    }
    
    /// <summary>
    /// Waits until the talk box is hidden, so the guide never starts while the talk is still on
    /// screen.
    /// </summary>
    private IEnumerator Sequence_Talk()
    {
        if (_talk != null)
        {
            yield return StartCoroutine(TalkBox.ShowTalkBox(_talk.Id).WaitForHide());
        }
    }
    
    /// <summary>
    /// Stage and RegionBoss add no guide, and any sequence id without a case falls through with
    /// nothing shown.
    /// </summary>
    private IEnumerator Sequence_TutorialGuide()
    {
        switch (_tutorial)
        {
            case TutorialSequenceId.Stage:
                break;
            case TutorialSequenceId.RegionBoss:
                break;
            case TutorialSequenceId.AddGroup:
                _logger.Info("StartSequence: Sequence_AddGroup");
                yield return StartCoroutine(Sequence_AddGroup());
                break;
            case TutorialSequenceId.Guild:
                _logger.Info("StartSequence: Sequence_Guild");
                yield return StartCoroutine(Sequence_Guild());
                break;
            case TutorialSequenceId.RaiseAndSell:
                _logger.Info("StartSequence: Sequence_RaiseAndSell");
                yield return StartCoroutine(Sequence_RaiseAndSell());
                break;
            case TutorialSequenceId.Tank:
                _logger.Info("StartSequence: Sequence_Tank");
                yield return StartCoroutine(Sequence_Tank());
                break;
            case TutorialSequenceId.FriendRaid:
                yield return StartCoroutine(EncounterTutorialFriendRaid());
                // The raid instance is created first, so the list page already holds it if the
                // player agrees to move.
                yield return StartCoroutine(ShowMoveQuestionDialog(Nls.Str("절친레이드로 이동하시겠습니까?"), Nls.Str("절친레이드"), "FriendRaid_List"));
                // Runs the nested friend raid tutorial only when the move was accepted; otherwise
                // the case ends here.
                if (G.ActivePageNavigator.CurrentPageName == "FriendRaid_List")
                {     
                    _tutorMain.Toolkit.Veil.gameObject.SetActive(true);
                    // The nested tutorial lives as a temporary component on this object and is
                    // destroyed once its coroutine has finished, with the veil shown around it.
                    TutorialTutor_Main_FriendRaid sequence = gameObject.AddComponent<TutorialTutor_Main_FriendRaid>();
                    _logger.InfoFormat("{0}.StartTutorial", sequence.GetType().Name);
                    yield return StartCoroutine(sequence.StartTutorial(_tutorMain));
                    Destroy(sequence);
                    _tutorMain.Toolkit.Veil.gameObject.SetActive(false);
                }
                break;
            case TutorialSequenceId.SoulStone:
                _logger.Info("StartSequence: Sequence_SoulStone");
                yield return StartCoroutine(Sequence_SoulStone());
                break;
            case TutorialSequenceId.Transcend:
                _logger.Info("StartSequence: Sequence_Transcend");
                yield return StartCoroutine(Sequence_Transcend());
                break;
            case TutorialSequenceId.Horde:
                // Horde and Endless only offer the move, with no explanation afterwards.
                yield return StartCoroutine(ShowMoveQuestionDialog(Nls.Str("도전의 땅에 도전해 보시겠습니까?"), Nls.Str("도전의 땅"), "Adventure_Horde"));
                break;
            case TutorialSequenceId.Endless:
                yield return StartCoroutine(ShowMoveQuestionDialog(Nls.Str("그랑프리에 도전해 보시겠습니까?"), Nls.Str("그랑프리"), "Adventure_Endless"));
                break;
            case TutorialSequenceId.Awaken:
                _logger.Info("StartSequence: Sequence_Awaken");
                yield return StartCoroutine(Sequence_Awaken());
                break;
        }
    }
    
    /// <summary>
    /// Adds the last item to the team, then blocks until the player presses the notice's first
    /// button before releasing the toolkit.
    /// </summary>
    private IEnumerator Sequence_AddGroup()
    {
        yield return StartCoroutine(_tutorMain.AddLastItemToTeam(null));
        
        var dlg = UiMessageBox.ShowMessageBox(Nls.Str("절친들이 추가되었습니다.") + "\n\n" + Nls.Str("[+tk]로비의 절친 메뉴[-]에서 확인하세요!"), Nls.Str("알림"));
        var msgBox = (UiMessageBox)dlg.Dialog;
        yield return StartCoroutine(_tutorMain.Toolkit.WaitForTargetButtonClicked(msgBox.Buttons[0]));
        yield return StartCoroutine(dlg.WaitForHide());

        yield return StartCoroutine(_tutorMain.Toolkit.Release());
    }
    
    /// <summary>
    /// Opens the character page on tab 1, explains enhancing and selling there, then lets the
    /// player choose to keep going or try it.
    /// </summary>
    private IEnumerator Sequence_RaiseAndSell()
    {
        yield return StartCoroutine(ShowMoveQuestionDialog(Nls.Str("캐릭터 관리 화면으로 이동하여 [+tk]강화[-]와 [+tk]판매[-]를 해볼까요?"), Nls.Str("캐릭터 관리"), "Character", new MainScene_Character.Argument { TabIndex = 1 }));

        if (G.ActivePageNavigator.CurrentPageName == "Character")
        {
            yield return StartCoroutine(ShowMessage(Nls.Str("[+tk]강화[-]와 [+tk]판매[-]를 이용할 수 있게 되었어요.") + "\n" + Nls.Str("[+tk]강화[-]에서는 캐릭터를 먹여 강화대상을 레벨업시킬 수 있구요~")));
            yield return StartCoroutine(ShowMessage(Nls.Str("[+tk]판매[-]에서는 남은 캐릭터를 판매하여 [+tk]골드[-]와 [+tk]메달[-]을 획득할 수 있습니다.")));   
        }
        
        // Release and LockPage(string.Empty) run even if the player declined the move, replacing
        // the page name locked by ShowMoveQuestionDialog.
        yield return StartCoroutine(_tutorMain.Toolkit.Release());
        G.ActivePageNavigator.LockPage(string.Empty);

        // Checked again after the release, because the question below only makes sense on the
        // character page.
        if (G.ActivePageNavigator.CurrentPageName == "Character")
        {
            var dlg = UiMessageBox.ShowQuestionBox(Nls.Str("강화를 통해 캐릭터를 더 강하게 만들고, 판매를 통해 골드와 메달을 획득해 보세요!") + "\n" +
                                                   Nls.Str("강화와 판매를 직접 해보시겠습니까?"), Nls.Str("캐릭터 관리"));
            var msgBox = (UiMessageBox)dlg.Dialog;
            // Both buttons are relabelled after the box is created, since ShowQuestionBox takes
            // only the text and caption here.
            msgBox.Buttons[0].GetComponentInChildren<UILabel>().text = Nls.Str("모험 계속하기");
            msgBox.Buttons[1].GetComponentInChildren<UILabel>().text = Nls.Str("직접 해보기");
            yield return StartCoroutine(dlg.WaitForHide());

            // A No result leads to the back button guide for this page; any other result simply
            // ends the guide.
            if ((UiMessageBox.QuestionResult)dlg.ReturnValue == UiMessageBox.QuestionResult.No)
                yield return StartCoroutine(_tutorMain.Toolkit.ShowBackButtonGuide("Character"));
        }
    }
        
    /// <summary>
    /// Same flow as Sequence_RaiseAndSell but for the tank page: two veiled messages, release, lock
    /// change, then the optional try-it question.
    /// </summary>
    private IEnumerator Sequence_Tank()
    {
        yield return StartCoroutine(ShowMoveQuestionDialog(Nls.Str("전차 관리 화면으로 이동하시겠습니까?"), Nls.Str("전차 관리"), "Tank"));

        if (G.ActivePageNavigator.CurrentPageName == "Tank")
        {
            yield return StartCoroutine(ShowMessage(Nls.Str("이 곳에서 전차를 [+tk]강화[-]해 성능을 향상시킬 수 있고, 새 전차도 [+tk]구매[-] 할 수 있어요!") + "\n" + Nls.Str("전차 [+tk]강화[-]에는 [+tk]메달[-]이 필요해요!")));
            yield return StartCoroutine(ShowMessage(Nls.Str("메달은 [+tk]절친레이드[-] 등을 통해서 획득 할 수 있답니다.") + "\n" + Nls.Str("전차는 유저레벨에 따라 무료 획득 가능하지만, 언제든지 메달로도 구매 가능하답니다.")));
        }
        
        yield return StartCoroutine(_tutorMain.Toolkit.Release());
        G.ActivePageNavigator.LockPage(string.Empty);
        
        if (G.ActivePageNavigator.CurrentPageName == "Tank")
        {
            var dlg = UiMessageBox.ShowQuestionBox(Nls.Str("전차강화를 통해 더 어려운 스테이지를 공략해 보세요!") + "\n" +
                                                   Nls.Str("전차강화를 직접 해보시겠습니까?"), Nls.Str("전차 관리"));
            var msgBox = (UiMessageBox)dlg.Dialog;
            msgBox.Buttons[0].GetComponentInChildren<UILabel>().text = Nls.Str("모험 계속하기");
            msgBox.Buttons[1].GetComponentInChildren<UILabel>().text = Nls.Str("직접 해보기");
            yield return StartCoroutine(dlg.WaitForHide());

            if ((UiMessageBox.QuestionResult)dlg.ReturnValue == UiMessageBox.QuestionResult.No)
                yield return StartCoroutine(_tutorMain.Toolkit.ShowBackButtonGuide("Tank"));
        }
    }

    /// <summary>
    /// The guild guide shows no veiled messages; it only asks whether to look around once the
    /// player reaches the guild page.
    /// </summary>
    private IEnumerator Sequence_Guild()
    {
        yield return StartCoroutine(ShowMoveQuestionDialog(Nls.Str("길드에 가입하면 더 많은 친구들과 게임을 진행할 수 있습니다.") + "\n" + Nls.Str("지금 길드 창을 확인하러 가볼까요?"), Nls.Str("길드"), "Guild"));
        
        if (G.ActivePageNavigator.CurrentPageName == "Guild")
        {
            var dlg = UiMessageBox.ShowQuestionBox(Nls.Str("길드 메뉴를 둘러 보시겠습니까?"), Nls.Str("길드"));
            var msgBox = (UiMessageBox)dlg.Dialog;
            msgBox.Buttons[0].GetComponentInChildren<UILabel>().text = Nls.Str("모험 계속하기");
            msgBox.Buttons[1].GetComponentInChildren<UILabel>().text = Nls.Str("직접 해보기");
            yield return StartCoroutine(dlg.WaitForHide());

            if ((UiMessageBox.QuestionResult)dlg.ReturnValue == UiMessageBox.QuestionResult.No)
                yield return StartCoroutine(_tutorMain.Toolkit.ShowBackButtonGuide("Guild"));
        }
    }

    /// <summary>
    /// Opens the character page on tab 6 and inlines ShowMessage, adding HideMessage before the
    /// veil is turned off and the question box appears.
    /// </summary>
    private IEnumerator Sequence_SoulStone()
    {
        yield return StartCoroutine(ShowMoveQuestionDialog(Nls.Str("캐릭터 관리 메뉴로 이동하여 [+tk]소환석[-] 시스템을 살펴볼까요?"), Nls.Str("캐릭터 관리"), "Character", new MainScene_Character.Argument { TabIndex = 6 }));
        
        if (G.ActivePageNavigator.CurrentPageName == "Character")
        {
            _tutorMain.Toolkit.Veil.gameObject.SetActive(true);
            yield return StartCoroutine(_tutorMain.Toolkit.StartVeilBlack());
            yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(0, 0f), Nls.Str("이 곳에서 스테이지에서 획득한 [+tk]소환석[-]들을 확인할 수 있어요.") + "\n" + Nls.Str("일정 수량 모은 [+tk]소환석[-]은 [+tk]캐릭터로 합성[-]도 할 수 있답니다!"), true));
            _tutorMain.Toolkit.HideMessage();
            _tutorMain.Toolkit.Veil.gameObject.SetActive(false);
            
            var dlg = UiMessageBox.ShowQuestionBox(Nls.Str("소환석 메뉴를 둘러 보시겠습니까?"), Nls.Str("캐릭터 관리"));
            var msgBox = (UiMessageBox)dlg.Dialog;
            msgBox.Buttons[0].GetComponentInChildren<UILabel>().text = Nls.Str("모험 계속하기");
            msgBox.Buttons[1].GetComponentInChildren<UILabel>().text = Nls.Str("직접 해보기");
            yield return StartCoroutine(dlg.WaitForHide());

            if ((UiMessageBox.QuestionResult)dlg.ReturnValue == UiMessageBox.QuestionResult.No)
                yield return StartCoroutine(_tutorMain.Toolkit.ShowBackButtonGuide("Character"));
        }
    }    
    
    /// <summary>
    /// Opens the character page on tab 5 and goes straight to the try-it question.
    /// </summary>
    private IEnumerator Sequence_Awaken()
    {
        yield return StartCoroutine(ShowMoveQuestionDialog(Nls.Str("캐릭터 관리로 이동하여 각성 시스템을 살펴볼까요?"), Nls.Str("캐릭터 관리"), "Character", new MainScene_Character.Argument { TabIndex = 5 }));
        
        if (G.ActivePageNavigator.CurrentPageName == "Character")
        {
            var dlg = UiMessageBox.ShowQuestionBox(Nls.Str("각성을 직접 해보시겠습니까?"), Nls.Str("캐릭터 관리"));
            var msgBox = (UiMessageBox)dlg.Dialog;
            msgBox.Buttons[0].GetComponentInChildren<UILabel>().text = Nls.Str("모험 계속하기");
            msgBox.Buttons[1].GetComponentInChildren<UILabel>().text = Nls.Str("직접 해보기");
            yield return StartCoroutine(dlg.WaitForHide());

            if ((UiMessageBox.QuestionResult)dlg.ReturnValue == UiMessageBox.QuestionResult.No)
                yield return StartCoroutine(_tutorMain.Toolkit.ShowBackButtonGuide("Character"));
        }
    }

    /// <summary>
    /// Same as Sequence_Awaken but opens tab 4.
    /// </summary>
    private IEnumerator Sequence_Transcend()
    {
        yield return StartCoroutine(ShowMoveQuestionDialog(Nls.Str("캐릭터 관리 메뉴로 이동하여 캐릭터 초월을 살펴볼까요?"), Nls.Str("캐릭터 관리"), "Character", new MainScene_Character.Argument { TabIndex = 4 }));   
        
        if (G.ActivePageNavigator.CurrentPageName == "Character")
        {
            var dlg = UiMessageBox.ShowQuestionBox(Nls.Str("초월을 직접 해보시겠습니까?"), Nls.Str("캐릭터 관리"));
            var msgBox = (UiMessageBox)dlg.Dialog;
            msgBox.Buttons[0].GetComponentInChildren<UILabel>().text = Nls.Str("모험 계속하기");
            msgBox.Buttons[1].GetComponentInChildren<UILabel>().text = Nls.Str("직접 해보기");
            yield return StartCoroutine(dlg.WaitForHide());

            if ((UiMessageBox.QuestionResult)dlg.ReturnValue == UiMessageBox.QuestionResult.No)
                yield return StartCoroutine(_tutorMain.Toolkit.ShowBackButtonGuide("Character"));
        }
    }
    /// <summary>
    /// Makes sure a tutorial friend raid exists before the raid list page is visited; the
    /// dictionary is created first so both branches can write to it.
    /// </summary>
    private IEnumerator EncounterTutorialFriendRaid()
    {
        if (G.FriendRaidInstances == null)
            G.FriendRaidInstances = new Dictionary<int, FriendRaidData>();

        if (G.Comm != null)
        {
            // With G.Comm present, the raid is created through a request, and the reply's instance
            // replaces any entry with the same id.
            var call = new Communicator.Call(new PqCreateTutorialFriendRaid());
            yield return StartCoroutine(G.ChannelSend(call));
            // If the reply carries no instance, nothing is stored and the tutorial goes on without
            // a raid entry.
            var pr = (PrCreateTutorialFriendRaid)call.Reply.Message;
            if (pr != null && pr.Instance != null)
            {
                G.FriendRaidInstances[pr.Instance.Id] = pr.Instance;
            }
        }
        else
        {
            // Without G.Comm, a local raid with id 1 is built instead: 10000 boss hp, a start one
            // hour before the service clock and a finish one day after it, so it counts as
            // running.
            G.FriendRaidInstances[1] = new FriendRaidData
                {
                    Id = 1,
                    BossHp = 10000,
                    FinderRewardTaken = true,
                    FinderUid = G.Uid,
                    FinisherUid = 0,
                    FinishTime = Clock.ServiceNow.AddDays(1),
                    FriendRaidId = EidTable.FriendRaid.Tutorial,
                    StartTime = Clock.ServiceNow.AddHours(-1),
                };
        }
    }

    /// <summary>
    /// Unlike ShowMoveQuestionDialog, this gives no choice: the player must press the relabelled
    /// first button, and the move always happens.
    /// </summary>
    private IEnumerator ShowMoveDialog(string msg, string caption, string pageName, object parameter = null)
    {
        UiDialogHandle dlg = UiMessageBox.ShowMessageBox(msg, caption);
        UiMessageBox msgBox = (UiMessageBox)dlg.Dialog;
        msgBox.Buttons[0].GetComponentInChildren<UILabel>().text = Nls.Str("이동");
                
        yield return StartCoroutine(_tutorMain.Toolkit.WaitForTargetButtonClicked(msgBox.Buttons[0]));
                
        yield return StartCoroutine(dlg.WaitForHide());
                        
        // The page is locked before GoTo, and the coroutine waits for the page change so callers
        // can read CurrentPageName right after it.
        G.ActivePageNavigator.LockPage(pageName);
        G.ActivePageNavigator.GoTo(pageName, parameter);
        yield return StartCoroutine(_tutorMain.WaitForPageChange(pageName));
    }

    /// <summary>
    /// Offers the move with Yes and No and navigates only on Yes; callers learn the outcome by
    /// checking CurrentPageName afterwards.
    /// </summary>
    private IEnumerator ShowMoveQuestionDialog(string msg, string caption, string pageName, object parameter = null)
    {            
        // Written by the callback; it stays false on No or when the box closes without a Yes
        // result.
        bool yes = false;
        UiDialogHandle dlg = UiMessageBox.ShowQuestionBox(msg, caption,UiMessageBox.QuestionType.YesNo, (result)=> {if (result == UiMessageBox.QuestionResult.Yes) yes = true; } );
        UiMessageBox msgBox = (UiMessageBox)dlg.Dialog;
        msgBox.Buttons[0].GetComponentInChildren<UILabel>().text = Nls.Str("이동");
        
        // The toolkit is released before waiting, so the player can press either button freely.
        yield return StartCoroutine(_tutorMain.Toolkit.Release());

        yield return StartCoroutine(dlg.WaitForHide());
        
        // For example, if the player picks No, yes stays false, no navigation happens and each
        // guide's CurrentPageName check fails, skipping its explanations.
        if (yes)
        {
            G.ActivePageNavigator.LockPage(pageName);
            G.ActivePageNavigator.GoTo(pageName, parameter);
            yield return StartCoroutine(_tutorMain.WaitForPageChange(pageName));
        }
    }

    /// <summary>
    /// Shows one message over a black veil and waits for it; the veil is turned off again
    /// afterwards, but the message is not hidden here.
    /// </summary>
    private IEnumerator ShowMessage(string text)
    {
        _tutorMain.Toolkit.Veil.gameObject.SetActive(true);
        yield return StartCoroutine(_tutorMain.Toolkit.StartVeilBlack());
        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(0, 0f), text, true));
        _tutorMain.Toolkit.Veil.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Reports progress only when G.Comm is present; the FriendRaid case sends nothing here.
    /// </summary>
    private IEnumerator Sequence_EndTutorial()
    {
        switch (_tutorial)
        {
            case TutorialSequenceId.Guild:
                // Guild reports a fixed flag rather than reading the talk's parameters.
                UserTutorial flag = UserTutorial.Tutorial_Guild;
                
                if (G.Comm != null)
                    yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(flag));
                break;
            case TutorialSequenceId.FriendRaid:
                break;
            // Needs a matching talk with at least two parameters: Parameters[0] picked the talk in
            // StartTutorial and Parameters[1] holds the flag reported here.
            default:
                // 현재 튜토리얼 시퀀스 플래그를 획득합니다.
                UserTutorial tutorial = (UserTutorial)_talk.Parameters[1];

                if (G.Comm != null)
                    yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(tutorial));
                break;
        }
    }
}
