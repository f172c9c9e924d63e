/*
 * Builds the participated-raid tab. It selects the instances still before their FinishTime whose
 * Participants include the current user, ordered by descending BossHp. It then passes the list to
 * the shared pane, shows the count, and hides the pane when the tab is hidden.
 */
using System.Collections;
using System.Linq;
using Core.Utility;

public class MainScene_FriendRaid_List_Participated : TabPage
{
    public MainScene_FriendRaid_List_FriendRaidPane Pane;

    public override void OnPageShow(object parameter)
    {
        StartCoroutine(PrepareListAndShow());
    }

    IEnumerator PrepareListAndShow()
    {
        // Instances with a null Participants list are skipped before Any is called on them.
        var list = G.FriendRaidInstances.Where(x => x.Value.FinishTime > Core.Utility.Clock.ServiceNow &&
                x.Value.Participants != null && x.Value.Participants.Any(p => p.Uid == G.Uid))
                .Select(r => r.Value).OrderByDescending(p => p.BossHp).ToList();
        Pane.FriendRaidInstances = list;
        Pane.Description.text = Nls.Format("참여한 레이드 {0}개", list.Count);
        yield break;
    }

    public override void OnPageHide(bool onDestroy)
    {
        Pane.FriendRaidInstances = null;
    }
}
