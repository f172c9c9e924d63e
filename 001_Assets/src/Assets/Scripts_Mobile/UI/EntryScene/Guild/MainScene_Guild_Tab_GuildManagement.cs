/*
 * Guild management tab that combines the guild info, the incoming join request list and the member
 * list, and sends notice and auto-approval changes to the server. Showing the page refreshes
 * whichever frames are active, then returns to the default layout with the request list visible
 * and the member list hidden. Choosing leader change or kick swaps in the member list, with an
 * overlay prompt and a selection mode, until OnActionEnd restores the default layout.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Utility;

public class MainScene_Guild_Tab_GuildManagement : TabPage
{
    public MainScene_Guild_InfoFrame InfoFrame;
    public MainScene_Guild_RequestedListFrame RequestedListFrame;
    public MainScene_Guild_MemberListFrame MemberListFrame;
    public UIToggleButton AutoApprovalButton;

    public GameObject ActionFrame; // 길드장 임명, 추잘 멤버를 선택하기 위한 UI (길드원 리스트 Overray 되는 UI )
    public UILabel ActionFrame_Label; // 길드장 임명, 추잘 멤버를 선택하기 위한 UI 의 메시지 라벨

    private UIToggleButton _autoApprovalButton;
    private UIInput _noticeInput;

    #region implemented abstract members of TabPage

    public override void OnPageLoad()
    {
        // Subscribed once at load; the handler reads _autoApprovalButton, which is only set in
        // OnPageShow, so the page must be shown before the toggle is used.
        AutoApprovalButton.ValueChanged += OnAutoApprovalChanged;
    }

    public override void OnPageShow(object parameter)
    {
        // Cached from the info frame so the notice and toggle handlers can read their current
        // values.
        _autoApprovalButton = InfoFrame.Accessor.AutoApprovalButton.GetComponent<UIToggleButton>();
        _noticeInput = InfoFrame.Accessor.NoticeButton.GetComponent<UIInput>();

        AutoApprovalButton.Value = G.Guild.GuildDigestData.AutoApproval;

        InfoFrame.OnPageShow(null);

        // Each list is refreshed only if already active; OnActionEnd below then forces the request
        // list on and the member list off.
        if (RequestedListFrame.gameObject.activeSelf)
        {
            RequestedListFrame.OnPageShow();
        }

        if (MemberListFrame.gameObject.activeSelf)
        {
            MemberListFrame.OnPageShow(null);
        }


        OnActionEnd();
    }

    public override void OnPageHide(bool onDestroy)
    {
    }

    #endregion

    public void OnGuildLeaderChangeButtonClick() // 길드장으로 임명버튼
    {
        OnActionStart(MainScene_Guild_MemberListFrame.ManageMode.ChangeLeader, Nls.Str("길드장으로 임명할 길드원을 선택해주세요."));
    }

    public void OnGuildKickButtonClick() // 추방하기 버튼
    {
        OnActionStart(MainScene_Guild_MemberListFrame.ManageMode.Kick, Nls.Str("추방할 길드원을 선택해주세요."));
    }

    public void OnGuildNoticeSubmit()
    {
        var notice = _noticeInput.value;
        // Nothing is sent if the notice is unchanged; a notice with invalid words is reverted to
        // the stored text and an error box is shown.
        if (G.Guild.GuildDigestData.Notice != notice)
        {
            if (WordChecker.IsValid(notice) == false)
            {
                _noticeInput.value = G.Guild.GuildDigestData.Notice;
                UiMessageBox.ShowMessageBox(Nls.Str(ResultCode.ContainsInvalidWord), Nls.Str("오류"));
            }
            else
            {
                G.ActiveSceneObject.StartCoroutine(ProcessSetGuildNotice());
            }
        }
    }

    IEnumerator ProcessSetGuildNotice()
    {
        var call = new Communicator.Call(new PqSetGuildNotice() { Notice = _noticeInput.value });
        yield return G.ActiveSceneObject.StartCoroutine(G.ChannelSend(call));
    }

    void OnAutoApprovalChanged(UIToggleButton sender)
    {
        // The request is sent only when the info frame's toggle differs from the stored
        // AutoApproval value.
        if (_autoApprovalButton.Value != G.Guild.GuildDigestData.AutoApproval)
        {
            StartCoroutine(ProcessSetGuildAutoApproval());
        }
    }
    IEnumerator ProcessSetGuildAutoApproval()
    {
        var call = new Communicator.Call(new PqSetGuildAutoApproval() { AutoApproval = _autoApprovalButton.Value });
        yield return StartCoroutine(G.ChannelSend(call));
    }

    public void OnActionStart(MainScene_Guild_MemberListFrame.ManageMode mode, string message)
    {
        RequestedListFrame.gameObject.SetActive(false);
        MemberListFrame.gameObject.SetActive(true);

        ActionFrame.SetActive(true);
        ActionFrame_Label.text = message;

        // The member list is refreshed first and then switched into the chosen selection mode.
        MemberListFrame.OnPageShow(null);
        MemberListFrame.SetAction(mode);
    }

    public void OnActionEnd()
    {
        // The mode is reset only while the member list is still active, before it is hidden.
        if (MemberListFrame.gameObject.activeSelf)
        {
            MemberListFrame.SetAction(MainScene_Guild_MemberListFrame.ManageMode.None);
        }

        RequestedListFrame.gameObject.SetActive(true);
        MemberListFrame.gameObject.SetActive(false);

        ActionFrame.SetActive(false);
    }
}
