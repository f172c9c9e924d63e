/*
 * Holds Inspector-assigned references to a reward entry's first place sprite, rank background,
 * ranking label and reward label.
 */
using UnityEngine;

public class EndlessGuildRewardInfoAccessor : MonoBehaviour
{
    public UISprite FirstPlace;
    public UISprite RankBack;
    public UILabel Ranking;
    public UILabel Reward;
}
