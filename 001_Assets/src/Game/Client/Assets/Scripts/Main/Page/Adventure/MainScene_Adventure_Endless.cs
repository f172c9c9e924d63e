/*
 * Shows a two-tab ranking page: tab 0 feeds an individual division component and tab 1 a guild
 * division component. Showing the page rechecks guild membership to lock or unlock tab 1, then
 * requests group info from the server at most once per 180-second timer window. The reply is
 * cached in _endlessData and handed only to the currently selected tab's component. Later tab
 * changes reuse that cache without a new request, and guild-change events recheck the tab lock.
 */
using System.Collections;
using GameCommon.Data;
using GameCommon.Message;
using Core.Utility;
using UnityEngine;

public class MainScene_Adventure_Endless : PageItem
{
    public TabController TabController;
    public UnlockToolTip GroupUnlockToolTip;

    /// <summary>
    /// Created lazily on first show. While it is active, ProcessGetRankings returns without sending
    /// a request.
    /// </summary>
    private ActiveTimer _updateTimer;
    /// <summary>
    /// Stays null until a reply arrives, and UpdateTabInfo does nothing until then.
    /// </summary>
    private PrGetEndlessGroupInfo _endlessData;

    public override string Title
    {
        get
        {
            return Nls.Str("그랑프리");
        }
    }

    public override string BGM
    {
        get
        {
            return "Adventure";
        }
    }

    protected void OnEnable()
    {
        G.EventSystem.RegisterListener<GuildContextChanged>(OnGuildContextChanged);
    }

    protected void OnDisable()
    {
        // Removes every listener this object registered, including the one added in OnEnable.
        G.EventSystem.UnregisterListenerAll(this);
    }

    public override void OnPageLoad()
    {
        TabController.TabChanged += OnTabChanged;
    }

    public override void OnPageShow(object parameter, bool forward = true)
    {
        RefreshTabButton();
        TabController.NotifyShow();
        StartCoroutine(ProcessGetRankings());
    }

    public override void OnPageHide(bool onDestroy)
    {
        TabController.NotifyHide(onDestroy);
    }

    private void OnGuildContextChanged()
    {
        RefreshTabButton();
    }

    private void RefreshTabButton()
    {
        // A GuildId of 0 disables tab 1 and moves the selection off it, so UpdateTabInfo never
        // targets the guild page for a user without a guild.
        if (G.Uc.User.GuildId == 0)
        {
            UiUtility.SetTabButtonEnable(TabController.TabButtons[1], false);
            GroupUnlockToolTip.SetTextAndActivate(Nls.Str("길드에 소속되어 있어야 참여 가능합니다."));
            if (TabController.CurrentTabIndex == 1)
            {
                TabController.SelectTab(0);
            }
        }
        else
        {
            UiUtility.SetTabButtonEnable(TabController.TabButtons[1], true);
            GroupUnlockToolTip.gameObject.SetActive(false);
        }
    }

    private void OnTabChanged(int idx)
    {
        StartCoroutine(UpdateTabInfo());
    }

    private IEnumerator ProcessGetRankings()
    {
        if (G.Comm == null)
        {
            yield break;
        }

        if (_updateTimer == null)
        {
            _updateTimer = new ActiveTimer(TimerUpdateType.IndependentUpdate);
        }

        // Example: a show at t=0 starts the timer, and a show at t=60 skips the request and keeps
        // the cached data.
        if (_updateTimer.Active)
        {
            yield break;
        }

        // The timer starts before the request, so a null reply still blocks retries until it
        // expires.
        _updateTimer.Start(180f);

        var call = new Communicator.Call(new PqGetEndlessGroupInfo());
        yield return StartCoroutine(G.ChannelSend(call));

        var pr = (PrGetEndlessGroupInfo)call.Reply.Message;
        if (pr == null)
        {
            yield break;
        }

        _endlessData = pr;

        yield return StartCoroutine(UpdateTabInfo());
    }

    private IEnumerator UpdateTabInfo()
    {
        if (_endlessData != null)
        {
            // Only the visible tab is refreshed. The other tab is filled when OnTabChanged fires.
            if (TabController.CurrentTabIndex == 0)
            {
                var division = TabController.TabPages[0].GetComponent<MainScene_Adventure_Endless_IndividualDivision>();
                yield return StartCoroutine(division.ProcessUpdateCache(_endlessData));
                division.UpdateRanking();
            }
            else if (G.Uc.User.GuildId > 0)
            {
                var division = TabController.TabPages[1].GetComponent<MainScene_Adventure_Endless_GuildDivision>();
                yield return StartCoroutine(division.ProcessUpdateCache(_endlessData));
                division.UpdateRanking();
            }
        }
    }

    public void OnStartButtonClick()
    {
        // The stage is written to the shared context and also passed to the team page as its
        // argument.
        G.MainContext.RegionId = EidTable.Region.Endless;
        G.MainContext.StageId = EidTable.Stage.EndlessStage;
        GoTo("Adventure_Team", new MainScene_Adventure_Team.Argument()
        {
            StageId = G.MainContext.StageId
        });
    }
}
