/*
 * Builds the finished-raid tab. It selects the instances whose FinishTime is already past and
 * lists those with a nonzero FinisherUid first. It then hands the list to the shared pane, shows
 * the count, and hides the pane again when the tab is hidden.
 */
using System.Collections;
using System.Linq;
using Core.Utility;

public class MainScene_FriendRaid_List_Finished : TabPage
{
    public MainScene_FriendRaid_List_FriendRaidPane Pane;

    public override void OnPageShow(object parameter)
    {
        StartCoroutine(PrepareListAndShow());
    }

    IEnumerator PrepareListAndShow()
    {
        var list = G.FriendRaidInstances.Where(x => x.Value.FinishTime < Core.Utility.Clock.ServiceNow)
            .Select(f => f.Value).OrderByDescending(p => p.FinisherUid > 0).ToList();
        // The pane keeps this list object and sorts it in place by the dropdown criterion.
        Pane.FriendRaidInstances = list;
        Pane.Description.text = Nls.Format("종료된 레이드 {0}개", list.Count);
        yield break;
    }

    public override void OnPageHide(bool onDestroy)
    {
        Pane.FriendRaidInstances = null;
    }
}
