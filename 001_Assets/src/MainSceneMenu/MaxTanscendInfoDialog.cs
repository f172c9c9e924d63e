/*
 * Lists the max-transcendence rewards per star grade each time the dialog is shown. BuildSlots
 * clears the container and adds one row per entry of the achieved-reward array. Each row pairs
 * that entry with the first-time reward at the same index, and rows stack downward 36 units apart.
 */
using GameCommon.Data;
using UnityEngine;

public class MaxTanscendInfoDialog : UiDialog
{
    public GameObject Slots;
    public GameObject SlotTemplate;

    public override void OnShow(object param)
    {
        BuildSlots();
    }

    public void BuildSlots()
    {
        Slots.DestroyChildAll();

        var achievedReward = GameRule.Data.MaxTranscendenceAchievedRewards;
        var firstAchievedReward = GameRule.Data.MaxTranscendenceFirstAchievedRewards;
        // firstAchievedReward is read with the same index, so it must be at least as long as
        // achievedReward.
        for (int i = 0; i < achievedReward.Length; ++i)
        {
            var slot = NGUITools.AddChild(Slots, SlotTemplate);
            slot.transform.localPosition = Vector3.down * (36 * i);
            slot.SetActive(true);

            var accr = slot.GetComponent<MaxTranscendedRewardTemplateAccessor>();
            accr.FirstReward_ProductSlot.Goods = firstAchievedReward[i];
            // Hides the product slot's own count, because the row shows counts with thousands
            // separators instead. Note that "#,###" formats 0 as an empty string.
            accr.FirstReward_ProductSlot.CountLabel.gameObject.SetActive(false);
            accr.FirstReward_CountLabel.text = firstAchievedReward[i].Value.ToString("#,###");

            accr.Reward_ProductSlot.Goods = achievedReward[i];
            accr.Reward_ProductSlot.CountLabel.gameObject.SetActive(false);
            accr.Reward_CountLabel.text = achievedReward[i].Value.ToString("#,###");

            // The separator line is hidden under the last row only.
            accr.Line.gameObject.SetActive(i < achievedReward.Length - 1);

            // Row i shows i + 1 stars.
            UiUtility.SetStarGradeInfoLeft(accr.StarsRoot, accr.StarTemplate.gameObject, i + 1, 18f);
        }
    }
}
