/*
 * Hosts the character page's tabs. Each time the page is shown, it disables the tabs whose feature
 * the user cannot enter yet, then chooses a tab from an optional Argument or falls back to the tab
 * remembered from the last hide. While the component is enabled, user-data change events refresh
 * the soul stone badge. On hide, the page stores the current tab index and clears the new-item
 * marks for all items the user holds.
 */
using static GameCommon.Data.GameRule;
using GameCommon.Model;
using TemplateTable.Row;
using UnityEngine;
using Core.Utility;

public class MainScene_Character : PageItem
{
    public TabController TabController;
    public GameObject TabButtonDev;
    public UiDialog CardBookDialog;
    public UnlockToolTip RaiseToolTip;
    public UnlockToolTip EvolveToolTip;
    public UnlockToolTip SellToolTip;
    public UnlockToolTip TranscendToolTip;
    public UnlockToolTip AwakenToolTip;
    public GameObject SoulStoneNotice;

    /// <summary>
    /// Static, so it is shared by every instance and kept across page loads; OnPageHide writes it
    /// and OnPageShow reads it, and it starts at 0 before the first hide.
    /// </summary>
    private static int _lastTabIndex;
    static GameCommon.Data.GameRule Data { get { return GameCommon.Data.GameRule.Data; } } // the GameRule.Data that the imported GameRule names (namespace Data would hide it)

    protected void OnEnable()
    {
        // Paired with the unregister-all in OnDisable, so the badge only listens for changes while
        // this component is enabled.
        G.EventSystem.RegisterListener<UserDataChangeEvent>(RefreshSoulStoneNotice);
    }

    protected void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    public override string Title { get { return "캐릭터".Ls(); } }

    public override void OnPageLoad()
    {
        // Runs once at load and hides the button at index 4 only; the tab itself stays registered
        // in the controller.
        if (G.CbtMode)
        {
            TabController.TabButtons[4].gameObject.SetActive(false);
        }
    }

    public override void OnPageShow(object parameter, bool forward)
    {
        TabController.NotifyShow();

        // Each gate below follows the same pattern: when the tooltip check returns false for the
        // feature flag and its required stage, the matching tab button is disabled.
        if (!EvolveToolTip.CheckEnterableOrSetToolTip(Data.CanUserEvolve, Data.EvolveRequiredStageId))
        {
            var index = TabController.GetTabIndex<MainScene_Character_Evolve>();
            TabController.SetButtonEnable(index, false);
        }

        if (!RaiseToolTip.CheckEnterableOrSetToolTip(Data.CanUserRaise, Data.RaiseRequiredStageId))
        {
            var index = TabController.GetTabIndex<MainScene_Character_Raise>();
            TabController.SetButtonEnable(index, false);
        }

        if (!SellToolTip.CheckEnterableOrSetToolTip(Data.CanUserSell, Data.SellRequiredStageId))
        {
            var index = TabController.GetTabIndex<MainScene_Character_Sell>();
            TabController.SetButtonEnable(index, false);
        }

        if (!TranscendToolTip.CheckEnterableOrSetToolTip(Data.CanUserTranscend, Data.TranscendRequiredStageId))
        {
            var index = TabController.GetTabIndex<MainScene_Character_Transcend>();
            TabController.SetButtonEnable(index, false);
        }

        if (!AwakenToolTip.CheckEnterableOrSetToolTip(Data.CanUserAwaken, Data.AwakenRequiredStageId))
        {
            var index = TabController.GetTabIndex<MainScene_Character_Awaken>();
            TabController.SetButtonEnable(index, false);
        }

        // Only the first non-null field takes effect, in this order; with TabIndex 2 and
        // RaiseItemId 5 both set, tab 2 is selected and RaiseItemId is ignored.
        var arg = parameter as Argument;
        if (arg != null)
        {
            if (arg.TabIndex != null)
            {
                TabController.SelectTab(arg.TabIndex.Value);
            }
            else if (arg.TeamItemId != null)
            {
                TabController.SelectTab<MainScene_Character_Team>().TeamAdd(arg.TeamItemId.Value);
            }
            else if (arg.RaiseItemId != null)
            {
                TabController.SelectTab<MainScene_Character_Raise>().OnItemSelected(arg.RaiseItemId.Value);
            }
            else if (arg.EvolveItemId != null)
            {
                TabController.SelectTab<MainScene_Character_Evolve>().SelectItem(arg.EvolveItemId.Value);
            }
            else if (arg.TranscendItemId != null)
            {
                TabController.SelectTab<MainScene_Character_Transcend>().OnItemSelected(arg.TranscendItemId.Value);
            }
            else if (arg.SoulStoneItemId != null)
            {
                TabController.SelectTab<MainScene_Character_SoulStone>().OnItemSelected(arg.SoulStoneItemId.Value);
            }
            else
            {
                // Reached only when every id field is null, so OpenCardBook is honoured only in
                // this case.
                TabController.SelectTab(_lastTabIndex);

                // cardbook 
                if (arg.OpenCardBook)
                {
                    G.UiManager.ShowModal(CardBookDialog, null, UiManager.ShowModalOption.BlackCurtain);
                }
            }
        }
        else
        {
            TabController.SelectTab(_lastTabIndex);
        }

        // Reapplied on every show, so a change to the developer flag shows up the next time the
        // page opens.
        TabButtonDev.SetActive(G.DeveloperMode);
        RefreshSoulStoneNotice();
    }

    public override void OnPageShowDone()
    {
        TabController.NotifyShowDone();
    }

    public override void OnPageHide(bool onDestroy)
    {
        // Read before NotifyHide so the saved index is the tab that was visible when the page was
        // left.
        _lastTabIndex = TabController.CurrentTabIndex;
        TabController.NotifyHide(onDestroy);
        TutorialToolkit.Toolkit.HideIndicator();
        // Marks are cleared after the tabs are notified, so the new markers are visible for the
        // whole visit and gone on the next one.
        foreach (var kv in G.Uc.Items)
        {
            if (G.IsUserItemNew(kv.Key))
            {
                G.RemoveUserItemNew(kv.Key);
            }
        }
    }

    private void RefreshSoulStoneNotice()
    {
        BadgeUiHelper.SetCount(SoulStoneNotice, G.Uc.GetSoulStoneCraftableCount());
    }

    public void OnTeamButtonClick()
    {
        ReplaceTo("Team");
    }

    public void OnShopButtonClick()
    {
        ReplaceTo("Shop");
    }

    public void OnCardBookButtonClick()
    {
        G.UiManager.ShowModal(CardBookDialog, null, UiManager.ShowModalOption.BlackCurtain);
    }

    /// <summary>
    /// Optional parameter for OnPageShow; any other parameter type is treated like null and
    /// restores the last tab.
    /// </summary>
    public class Argument
    {
        public int? TabIndex;
        public int? EvolveItemId;
        public int? RaiseItemId;
        public int? TranscendItemId;
        public int? TeamItemId;
        public int? SoulStoneItemId;
        public bool OpenCardBook;
    }
}
