/*
 * Holds Inspector-assigned references for an endless daily reward entry: count and distance
 * labels, back and check sprites for distance and reward, and a ProductSlot.
 */
using UnityEngine;

public class EndlessDailyRewardInfoAccessor : MonoBehaviour
{
    public UILabel Count;
    public UILabel Distance;
    public UISprite DistanceBack;
    public UISprite DistanceCheck;
    public ProductSlot ProductSlot;
    public UISprite Reward;
    public UISprite RewardBack;
    public UISprite RewardCheck;
}
