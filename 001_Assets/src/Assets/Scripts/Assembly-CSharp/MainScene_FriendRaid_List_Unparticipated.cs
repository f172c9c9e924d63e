/*
 * Lists friend raids the current user has not joined, hands them to a shared pane while the tab is
 * shown and clears the pane's list on hide.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;

public class MainScene_FriendRaid_List_Unparticipated : TabPage
{
    public MainScene_FriendRaid_List_FriendRaidPane Pane;
    public override void OnPageShow(object parameter)
    {
        var list = GetRaidList();
        Pane.FriendRaidInstances = list;
        Pane.Description.text = Nls.Format("아직 참여하지 않은 레이드 {0}개", list.Count);
    }

    public static List<GameCommon.Message.FriendRaidData> GetRaidList()
    {
        // During the friend-raid tutorial, only the tutorial raid is returned, skipping the
        // expiry, participant and ordering checks.
        if (G.MainContext.TutorialSequenceId == TutorialSequenceId.FriendRaid)
        {
            return G.FriendRaidInstances
                .Where(r => r.Value.FriendRaidId == EidTable.FriendRaid.Tutorial)
                .Select(f => f.Value).ToList();
        }

        // Keeps unexpired raids whose participant list is null or lacks the user's uid, latest
        // finish first.
        return G.FriendRaidInstances.Where(x => x.Value.FinishTime > Core.Utility.Clock.ServiceNow &&
                (x.Value.Participants == null || !x.Value.Participants.Any(p => p.Uid == G.Uid)))
                .Select(f => f.Value).OrderByDescending(p => p.FinishTime).ToList();
    }

    public override void OnPageHide(bool onDestroy)
    {
        // OnPageShow rebuilds the list on each show.
        Pane.FriendRaidInstances = null;
    }
}
