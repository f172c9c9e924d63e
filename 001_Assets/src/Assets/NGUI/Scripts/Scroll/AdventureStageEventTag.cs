/*
 * Setting StageId shows a festival bonus badge for that stage. For the key chance and for the gold
 * ratio, it takes the larger of the stage reward and the region reward. A key bonus takes
 * precedence over a gold bonus, and with neither the whole object is hidden.
 */
using UnityEngine;
using GameCommon.Data;
using System;

public class AdventureStageEventTag : MonoBehaviour
{
    public UISprite Icon;
    public UILabel BonusLabel;

    int _stageId;
    public int StageId
    {
        get { return _stageId; }
        set
        {
            _stageId = value;

            var stage = Stage.Table[_stageId];

            var stageReward = FestivalManager.Instance.StageRewardContext.GetStageReward(G.Uc, stage.Id);
            // A missing reward counts as 0, which never wins over a positive value from the other
            // source.
            var keyForStage = stageReward == null ? 0.0f : stageReward.KeyBonusProbability;
            var goldForStage = stageReward == null ? 0.0f : stageReward.GoldBonusRatio;

            var regionReward = FestivalManager.Instance.RegionRewardContext.GetRegionReward(G.Uc, stage.ParentRegion.Id);
            var keyForRegion = regionReward == null ? 0.0f : regionReward.KeyBonusProbability;
            var goldForRegion = regionReward == null ? 0.0f : regionReward.GoldBonusRatio;

            var key = Math.Max(keyForStage, keyForRegion);
            var gold = Math.Max(goldForStage, goldForRegion);

            if (key > 0.0f)
            {
                this.gameObject.SetActive(true);
                Icon.spriteName = "Icon_Event_Key";
                // A key probability of 0.25 is shown as "+25%".
                BonusLabel.text = string.Format("+{0:0%}", key);
            }
            else if (gold > 0.0f)
            {
                this.gameObject.SetActive(true);
                Icon.spriteName = "Icon_Event_Gold";
                // The gold value is a ratio added to 1, so 0.5 is shown as "x1.5".
                BonusLabel.text = string.Format("x{0:F1}", 1.0f + gold);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
