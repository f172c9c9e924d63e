/*
 * Fills the reward info dialog for one festival region with rows cloned from a hidden template and
 * stacked downward. Top-rank rewards come first, then percentage-band rewards. Both loops share
 * one row counter, so the second list continues below the first.
 */
using GameCommon.Data;
using UnityEngine;

public class EventRewardInfoDialog : UiDialog
{
    public GameObject Rewards;
    public GameObject RewardSlotTemplate;

    public override void OnShow(object param)
    {
        var arg = (Argument)param;
        // Rows from an earlier show are destroyed first. A missing region below therefore leaves
        // the list empty rather than stale.
        Utility.DestroyChildAll(this.Rewards);
        this.RewardSlotTemplate.SetActive(false);

        // If the lookup returns null, the method returns with no rows.
        FestivalEventRegionOpen eventRegionOpen = FestivalManager.Instance.EventRegionOpenContext.GetFestivalRegion(G.Uc, arg.RegionId);

        if (eventRegionOpen == null)
            return;
        
        int index = 0;
        for (int i = 0; i < eventRegionOpen.TopRankRewards.Length; i++)
        {
            GameObject rankSlot = NGUITools.AddChild(Rewards, this.RewardSlotTemplate);
            rankSlot.SetActive(true);
            // Each row sits 47 units below the last, starting at y 212. Index 0 lands at 212 and
            // index 7 at -117.
            Utility.SetLocalPositionY(rankSlot.transform, 212 - 47 * index);
            UILabel title = Utility.FindChildComponent<UILabel>(rankSlot, "Title");
            // The first row names a single grade. Each later row spans from the previous grade
            // plus one up to its own grade. For example, grades {1, 3, 10} give titles for rank 1,
            // ranks 2-3 and ranks 4-10.
            title.text = (i == 0 ? Core.Utility.Nls.Format("{0}위", eventRegionOpen.TopRankRewardsGrade[i]) : Core.Utility.Nls.Format("{0}-{1}위", eventRegionOpen.TopRankRewardsGrade[i - 1] + 1, eventRegionOpen.TopRankRewardsGrade[i]));
            UILabel contents = Utility.FindChildComponent<UILabel>(rankSlot, "Contents");
            contents.text = eventRegionOpen.TopRankRewards[i].ToLocaleString();
            
            ++index;
            // When the shared counter reaches 8, this row's divider line is hidden and this loop
            // stops.
            if (index == 8)
            {
                UISprite lineImage = Utility.FindChildComponent<UISprite>(rankSlot, "Line");
                lineImage.gameObject.SetActive(false);
                break;
            }
        }

        for (int i = 0; i < eventRegionOpen.RankRewards.Length; i++)
        {
            GameObject rankSlot = NGUITools.AddChild(Rewards, this.RewardSlotTemplate);
            Utility.SetLocalPositionY(rankSlot.transform, 212 - 47 * index);
            rankSlot.SetActive(true);
            UILabel title = Utility.FindChildComponent<UILabel>(rankSlot, "Title");
            // The "#%" format multiplies by 100 and drops decimals, so 0.05 shows as "5%".
            title.text = Core.Utility.Nls.Format("상위 {0}", eventRegionOpen.RankRewardsGradePercent[i].ToString("#%"));
            UILabel contents = Utility.FindChildComponent<UILabel>(rankSlot, "Contents");
            contents.text = Core.Utility.Nls.Format("{0}", eventRegionOpen.RankRewards[i].ToLocaleString());

            ++index;
            if (index == 8)
            {
                UISprite lineImage = Utility.FindChildComponent<UISprite>(rankSlot, "Line");
                lineImage.gameObject.SetActive(false);
                break;
            }
        }
    }

    public class Argument
    {
        public int RegionId;
    }
}
