/*
 * Fills the horde reward info dialog once, in Awake, with three stacked lists built from table
 * data: gold totals per stage, percentile rank rewards and top-rank placement rewards. Each list
 * adds copies of a slot template under its own root. Rows start at local y 58 and step down 46. A
 * divider line goes 24 below every row except the last.
 */
using Core.Utility;
using GameCommon.Data;
using System;
using System.Linq;
using UnityEngine;

public class MainScene_Adventure_Horde_RewardInfoDialog : UiDialog
{
    public GameObject LineTemplate;
    public GameObject NormalSlotTemplate;
    public GameObject RankSlotTemplate;
    public GameObject NormalRewardsRoot;
    public GameObject RankRewardsRoot;
    public GameObject TopRankRewardsRoot;
    public UISprite NormalRewardBackground;

    void Awake()
    {
        var stages = Region.Table[EidTable.Region.Horde].Stages;

        // Title colours are chosen by stage index; any stage past the sixth falls back to the
        // first colour.
        var colors = new Color32[] {
            new Color32(245, 226, 140, 255),
            new Color32(37, 149, 254, 255),
            new Color32(123, 229, 44, 255),
            new Color32(210, 39, 253, 255),
            new Color32(254, 65, 45, 255),
            new Color32(254, 65, 45, 255)
        };

        var y = 58f;
        // Only as many stages as both the table and the rule allow are listed. The background
        // grows 40 per row from a base of 38, so 5 stages give a height of 238.
        var count = Math.Min(stages.Length, GameRule.Data.HordeStageCount);
        NormalRewardBackground.height = 38 + count * 40;
        for (int i = 0; i < count; ++i)
        {
            var s = stages[i];
            var slot = NGUITools.AddChild(NormalRewardsRoot, NormalSlotTemplate);
            slot.transform.SetLocalPositionY(y);

            var accr = slot.GetComponent<HordeRewardInfoSlotAccessor>();

            accr.Title.text = s.Name;
            accr.Title.color = i < colors.Length ? colors[i] : colors[0];

            // Only gold-type wave rewards are summed, so other reward types add nothing to the
            // shown total.
            var xx = 0;
            foreach (var x in s.HordeWaveRewards.Where(r => r.Type == GoodsType.Gold))
                xx += x.Value;

            accr.Contents.text = Nls.Format("총 {0}골드", xx);

            if (i != count - 1)
            {
                var line = NGUITools.AddChild(NormalRewardsRoot, LineTemplate);
                line.transform.SetLocalPositionY(y - 24);
            }
            y -= 46;
        }

        y = 58f;
        // HordeRankRewards is read with the same index, so it needs at least as many entries as
        // the percent array.
        for (int i = 0; i < GameRule.Data.HordeRankRewardsGradePercent.Length; ++i)
        {
            var slot = NGUITools.AddChild(RankRewardsRoot, RankSlotTemplate);
            slot.transform.SetLocalPositionY(y);

            var accr = slot.GetComponent<HordeRewardInfoSlotAccessor>();

            // The "#%" format multiplies by 100, so a grade of 0.1 is shown as 10%.
            accr.Title.text = Nls.Format("상위 {0}", GameRule.Data.HordeRankRewardsGradePercent[i].ToString("#%"));
            accr.Contents.text = GameRule.Data.HordeRankRewards[i].ToLocaleString();

            if (i != GameRule.Data.HordeRankRewardsGradePercent.Length - 1)
            {
                var line = NGUITools.AddChild(RankRewardsRoot, LineTemplate);
                line.transform.SetLocalPositionY(y - 24);
            }
            y -= 46;
        }

        y = 58f;
        var grades = GameRule.Data.HordeTopRankRewardsGrade;
        for (int i = 0; i < grades.Length; ++i)
        {
            var slot = NGUITools.AddChild(TopRankRewardsRoot, RankSlotTemplate);
            slot.transform.SetLocalPositionY(y);

            var accr = slot.GetComponent<HordeRewardInfoSlotAccessor>();

            // Each entry of grades is the last rank of a bracket. The first row shows one rank,
            // and later rows run from the previous bound plus one, so {1, 3, 10} gives rows for
            // ranks 1, 2-3 and 4-10.
            accr.Title.text = i == 0 ? Nls.Format("{0}위", grades[i]) : Nls.Format("{0}-{1}위", grades[i-1]+1, grades[i]);
            accr.Contents.text = GameRule.Data.HordeTopRankRewards[i].ToLocaleString();

            if (i != grades.Length - 1)
            {
                var line = NGUITools.AddChild(TopRankRewardsRoot, LineTemplate);
                line.transform.SetLocalPositionY(y - 24);
            }
            y -= 46;
        }
    }
}
