/*
 * Shows the friend-raid tutorial as one sequence on the friend-raid list page. It switches to tab
 * 1, explains the content under a black veil and points at the first raid slot in the list. It
 * then waits until the player presses that slot's enter button, which opens the
 * FriendRaid_Entrance page, and ends with two more messages and a compliment splash. The list's
 * scrolling is turned off while the slot is highlighted so the veil stays over it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class TutorialTutor_Main_FriendRaid : TutorialTutor_Main_Base
{
    private TutorialTutor_Main _tutorMain;

    #region 튜토리얼
    public override IEnumerator StartTutorial(TutorialTutor_Main tutorMain)
    {
        _tutorMain = tutorMain;

        _logger.Info("StartSequence: Sequence_ShowFriendRaid");
        yield return StartCoroutine(Sequence_ShowFriendRaid());




    }

    #endregion

    #region 시퀀스

    IEnumerator Sequence_ShowFriendRaid()
    {
        _tutorMain.Toolkit.HideMessage();
        // Clears any veil left by an earlier step before the black veil is drawn.
        _tutorMain.Toolkit.Veil.Veil.Clear();

        // 절친 레이드로 이동
        G.ActivePageNavigator.CurrentPageItem.GetComponent<MainScene_FriendRaid_List>().TabController.SelectTab(1); // 1번 탭이 절친 레이드

        // 검은 베일을 깜.
        yield return StartCoroutine(_tutorMain.Toolkit.StartVeilBlack());

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(0, -150),
            Nls.Str("[+tk]절친레이드[-]는 절친과 함께 [+tk]거대보스[-]를 잡는 컨텐츠에요."), true));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("이 곳에서 발견한 [+tk]레이드[-]를 한눈에 볼 수 있답니다."), true));

        // 레이드 목록 아이템 GET
        var friendRaidSlots = _tutorMain.GetTutorialAnchor("FriendRaidSlots");
        // Dragging is disabled so the highlighted slot cannot scroll away from the veil hole and
        // indicator.
        friendRaidSlots.GetComponent<UIScrollVirtualView>().IsDragable = false;

        // Takes the first FriendRaidListSlotAccessor found under the list; the later steps depend
        // on it existing.
        var friendRaidSlotAccessor = friendRaidSlots.GetComponentInChildren<FriendRaidListSlotAccessor>();


        // A plain Rect hole, unlike the clickable holes used elsewhere, is opened while the
        // following message is read.
        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil(friendRaidSlotAccessor.gameObject, TutorialVeil.HoleType.Rect, 1.0f,
                TutorialIndicator.Type.Upper));


        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("여기까지 오시느라 고생하셨을 테니.. 냥냥이가 선물로 레이드를 넣어드릴게요") + '\n' +
                                                      Nls.Str("자! 어서 들어가보죠!"), true));
        _tutorMain.Toolkit.HideMessage();
        var enterButton = friendRaidSlotAccessor.EnterButton;

        // Blocks until the enter button on that slot has taken the player to the
        // FriendRaid_Entrance page.
        yield return StartCoroutine(_tutorMain.WaitForPageGotoButtonClick("FriendRaid_Entrance", enterButton.gameObject,
                        TutorialIndicator.Type.Upper));

        // Dragging is restored once the list page has been left.
        friendRaidSlots.GetComponent<UIScrollVirtualView>().IsDragable = true;

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(0, 0),
                    Nls.Str("여기에서 레이드 정보를 확인하세요.") + "\n" + Nls.Str("[+tk]토벌 보상[-]도 확인할 수 있답니다."), true));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("자 그럼 [+tk]레이드 토벌[-]을 시작해 볼까요?"), true));

        _tutorMain.Toolkit.HideMessage();

        _tutorMain.Toolkit.SplashCompliment();
    }


    #endregion
}
