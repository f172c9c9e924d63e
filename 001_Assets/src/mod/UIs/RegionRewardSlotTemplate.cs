/*
 * Builds one region's row of clear rewards. The background is widened and the info group shifted
 * by 70 units for each slot beyond four. One copy of the reward template is made per reward, and
 * rewards are marked as received once the player's rank exceeds the region's ordinal number.
 */
using System;
using UnityEngine;
using GameCommon.Data;
using Core.Utility;

public class RegionRewardSlotTemplate : MonoBehaviour
{
    public UISprite Background;
    public GameObject InfoGroup;
    public UILabel ClearInfoLabel;
    public GameObject Rewards;
    public RegionRewardSlotAccessor RewardTemplate;

    private Action<int> _onStartStage;

    public void ConstructSlot(Region region, float slotMax)
    {
        // For example, slotMax 6 gives extend 140, so the width is 655 and the info group sits at
        // x -640. Values below 4 shrink the row.
        var extend = (slotMax - 4) * 70;

        Background.width = Mathf.FloorToInt(515 + extend);
        Utility.SetLocalPositionX(InfoGroup.transform, -500 - extend);

        var rewards = region.GetClearRewards();
        // A rank above the region's ordinal means this region's rank-up, and so its rewards, have
        // already happened.
        var alreadyGiven = G.Uc.User.Rank > region.OrdinalNumber;
        ClearInfoLabel.text = alreadyGiven ? Nls.Str("이미 모든 보상을 받았습니다.") : Nls.Str("전체 스테이지 클리어 시 획득");
        var i = 0;

        foreach (var reward in rewards)
        {
            var instance = NGUITools.AddChild(Rewards, RewardTemplate.gameObject);
            // Raises the clone's widget depth by 50 so it draws above the row.
            NGUITools.AdjustDepth(instance, 50);
            // Places rewards leftward from zero: the first at 0, the second at -70, and so on.
            instance.transform.localPosition = new Vector3(i * -70, 0);
            instance.transform.localScale = RewardTemplate.transform.localScale;
            instance.SetActive(true);

            var rewardAccessor = instance.GetComponent<RegionRewardSlotAccessor>();
            rewardAccessor.ProductSlot.Goods = reward;

            if (reward.Type == GoodsType.Character)
            {
                rewardAccessor.ProductSlot.CharacterSlot.BindClickToDetailDialog(true);
            }
            else if (reward.Type == GoodsType.SoulStone)
            {
                rewardAccessor.ProductSlot.SoulStoneSlot.BindClickToDetailDialog(true);
                // The soul stone count label is shown only for rewards already received.
                rewardAccessor.ProductSlot.CountLabel.gameObject.SetActive(alreadyGiven);
            }
            else
            {
                rewardAccessor.ProductSlot.IconFrame.gameObject.SetActive(true);
            }

            if (alreadyGiven)
            {
                rewardAccessor.Overlay.gameObject.SetActive(true);
                rewardAccessor.Check.gameObject.SetActive(true);
            }

            i++;
        }
    }
}
