/*
 * Runs the opening tutorial as one coroutine that leads the user from the lobby, through the world
 * map and the region dialog, to the adventure team screen. `StartTutorial` stores the tutor and
 * the first region, then waits for the lobby page and a one-second black screen before awaiting
 * four sequences in a fixed order. Each sequence assumes the screen left by the previous one. Each
 * sequence shows guide messages through the tutor's toolkit, then waits for a highlighted button
 * to be pressed or for a page or dialog to appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

using Core.Utility;

public class TutorialTutor_Main_Start : TutorialTutor_Main_Base
{
    /// <summary>
    /// Set only in `StartTutorial` and read by every sequence, so no sequence can run on its own
    /// before `StartTutorial` has stored it.
    /// </summary>
    private TutorialTutor_Main _tutorMain;

    /// <summary>
    /// Looked up once from the region table by the fixed first-region id; only `Sequence_World`
    /// uses it, for the region name in its message.
    /// </summary>
    private Region _firstRegion;

    public override IEnumerator StartTutorial(TutorialTutor_Main tutorMain)
    {
        _tutorMain = tutorMain;
        _firstRegion = Region.Table[EidTable.Region.FirstRegion];

        // The lobby page must be showing, and then the black screen must finish, before the first
        // message is shown.
        yield return StartCoroutine(tutorMain.WaitForPageChange("Lobby"));
        yield return StartCoroutine(tutorMain.WaitForBlackScreen(1.0f));

        _logger.Info("StartSequence: Sequence_Lobby");
        yield return StartCoroutine(Sequence_Lobby());
        
        _logger.Info("StartSequence: Sequence_World");
        yield return StartCoroutine(Sequence_World());

        _logger.Info("StartSequence: Sequence_Region");
        yield return StartCoroutine(Sequence_Region());

        _logger.Info("StartSequence: Sequence_AdeventureTeam");
        yield return StartCoroutine(Sequence_AdeventureTeam());
    }

    private IEnumerator Sequence_Lobby()
    {
        // 안녕하세요
        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(
            new Vector2(0.0f, 0.0f),
            Nls.Format("{0} 님, 반가워요!", "[+tk]" + G.Uc.User.Name + "[-]") +
            "\n" +
            Nls.Str("저는 초보 모험가의 안내를 맡은 물냥이라고 합니다.") +
            "\n" +
            Nls.Str("일단 [+tk]모험[-]을 떠나는 방법을 알려드리겠습니다."),
            true));

        // Tells the user to press the adventure-ready button; the wait below treats that press as
        // the step's end, once it leads to the `Adventure_World` page.
        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(
            Nls.Str("먼저 [+tk]모험 준비[-] 버튼을 터치해 볼까요?"),
            false));
            
        // 모험 준비 버튼을 누르세요
        yield return StartCoroutine(_tutorMain.WaitForPageGotoButtonClick(
            "Adventure_World",
            "AdventureReadyButton",
            1.75f,
            TutorialIndicator.Type.Upper));
    }

    /// <summary>
    /// The map scene is reached through the `AdventureWorld` anchor, and the first region is
    /// preselected before any message appears.
    /// </summary>
    private IEnumerator Sequence_World()
    {
        TutorialAnchor anchorObject = _tutorMain.GetTutorialAnchor("AdventureWorld");
        MainScene_Adventure_World adventureWorldScene = anchorObject.GetComponent<MainScene_Adventure_World>();

        adventureWorldScene.Tutorial_SelectFirstRegion();
        // Dragging stays off until the region dialog appears, so the map cannot move away from the
        // veil hole measured below.
        adventureWorldScene.SetDragEnable(false);

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(
            Vector2.zero,
            Nls.Str("세계 지도가 나왔네요[-]!") +
            "\n" +
            Nls.Str("여기서 모험할 지역을 고를 수 있어요."),
            true));

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(
            new Vector2(60f, 150f),
            Nls.Format("우리의 모험은 바로 이곳, {0}에서 시작합니다.", "[+tk]" + _firstRegion.Name + "[-]") +
            "\n" +
            Nls.Str("화살표가 가리키는 부분을 터치해 보세요."),
            false));

        WorldMapRegion regionButton = adventureWorldScene.Tutorial_GetFirstWorldMapRegion();
        Rect regionButtonRect = _tutorMain.Toolkit.GetWidgetRect(regionButton.gameObject);
        // The measured width is kept, but the hole height is forced to 240 whatever the widget's
        // own height is.
        regionButtonRect.height = 240;

        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil(
            regionButtonRect,
            TutorialVeil.HoleType.Rect,
            TutorialIndicator.Type.Upper,
            true));

        yield return StartCoroutine(_tutorMain.Toolkit.WaitForTargetButtonClicked(
            regionButton.Accessor.RegionButton,
            regionButton.gameObject));

        // Dragging comes back only once the modal dialog is showing; until then the map stays
        // locked.
        yield return StartCoroutine(_tutorMain.Toolkit.WaitForModalDialogShow());
        adventureWorldScene.SetDragEnable(true);
    }

    private IEnumerator Sequence_Region()
    {
        // The world-map veil is left over from the previous sequence, so it is hidden before the
        // region messages appear.
        _tutorMain.Toolkit.Veil.Hide(0.2f, null);

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(
            new Vector2(-105f, -253f),
            Nls.Str("지역을 선택하면 이렇게 다양한 [+tk]스테이지[-]들을 볼 수 있어요."),
            true));

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(
                    Nls.Str("그럼 첫 번째 스테이지부터 시작해 볼까요?") +
                    "\n" +
                    Nls.Str("화살표가 가리키고 있는 부분을 터치해 보세요."),
                    false));

        NormalRegionDialog normalRegionDialog = _tutorMain.GetTutorialAnchor("NormalRegionDialog").GetComponent<NormalRegionDialog>();

        // Item 0 of the scroll view is the first stage slot, so the dialog must already hold at
        // least one slot.
        GameObject slot = normalRegionDialog.RegionScrollView.Slots.GetItemGameObject(0);
        UIButton entranceButton = slot.GetComponent<StageSlotTemplate>().StartButton;

        // Not awaited: the veil runs alongside, and the step ends only when the page changes to
        // `Adventure_Team`, which the button press is expected to cause.
        StartCoroutine(_tutorMain.Toolkit.StartVeil_Button(entranceButton.gameObject, TutorialVeil.HoleType.Rect, TutorialIndicator.Type.Upper));

        yield return StartCoroutine(_tutorMain.WaitForPageChange("Adventure_Team"));
    }

    private IEnumerator Sequence_AdeventureTeam()
    {        
        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(
            new Vector2(0f, -253f),
            Nls.Str("모험을 준비하는 화면입니다.") +
            "\n" +
            Nls.Str("모험에 참여할 [+tk]캐릭터[-]를 [+tk]선택[-]할 수 있고 그 밖에 모험과 관련된 다양한 정보를 확인할 수 있어요."),
            true));

        // `First()` throws when the user has no friends, so this step requires at least one friend
        // entry; the digest of that first friend supplies the name in the next message.
        UserDigestData digestData = G.UserDigestCache.Get(G.Uc.Friends.First().Key);

        yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(
            Nls.Str("친구와 함께하면 모험이 더 즐거워 진답니다.") +
                    "\n" +
                    Nls.Format("{0}를 선택해 보세요.", digestData.Name),
            false));

        MainScene_Adventure_Team advantureTeam = _tutorMain.GetTutorialAnchor("AdventureTeam").GetComponent<MainScene_Adventure_Team>();

        TeamCoplayFrame teamCoplayFrame = advantureTeam.NormalView.TeamCoplayFrame;
        // Highlights the slot right after the NPC's slot; if `GetNpcIndex` returns 2, the slot at
        // index 3 is used.
        int index = teamCoplayFrame.GetNpcIndex() + 1;
        TeamCoplaySlotAccessor slot = teamCoplayFrame.Slots.GetItemGameObject(index).GetComponent<TeamCoplaySlotAccessor>();

        UIButton friendSelectButton = slot.SelectButton;

        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil_Button(friendSelectButton.gameObject, TutorialVeil.HoleType.Rect, TutorialIndicator.Type.Upper));

        yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(
            new Vector2(-100f, -80f),
            Nls.Str("이제 모험을 떠날 준비가 끝났네요.") +
            "\n" +
            Nls.Str("[+tk]모험시작[-] 버튼을 눌러 모험 출발!!"),
            false));

        // The tutorial's last step: the coroutine ends once the user presses the start button
        // behind this veil.
        yield return StartCoroutine(_tutorMain.Toolkit.StartVeil_Button(advantureTeam.StartButton.gameObject, TutorialVeil.HoleType.Rect, TutorialIndicator.Type.Upper));
    }
}
