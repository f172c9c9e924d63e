/*
 * Holds the rank sprites, ranking label and reward list parent for one weekly reward row.
 */
using UnityEngine;

public class EndlessWeeklyRewardInfoAccessor : MonoBehaviour
{
    public UISprite FirstPlace;
    public UISprite RankBack;
    public UILabel Ranking;
    public GameObject RewardList;
}
