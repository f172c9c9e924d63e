/*
 * Shows a friends page made of tabs plus a badge counting received group-invite requests. On each
 * show it turns on the two Facebook tab buttons, hides the dev tab unless developer mode is on in
 * a non-public build, optionally selects a tab from an Argument, then hands show, show-done and
 * hide events to the TabController. While the object is enabled, each FriendRequestChangeEvent
 * recounts the badge; each show recounts it too.
 */
using System;
using System.Linq;
using UnityEngine;
using Core.Utility;
using IEnumerator = System.Collections.IEnumerator;

using GameCommon.Model;
using GameCommon.Data;
using GameCommon.Message;
using TemplateTable;
using TemplateTable.Json;
using TypeAlias;

public class MainScene_Friend : PageItem
{
    public enum Index
    {
        MainSceneFriendFacebookList,
        MainSceneFriendFacebookInvite,
        MainSceneFriendGroupFriendMate,
        MainSceneFriendDev,
    }

    public class Argument
    {
        public int? TabIndex;
        public object TabParameter;
    }

    public TabController TabController;
    public UILabel GroupRequestNoticeLabel;

    public override string Title {
        get { return Nls.Str("친구"); }
    }

    public override void OnPageLoad()
    {
    }

    public override void OnPageShow(object parameter, bool forward)
    {
        TabController.TabButtons[TabController.GetTabIndex<MainScene_Friend_FacebookList>()].SetActive(true);
        TabController.TabButtons[TabController.GetTabIndex<MainScene_Friend_FacebookInvite>()].SetActive(true);
        // The dev tab button is switched off here but never switched back on in this class.
        if (BuildSetting.IsPublicTarget || !G.DeveloperMode)
            TabController.TabButtons[TabController.GetTabIndex<MainScene_Friend_Dev>()].SetActive(false);

        // A null parameter keeps the current tab; a non-null parameter that is not an Argument
        // makes this cast throw.
        var arg = (Argument)parameter;
        if (arg != null)
        {
            if (arg.TabIndex != null)
                TabController.SelectTab(arg.TabIndex.Value, arg.TabParameter);
        }

        TabController.RefreshTabButtonPositions();
        TabController.NotifyShow();

        // Changes raised while the object was disabled were not heard, so the badge is rebuilt on
        // every show.
        OnFriendRequestChange();
    }

    public override void OnPageShowDone()
    {
        TabController.NotifyShowDone();
    }

    public override void OnPageHide(bool onDestroy)
    {
        TabController.NotifyHide(onDestroy);
    }

    protected void OnEnable()
    {
        G.EventSystem.RegisterListener<FriendRequestChangeEvent>(OnFriendRequestChange);
    }

    protected void OnDisable()
    {
        // Removing every listener this object holds keeps the OnEnable registration from piling up
        // over repeated enable and disable cycles.
        G.EventSystem.UnregisterListenerAll(this);
    }

    private void OnFriendRequestChange()
    {
        // Null ReceivedRequests counts as empty, and only InviteGroup requests count. For example,
        // three received requests of which two are InviteGroup give a count of 2.
        var requests = G.FriendRequest.ReceivedRequests != null ? G.FriendRequest.ReceivedRequests.Where(i => i.Type == FriendRequestType.InviteGroup).Select(i => i.Uid).ToList() : new System.Collections.Generic.List<int>();

        int count = requests.Count;
        if (count > 0)
        {
            // The badge's visibility is set on the label's parent, so the whole badge object shows
            // or hides, not just the text.
            GroupRequestNoticeLabel.transform.parent.gameObject.SetActive(true);
            GroupRequestNoticeLabel.text = count.ToInvariantString();
        }
        else
        {
            GroupRequestNoticeLabel.transform.parent.gameObject.SetActive(false);
        }
    }
}
