/*
 * Runs the main-scene tutorial for a given sequence id and holds the app-review prompts that other
 * code can start. DoTutorialSequence waits until a page is showing, the tutorial toolkit is ready
 * and no cut scene is playing. It then attaches the matching TutorialTutor_Main_Base component and
 * runs its StartTutorial with this tutor, destroys it, and always finishes in EndTutorialSequence.
 * The public Wait/Show helpers are the steps those sequence components call. They share page
 * locking through G.ActivePageNavigator: "#" is set while waiting and while the tutorial runs, and
 * a page name is set only while a WaitForPageChange is pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Holoville.HOTween;

using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

using TemplateTable;
using Core.Utility;


using VeilHoleType = TutorialVeil.HoleType;


public class TutorialTutor_Main : TutorialTutor
{
    #region Tutorial
    /// <summary>
    /// 튜토리얼 시퀀스
    /// </summary>
    protected override IEnumerator DoTutorialSequence(TutorialSequenceId tutorialSequenceId)
    {
        // A sequence cannot start until the navigator has a current page, so this polls once per
        // frame.
        while (G.ActivePageNavigator.CurrentPageItem == null)
        {
            yield return null;
        }

        // Locks navigation with "#" before any veil is drawn; EndTutorialSequence later passes
        // string.Empty instead, and WaitForPageChange switches between "#" and a target page.
        G.ActivePageNavigator.LockPage("#");
        Toolkit.Veil.Veil.Clear();
        yield return StartCoroutine(Toolkit.WaitForTutorialReadyToContinue());

        while (G.CutSceneManager.IsPlayingCutScene)
        {
            yield return null;
        }

        // Veil is cleared above but only initialised after the cut scene ends, so no veil sits
        // over a playing cut scene.
        Toolkit.Veil.Init();

        TutorialTutor_Main_Base sequence = null;
        // Five ids get a dedicated component, thirteen share TutorialTutor_Main_SimpleTutorial,
        // and any other id (e.g. None) leaves sequence null so only EndTutorialSequence runs.
        switch (tutorialSequenceId)
        {
            case TutorialSequenceId.Start:
                sequence = gameObject.AddComponent<TutorialTutor_Main_Start>();
                break;
            case TutorialSequenceId.Team:
                sequence = gameObject.AddComponent<TutorialTutor_Main_Team>();
                break;
            case TutorialSequenceId.Evolve:
                sequence = gameObject.AddComponent<TutorialTutor_Main_Evolve>();
                break;
            case TutorialSequenceId.RubyGacha:
                sequence = gameObject.AddComponent<TutorialTutor_Main_RubyGacha>();
                break;
            case TutorialSequenceId.RaiseAndSell:
                sequence = gameObject.AddComponent<TutorialTutor_Main_Raise>();
                break;
            case TutorialSequenceId.RegionBoss:
            case TutorialSequenceId.AddGroup:
            case TutorialSequenceId.Tank:
            case TutorialSequenceId.Horde:
            case TutorialSequenceId.SpecialStage:
            case TutorialSequenceId.FriendRaid:
            case TutorialSequenceId.SoulStone:
            case TutorialSequenceId.Transcend:
            case TutorialSequenceId.Awaken:
            case TutorialSequenceId.SuperiorStage:
            case TutorialSequenceId.Endless:
            case TutorialSequenceId.EventStage:
            case TutorialSequenceId.Guild:
                sequence = gameObject.AddComponent<TutorialTutor_Main_SimpleTutorial>();
                break;
            default:
                break;
        }

        if (sequence != null)
        {
            _logger.InfoFormat("{0}.StartTutorial", sequence.GetType().Name);
            // Waits for the whole sequence before destroying its component, so the component is
            // gone before EndTutorialSequence resets the state.
            yield return StartCoroutine(sequence.StartTutorial(this));

            Destroy(sequence);
        }

        yield return StartCoroutine(EndTutorialSequence());
    }

    /// <summary>
    /// Shows a dialog, writes the item with the highest key into the first primary-team slot that
    /// holds 0, saves the team through CharacterTaskProcessor, and shows a done dialog. If no slot
    /// holds 0 it skips straight to completeAction. Needs at least one item, since Max on an empty
    /// key set throws.
    /// </summary>
    public IEnumerator AddLastItemToTeam(System.Action completeAction = null)
    {
        var team = G.Uc.Teams[(byte)TeamType.Primary];
        var members = team.Members;
        var newMemberIdx = team.MembersIndexOf(0);
        if( newMemberIdx >= 0 )
        {
            // The veil is switched off while the modal dialogs are up and switched back on after
            // both close.
            Toolkit.Veil.gameObject.SetActive(false);
            var itemKey = G.Uc.Items.Keys.Max();
            var itemName = G.Uc.Items[itemKey].Character.Name;

            var teamDlg = G.UiManager.ShowModalRoot<CharacterMessageDialog>(new CharacterMessageDialog.Argument
            {
                WarningMessage = Nls.Str("캐릭터를 팀에 배치합니다."),
                Message = string.Empty,
                Caption = Nls.Str("팀 배치"),
                ItemIds = new List<int> {itemKey},
                CharacterIds = null,
                ItemMessages = new List<string> { itemName },
                IsOkOnly = true,
            }, UiManager.ShowModalOption.BlackCurtain);

            yield return StartCoroutine(teamDlg.WaitForHide());

            // Re-reads the highest key after the dialog rather than reusing itemKey, then sends
            // the whole modified members list in one team-setting call.
            members[newMemberIdx] = G.Uc.Items.Keys.Max();
            yield return StartCoroutine(CharacterTaskProcessor.ProcessTeamSetting((int)TeamType.Primary, G.Uc.Teams[(byte)TeamType.Primary].Name, members));

            var dlg = G.UiManager.ShowModalRoot<CharacterMessageDialog>(new CharacterMessageDialog.Argument
            {
                WarningMessage = Nls.Str("팀 배치가 완료되었습니다."),
                Message = string.Empty,
                Caption = Nls.Str("팀 배치"),
                ItemIds = new List<int> { itemKey },
                CharacterIds = null,
                ItemMessages = new List<string> {itemName},
                IsOkOnly = true
            }, UiManager.ShowModalOption.BlackCurtain);

            yield return StartCoroutine(dlg.WaitForHide());

            Toolkit.Veil.gameObject.SetActive(true);
            Toolkit.SplashCompliment();
        }

        if (completeAction != null)
        {
            completeAction();
        }
    }

    /// <summary>
    /// Each of the three review triggers is gated the same way: not when the user's Tutorial flags
    /// already include AppReview, and at most once per PlayerPrefs key, so each trigger can show
    /// the prompt once per local preferences store.
    /// </summary>
    public static IEnumerator ProcessAppReviewByRubyGacha(ShopProduct product, IEnumerable<Goods> goods)
    {
        if ((G.Uc.User.Tutorial & UserTutorial.AppReview) != 0) yield break;

        if (product.Type != ShopProductType.Ruby) yield break;

        // Skips only when every good is a character below rarity 5; e.g. goods [rarity 4 char,
        // rarity 5 char] continue. An empty goods list also skips, because All is true on an empty
        // sequence.
        if (goods.All(g => (g.Type == GoodsType.Character && Character.Table[g.Value].Rarity < 5)) == true) yield break;    // 캐릭이 별 4개이하

        var appReviewShowed = (PlayerPrefs.GetInt("AppReviewShowedByRubyGacha", 0) != 0);
        if (appReviewShowed == false)
        {
            // The flag is written and saved before the prompt runs, so an interrupted prompt is
            // not shown again from this trigger.
            PlayerPrefs.SetInt("AppReviewShowedByRubyGacha", 1);
            PlayerPrefs.Save();

            yield return G.ApplicationComponent.StartCoroutine(ProcessAppReview());
        }
    }

    public static IEnumerator ProcessAppReviewByTakePost(UserPost post)
    {
        if ((G.Uc.User.Tutorial & UserTutorial.AppReview) != 0) yield break;

        if (post.SendReason != PostSendReason.Gift) yield break;
        if (post.CommentValue != 5) yield break;   // 폭풍성장에게 3 돌격전차에게 5
        if (post.Goods.Type != GoodsType.BlackStone) yield break; // App리뷰보상

        var appReviewShowed = (PlayerPrefs.GetInt("AppReviewShowedByTakePost", 0) != 0);
        if (appReviewShowed == false)
        {
            PlayerPrefs.SetInt("AppReviewShowedByTakePost", 1);
            PlayerPrefs.Save();

            yield return G.ApplicationComponent.StartCoroutine(ProcessAppReview());
        }
    }

    public static IEnumerator ProcessAppReviewByEvolution(UserItem item)
    {
        if ((G.Uc.User.Tutorial & UserTutorial.AppReview) != 0) yield break;

        // Rarity 4 or higher passes; e.g. a rarity-3 evolution result returns without prompting.
        if (item.Character.Rarity < 4) yield break;    // 캐릭이 별 3개이하

        var appReviewShowed = (PlayerPrefs.GetInt("AppReviewShowedByEvolution", 0) != 0);
        if (appReviewShowed == false)
        {
            PlayerPrefs.SetInt("AppReviewShowedByEvolution", 1);
            PlayerPrefs.Save();

            yield return G.ApplicationComponent.StartCoroutine(ProcessAppReview());
        }
    }

    /// <summary>
    /// Runs the prompt on G.ApplicationComponent, so the coroutine belongs to that component rather
    /// than to the caller.
    /// </summary>
    public static IEnumerator ProcessAppReview()
    {
        yield return G.ApplicationComponent.StartCoroutine(ProcessAppReviewInternal());
    }

    static IEnumerator ProcessAppReviewInternal()
    {
        // A first-timer is asked first; a user who already has the AppReview flag goes straight to
        // the review URL and thank-you box.
        var firstTimeAppReview = (G.Uc.User.Tutorial & UserTutorial.AppReview) == 0;
        if (firstTimeAppReview)
        {
            var dlg = UiMessageBox.ShowQuestionBox(
                Nls.Str("여러분의 소중한 의견을 남겨주시면 앞으로 좋은 게임을 만들기 위해 최선을 다 하겠습니다."),
                Nls.Str("재미있게 즐기고 있나요?"));
            var msgBox = dlg.Dialog as UiMessageBox;
            msgBox.Buttons[0].GetComponentInChildren<UILabel>().text = Nls.Str("재밌어요!");
            msgBox.Buttons[1].GetComponentInChildren<UILabel>().text = Nls.Str("좀 더 해보구요");
            yield return G.ApplicationComponent.StartCoroutine(dlg.WaitForHide());

            // A null ReturnValue or a value of 4 continues to the progress report and URL; any
            // other value shows where to review later and stops.
            if (dlg.ReturnValue != null && (int)dlg.ReturnValue != 4)
            {
                var noticeDlg = UiMessageBox.ShowMessageBox(Nls.Str("언제든지 리뷰 작성에 참여할 수 있습니다.") + "\n(" + Nls.Str("마이 페이지 > 계정 정보") + ")", Nls.Str("리뷰 쓰기"));
                yield return G.ApplicationComponent.StartCoroutine(noticeDlg.WaitForHide());
                yield break;
            }

            // 리뷰 페이지 보기 튜토리얼
            yield return G.ApplicationComponent.StartCoroutine(ProcessProgressTutorial(UserTutorial.AppReview));
        }

        // The URL is opened only when settings return a non-empty string, with every "||"
        // rewritten to "//"; the thank-you box is shown either way.
        string url = G.GameSettings.GetAppReviewUrl();
        if (string.IsNullOrEmpty(url) == false)
        {
            Application.OpenURL(url.Replace("||", "//"));
        }

        var dlg2 = UiMessageBox.ShowMessageBox(Nls.Str("리뷰 작성에 참여해 주셔서 감사합니다."), Nls.Str("리뷰 쓰기"));
        yield return G.ApplicationComponent.StartCoroutine(dlg2.WaitForHide());
    }

    /// <summary>
    /// Wraps a PqProgressTutorial for the given flag in a Communicator.Call and waits until
    /// G.ChannelSend with SendOption.Normal finishes.
    /// </summary>
    public static IEnumerator ProcessProgressTutorial(UserTutorial tutorial)
    {
        var call = new Communicator.Call(new PqProgressTutorial()
        {
            Tutorial = tutorial
        });

        yield return G.ApplicationComponent.StartCoroutine(G.ChannelSend(call, SendOption.Normal));
    }

    public IEnumerator EndTutorialSequence()
    {
        // Reset order: page lock, toolkit release (awaited), sequence id to None, then the
        // TutorialSequenceEnd event, so listeners see the id already cleared.
        G.ActivePageNavigator.LockPage(string.Empty);

        yield return StartCoroutine(Toolkit.Release());
        G.MainContext.TutorialSequenceId = TutorialSequenceId.None;
        G.EventSystem.Trigger(new TutorialSequenceEnd());

        _logger.Info("EndTutorialSequence");
    }
    #endregion
    #region 가이드 인디케이터

    /// <summary>
    /// Looks up a named tutorial anchor and puts the toolkit indicator on its GameObject, above by
    /// default.
    /// </summary>
    public void ShowGuideIndicator(string anchorName, TutorialIndicator.Type indicatorType = TutorialIndicator.Type.Upper)
    {
        var anchor = GetTutorialAnchor(anchorName);
        Toolkit.ShowIndicator(anchor.gameObject, indicatorType);
    }
    #endregion
    #region Inventory

    /// <summary>
    /// 인벤토리 조작 허용여부 지정
    /// </summary>
    public void SetInventoryInputMode(Inventory inventory, bool isEnable, int clickableItemIdWhenDisabled = -1)
    {
        // isEnable drives click, long press and drag together; the item id reaches only the click
        // setting, with -1 as its default.
        inventory.SetClickEnable(isEnable, clickableItemIdWhenDisabled);
        inventory.SetLongPressEnable(isEnable);
        inventory.SetDragable(isEnable);
    }
    #endregion
    #region Wait For

    /// <summary>
    /// Message and indicator are hidden first so they are not left over the black veil; visibleTime
    /// is a pause in scaled seconds before it starts.
    /// </summary>
    public IEnumerator WaitForBlackScreen(float visibleTime = 0.3f)
    {
        Toolkit.HideMessage();
        Toolkit.HideIndicator();
        yield return new WaitForSeconds(visibleTime);
        yield return StartCoroutine(Toolkit.StartVeilBlack());
    }

    /// <summary>
    /// 페이지가 전환되었는지를 확인함.
    /// </summary>
    public IEnumerator WaitForPageChange(string pageName)
    {
        _logger.InfoFormat("WaitForPageChange({0})", pageName);

        // Locking to pageName and then polling LastPageChangedNotifiedPageName each frame; if that
        // name already matches, it returns without yielding.
        G.ActivePageNavigator.LockPage(pageName);
        while (true)
        {
            if (G.ActivePageNavigator.LastPageChangedNotifiedPageName == pageName)
            {
                break;
            }

            yield return null;
        }

        // Restores the "#" lock once the target page is reached.
        G.ActivePageNavigator.LockPage("#");
        _logger.InfoFormat("WaitForPageChange({0}) done.", pageName);
    }

    /// <summary>
    /// 탑바의 뒤로가기 버튼의 클릭을 확인함
    /// </summary>
    public IEnumerator WaitForTopBarBackButtonClick(string pageName)
    {
        _logger.InfoFormat("WaitForTopBarBackButtonClick({0})", pageName);
        var backButton = GetTutorialAnchor("TopBarBackButton");
        // The veil is started without waiting on it, so the page-change watch begins in the same
        // frame.
        StartCoroutine(Toolkit.StartVeil_Button(backButton.gameObject, TutorialVeil.HoleType.Rect, TutorialIndicator.Type.Bottom));
        yield return StartCoroutine(WaitForPageChange(pageName));

        Toolkit.HideIndicator();
        Toolkit.Veil.Hide();
        _logger.InfoFormat("WaitForTopBarBackButtonClick({0}) done.", pageName);
    }

    /// <summary>
    /// Resolves the anchor by name and hands its GameObject to the other overload.
    /// </summary>
    public IEnumerator WaitForPageGotoButtonClick(string pageName, string buttonAnchorName, float visibleTime = 0.3f, TutorialIndicator.Type indicatorType = TutorialIndicator.Type.Upper)
    {
        var buttonAnchor = GetTutorialAnchor(buttonAnchorName);
        yield return StartCoroutine(WaitForPageGotoButtonClick(pageName, buttonAnchor.gameObject, indicatorType));
    }

    public IEnumerator WaitForPageGotoButtonClick(string pageName, GameObject go, TutorialIndicator.Type indicatorType = TutorialIndicator.Type.Upper)
    {
        _logger.InfoFormat("WaitForPageGotoButtonClick({0})", pageName);
        // Veil start is not awaited; only the page change ends this wait, and only the message is
        // hidden afterwards.
        StartCoroutine(Toolkit.StartVeil_Button(go, TutorialVeil.HoleType.Rect, indicatorType));
        yield return StartCoroutine(WaitForPageChange(pageName));

        Toolkit.HideMessage();
        _logger.InfoFormat("WaitForPageGotoButtonClick({0}) done", pageName);
    }
    #endregion
}
