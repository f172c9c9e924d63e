/*
 * Hosts the group mate tab: it forwards load and show-done to its confirm and request panes,
 * records tab index 2 for the Friend page, and hides the tutorial indicator when the page is
 * hidden.
 */
using UnityEngine;

public class MainScene_Friend_GroupFriendMate : TabPage
{
    // ------ global or static or constant 변수는 camelCase 사용하지 않음
    #region Variables

    // serialize variables
    public MainScene_Friend_GroupFriendMate_Confirm ConfirmPane;
    public MainScene_Friend_GroupFriendMate_Request RequestPane;

    #endregion

    public override void OnPageLoad()
    {
        ConfirmPane.OnLoad();
        RequestPane.OnLoad();
    }

    public override void OnPageShowDone()
    {
        ConfirmPane.OnShowDone();
        RequestPane.OnShowDone();

        G.ActivePageNavigator.SetCurrentPageParameter(
            "Friend",
            new MainScene_Friend.Argument { TabIndex = 2 });
    }

    public override void OnPageHide(bool onDestroy)
    {
        TutorialToolkit.Toolkit.HideIndicator();
    }
}
