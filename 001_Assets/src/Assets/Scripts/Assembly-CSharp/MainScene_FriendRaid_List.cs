/*
 * Shows the friend-raid list page, with tabs that display the raid instances in the global
 * G.FriendRaidInstances dictionary. Each time the page is shown, it first prunes that dictionary
 * and optionally selects a tab from an Argument. It then loads a portrait, passes the show,
 * show-done and hide lifecycle calls on to the TabController, and sets a badge from the
 * unparticipated raid count. Buttons refresh the current tab or open modal dialogs, and the reward
 * dialog's handle is kept so the page can close that dialog when it is hidden.
 */
using System.Linq;
using Core.Utility;
using UnityEngine;

public class MainScene_FriendRaid_List : PageItem
{
    public TabController TabController;
    public UIButton RefreshButton;
    public UIButton RewardInfoButton;
    /// <summary>
    /// Set only by OnRewardInfoButton; OnPageHide reads it to close the reward dialog if it is
    /// still visible.
    /// </summary>
    UiDialogHandle _rewardInfoDialogHandle;

    public GameObject UnparticipatedCountNotice;
    public GameObject RewardNotice;

    public CharacterPortrait CharacterPortrait;

    public UiDialog RewardInfoDialog;

    public override string Title { get { return Nls.Str("절친 레이드"); } }

    public class Argument
    {
        public int? TabIndex;
    }

    public override void OnPageLoad()
    {
    }

    public override void OnPageShow(object parameter, bool forward)
    {
        // Keeps only unexpired instances found by the current user or by someone in the friend
        // list, and replaces the shared dictionary. This runs before TabController.NotifyShow, and
        // the tab pages in this document filter that same dictionary.
        G.FriendRaidInstances = G.FriendRaidInstances.Where(i => !i.Value.Expired &&
            (i.Value.FinderUid == G.Uid || G.Uc.Friends.ContainsKey(i.Value.FinderUid)))
            .ToDictionary(r => r.Key, r => r.Value);

        // A null parameter leaves the current tab as it is; a non-null object of another type
        // makes this cast throw.
        var arg = (Argument)parameter;
        if (null != arg && null != arg.TabIndex)
        {
            TabController.SelectTab(arg.TabIndex.Value, null);
        }

        CharacterPortrait.SetCharacterAsync(10003431, p =>
        {
            p.Spine.loop = true;
            p.Spine.animationName = "Idle";
        });


        TabController.NotifyShow();

        var count = MainScene_FriendRaid_List_Unparticipated.GetRaidList().Count;

        // A count of zero hides the badge, but its label text is still updated below.
        UnparticipatedCountNotice.SetActive(count > 0);

        Utility.FindChildComponent<UILabel>(UnparticipatedCountNotice, "Label").text = count.ToString();
    }

    public override void OnPageShowDone()
    {
        TabController.NotifyShowDone();
    }

    public override void OnPageHide(bool onDestroy)
    {
        TabController.NotifyHide(onDestroy);

        // The dialog is closed only if it was opened and is still visible, and only when the page
        // is hidden rather than destroyed.
        if (_rewardInfoDialogHandle != null && _rewardInfoDialogHandle.Visible && !onDestroy)
        {
            _rewardInfoDialogHandle.Dialog.Hide(null);
        }
    }

    public void OnRefreshButtonClick()
    {
        TabController.RefreshCurrentPage();
    }

    public void OnRewardInfoButton()
    {
        _rewardInfoDialogHandle = G.UiManager.ShowModal(RewardInfoDialog, null, UiManager.ShowModalOption.BlackCurtain);
    }

    public void OnFriendRaidInfoButton()
    {
        // Two lines of the description come from game rule data: the stamina cost per entry, and
        // the quick-play HP threshold formatted with {0:0%}, so a value of 0.3 shows as 30%.
        G.UiManager.ShowModalRoot<ContentsInfoDialog>(new ContentsInfoDialog.Argument
        {
            Caption = Nls.Str("절친레이드 모드 정보"),
            DescTitle = Nls.Str("절친 레이드는?"),
            Desc = Nls.Str("강력한 보스를 절친들과 힘을 모아서 쓰러뜨리고 보상을 받는 모드입니다.")
                + "\n"
                + Nls.Str("모험 종료 후 일정 확률로 절친 레이드가 발견됩니다.")
                + "\n"
                + Nls.Format("절친 레이드 1회 입장시 레이드 행동력을 {0} 소모합니다.", GameCommon.Data.GameRule.Data.FriendRaidStaminaCost)
                + "\n"
                + Nls.Str("절친 레이드 1개당 총 6회까지 참여 가능합니다.")
                + "\n"
                + Nls.Format("빠른 전투도 가능합니다. 단, 보스의 체력이 {0:0%} 미만일 때부터 빠른전투가 불가능합니다.", GameCommon.Data.GameRule.Data.QuickPlayFriendRaidRequireHpPercent),
            Tip = Nls.Str("절친 레이드를 통해 메달을 많이 모으세요.")
                + "\n"
                + Nls.Str("메달은 전차 강화를 하는데 쓰이며, 메달샵에서 고급 재료와 캐릭터를 구입 할 때도 필요합니다.")
        }, UiManager.ShowModalOption.BlackCurtain);
    }
}
