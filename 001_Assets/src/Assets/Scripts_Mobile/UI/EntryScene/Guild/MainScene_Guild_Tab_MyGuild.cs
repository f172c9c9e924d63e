/*
 * My-guild tab: showing or refreshing the page updates the info and member list frames, and the
 * tab also opens the contribution dialog and handles leaving the guild.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;

public class MainScene_Guild_Tab_MyGuild : TabPage
{
    public MainScene_Guild_InfoFrame InfoFrame;
    public MainScene_Guild_MemberListFrame MemberListFrame;

    public GuildContributionDialog ContributionDialog;
    
    public override void OnPageShow(object parameter)
    {
        InfoFrame.OnPageShow(null);
        MemberListFrame.OnPageShow(null);
    }

    public override void OnPageHide(bool onDestroy)
    {
    }

    public void RefreshPage()
    {
        InfoFrame.RefreshPage();
        MemberListFrame.RefreshPage();
    }

    public void OnContributionButtonClick()
    {
        G.UiManager.ShowModal<GuildContributionDialog>(ContributionDialog, showOption: UiManager.ShowModalOption.BlackCurtain);
    }

    public void OnGuildLeaveButtonClick()
    {
        // The cooldown is shown from TotalHours, so a 36-hour span reads as 36 and a fractional
        // span shows its fraction.
        string str = Nls.Format("길드 탈퇴 시 {0}시간 동안 길드 가입 및 창설을 할 수 없습니다.", GameRule.Data.GuildJoinCoolTimeAfterLeave.TotalHours) + "\n";
        UiMessageBox.ShowQuestionBox(str + Nls.Str("정말로 길드에서 탈퇴하시겠습니까?"),
            Nls.Str("길드"), UiMessageBox.QuestionType.YesNo, result =>
            {
                if (result == UiMessageBox.QuestionResult.Yes)
                {
                    // The leave request starts only after the player answers Yes.
                    StartCoroutine(ProcessLeaveGuild());
                }
            });
    }

    IEnumerator ProcessLeaveGuild()
    {
        if (G.Comm != null)
        {
            var call = new Communicator.Call(new PqLeaveGuild());
            yield return StartCoroutine(G.ChannelSend(call));

            // Without a connection, on a missing reply, or on any code other than 1, the local
            // guild state is kept.
            if (call.Reply == null || call.Reply.Code != 1)
            {
                yield break;
            }

            // On success G.Guild becomes an empty context with GuildId 0 and empty lists, and
            // GuildContextChanged lets other views react to the change.
            G.Guild = new GuildContext()
            {
                GuildDigestData = new GuildDigestData(),
                GuildId = 0,
                GuildMembers = new List<GuildMemberDigest>(),
                JoinRequests = new List<GuildJoinRequest>(),
                UserJoinRequests = new List<GuildUserJoinRequest>()
            };

            G.EventSystem.Trigger(new GuildContextChanged());
        }
    }
}
