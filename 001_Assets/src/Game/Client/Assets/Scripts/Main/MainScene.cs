/*
 * Builds the main lobby scene and sends the player to the page they should land on. Awake prepares
 * offline helpers and frees memory. Start then runs a fixed sequence: it starts the tutorial,
 * registers every navigator page, and routes to a page. The route is chosen from a partial-scene
 * name or from the return mode left in G.MainContext by the screen the player came from. In return
 * mode, the navigator's back history is rebuilt with Lobby first, then the pages that lead to the
 * target. The one-shot return values are cleared so a later visit falls back to Lobby.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Common.Logging;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

public class MainScene : SceneObject
{
    public TopBar TopBar;
    /// <summary>
    /// Root object whose direct children are registered as navigator pages. Any child that has its
    /// own "Pages" object also has those sub-pages registered.
    /// </summary>
    public GameObject Pages;
    public TutorialTutor_Main Tutorial;
    /// <summary>
    /// Left at None, the regular main tutorial setup runs. Any other value skips
    /// TutorialSequenceManager.InitTutorialMain.
    /// </summary>
    public TutorialSequenceId TestTutorialId;

    protected void Awake()
    {
        OfflineHelper.Init();

        OnActive();

        // 메인씬으로 들어올때 메모리가 급격하게 늘어나는 경향있다. 몇몇 디바이스에서 메모리 부족으로 죽는 경우도 있어서 부득이하게 강제 GC를 호출함.
        GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Page registration must come before routing, because routing refers to pages by name. The
    /// tutorial is set up first so a running tutorial sequence is already active when the first
    /// page opens.
    /// </summary>
    protected void Start()
    {
        OnStart();
        if (G.ActivityLogger.IsLogTimingStarted)
        {
            G.ActivityLogger.StopLogTiming("Main", "Start");
        }

        G.InAppPurchaseManager.TryToInit();

        InitTutorial();
        InitNavigatorPages();
        RouteNavigatorPage();

        // The notice popup is skipped when a rank-up is pending in the main context.
        if (G.MainContext.LastRankUp == null)
        {
            G.UiNoticeManager.ShowNotice();
        }

        StartCoroutine(G.ChatManager.ProcessUpdatePrivateChatRequests());
    }

    private void InitTutorial()
    {
        if (TestTutorialId == TutorialSequenceId.None)
        {
            TutorialSequenceManager.InitTutorialMain();
        }
        if (G.MainContext.TutorialSequenceId != TutorialSequenceId.None)
        {
            Tutorial.gameObject.SetActive(true);
            Tutorial.TutorialStart(G.MainContext.TutorialSequenceId);
        }
        // A stage id of zero means no stage is selected, so the region is only derived when a
        // stage is set. The AdventureStage and AdventureTeam return routes later look up this
        // region.
        if (G.MainContext.StageId != 0)
        {
            G.MainContext.RegionId = EidHelper.GetRegionId(G.MainContext.StageId);
        }
    }

    private void InitNavigatorPages()
    {
        // The top-level pages get no name prefix. Nested pages found below get their parent
        // child's name plus "." as a prefix, and that parent is activated so its pages are usable.
        G.ActivePageNavigator.AddPages(Pages, string.Empty);
        for (int i = 0; i < Pages.transform.childCount; ++i)
        {
            Transform child = Pages.transform.GetChild(i);
            Transform pages = child.transform.FindChild("Pages");
            if (pages != null)
            {
                G.ActivePageNavigator.AddPages(pages.gameObject, child.gameObject.name + ".");
                child.gameObject.SetActive(true);
            }
        }
    }

    private void RouteNavigatorPage()
    {
        string pageName = string.Empty;
        // Only the text after the first underscore is kept. For example,
        // "MainScene_Adventure_World" gives "Adventure_World". With no underscore, IndexOf returns
        // -1, so Substring(0) keeps the whole name. The value is cleared so it is used only once.
        if (string.IsNullOrEmpty(PartialScene.LoadingPartialScene) == false)
        {
            string name = PartialScene.LoadingPartialScene;
            pageName = name.Substring(name.IndexOf('_') + 1);
            PartialScene.LoadingPartialScene = null;
            G.Logger.InfoFormat("StartPageNameForDev: {0}", pageName);
        }

        G.Logger.InfoFormat("MainScene.ReturnMode: {0}", G.MainContext.ReturnMode);
        if (G.MainContext.ReturnMode == MainContext.ReturnModeType. None)
        {
            if (string.IsNullOrEmpty(pageName) || pageName == "Lobby")
            {
                G.ActivePageNavigator.GoTo("Lobby", null);
            }
            else
            {
                // Pushing Lobby before the requested page means going back from it lands in the
                // lobby instead of leaving the scene.
                G.ActivePageNavigator.AddPageHistory("Lobby");
                G.ActivePageNavigator.AddPageHistory(pageName);
                G.ActivePageNavigator.AddPageHistoryDone();
            }
        }
        else
        {
            RouteNavigatorPageInReturnMode();
            // Reset after routing so the next entry to the main scene does not repeat this return
            // route.
            G.MainContext.ReturnMode = MainContext.ReturnModeType.None;
        }
    }

    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "NotYet")]
    private static void RouteNavigatorPageInReturnMode()
    {
        PageNavigator navigator = G.ActivePageNavigator;

        // Lobby is always the bottom of the rebuilt history. A mode not handled below, or a stage
        // or region missing from its table, leaves Lobby as the only page.
        navigator.AddPageHistory("Lobby");

        switch (G.MainContext.ReturnMode)
        {
            case MainContext.ReturnModeType.AdventureWorld:
                navigator.AddPageHistory("Adventure_World");
                break;

            case MainContext.ReturnModeType.AdventureRegion:
                // Without a game context, the world page opens with no argument instead of
                // focusing a stage.
                navigator.AddPageHistory("Adventure_World", G.GameContext != null ? new MainScene_Adventure_World.Argument { StageId = G.GameContext.StageId } : null);
                break;

            case MainContext.ReturnModeType.AdventureStage:
            case MainContext.ReturnModeType.AdventureTeam:
                Region region = Region.Table.TryGet(G.MainContext.RegionId);
                Stage stage = Stage.Table.TryGet(G.MainContext.StageId);
                if (region == null || stage == null)
                {
                    break;
                }

                ReturnToAdventureStage(navigator, region, stage);
                if (G.MainContext.ReturnMode == MainContext.ReturnModeType.AdventureTeam)
                {
                    var argument = new MainScene_Adventure_Team.Argument();
                    argument.StageId = G.MainContext.StageId;
                    navigator.AddPageHistory("Adventure_Team", argument);
                }
                break;

            case MainContext.ReturnModeType.CharacterTeam:
                {
                    var argument = new MainScene_Character.Argument();
                    // The team item id is used once and then cleared. When none is set, the
                    // Character page opens on tab 0 instead.
                    if (G.MainContext.ReturnModeTeamItemId != null)
                    {
                        argument.TeamItemId = G.MainContext.ReturnModeTeamItemId;
                    }
                    else
                    {
                        argument.TabIndex = 0;
                    }
                    G.MainContext.ReturnModeTeamItemId = null;

                    navigator.AddPageHistory("Character", argument);
                }
                break;

            case MainContext.ReturnModeType.Shop:
                {
                    var argument = new MainScene_Shop.Argument();
                    // Unlike the Character cases, the shop stand and the gacha page index below
                    // are not cleared after use.
                    argument.SaleStand = G.MainContext.ReturnModeSaleStandType;
                    navigator.AddPageHistory("Shop", argument);
                }
                break;

            case MainContext.ReturnModeType.Gacha:
                {
                    var argument = new MainScene_Gacha.Argument();
                    argument.PageIndex = G.MainContext.ReturnModeGachaPageIndex;
                    navigator.AddPageHistory("Gacha", argument);
                }
                break;

            case MainContext.ReturnModeType.Evolve:
                {
                    var argument = new MainScene_Character.Argument();
                    argument.EvolveItemId = G.MainContext.ReturnModeEvolvedItemId;
                    navigator.AddPageHistory("Character", argument);
                    G.MainContext.ReturnModeEvolvedItemId = null;
                }
                break;

            case MainContext.ReturnModeType.Raise:
                {
                    var argument = new MainScene_Character.Argument();
                    if (G.MainContext.ReturnModeRaiseItemId != null)
                    {
                        argument.RaiseItemId = G.MainContext.ReturnModeRaiseItemId;
                    }
                    else
                    {
                        argument.TabIndex = 1;
                    }
                    G.MainContext.ReturnModeRaiseItemId = null;
                    navigator.AddPageHistory("Character", argument);
                }
                break;

            case MainContext.ReturnModeType.Transcend:
                {
                    var argument = new MainScene_Character.Argument();

                    // -1 selects tab 1 instead of a specific item. A null id falls to the else
                    // branch and is passed through unchanged.
                    if (G.MainContext.ReturnModeTranscendItemId == -1)
                    {
                        argument.TabIndex = 1;
                    }
                    else
                    {
                        argument.TranscendItemId = G.MainContext.ReturnModeTranscendItemId;
                    }

                    G.MainContext.ReturnModeTranscendItemId = null;
                    navigator.AddPageHistory("Character", argument);
                }
                break;

            case MainContext.ReturnModeType.FriendMate:
                {
                    var argument = new MainScene_Friend.Argument();
                    argument.TabIndex = 2;
                    navigator.AddPageHistory("Friend", argument);
                }
                break;

            case MainContext.ReturnModeType.Tank:
                navigator.AddPageHistory("Tank");
                break;

            case MainContext.ReturnModeType.FriendRaidList:
                navigator.AddPageHistory("FriendRaid_List");
                break;

            case MainContext.ReturnModeType.FriendRaidEntrance:
                navigator.AddPageHistory("FriendRaid_List");
                // The raid list is pushed under the entrance page, so going back from the entrance
                // shows the list. The raid instance is cleared after it is handed over.
                navigator.AddPageHistory("FriendRaid_Entrance",
                    new MainScene_FriendRaid_Entrance.Argument
                    {
                        Instance = G.MainContext.ReturnModeFriendRaidInstance,
                    }
                );
                G.MainContext.ReturnModeFriendRaidInstance = null;
                break;
        }

        navigator.AddPageHistoryDone();
    }

    /// <summary>
    /// Horde and Endless regions have their own adventure pages and take no stage argument. Every
    /// other region type opens the world page focused on the given stage.
    /// </summary>
    private static void ReturnToAdventureStage(PageNavigator navigator, Region region, Stage stage)
    {
        if (region.Type == RegionType.Horde)
        {
            navigator.AddPageHistory("Adventure_Horde");
        }
        else if (region.Type == RegionType.Endless)
        {
            navigator.AddPageHistory("Adventure_Endless");
        }
        else
        {
            var argument = new MainScene_Adventure_World.Argument();
            argument.StageId = stage.Id;
            navigator.AddPageHistory("Adventure_World", argument);
        }
    }

    protected void Update()
    {
        OnUpdate();
    }
}
