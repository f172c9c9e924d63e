/*
 * Holds Inspector-assigned references to an off season entry's rank background, ranking label and
 * reward label.
 */
using UnityEngine;

public class EndlessGuildOffSeasonAccessor : MonoBehaviour
{
    public UISprite RankBack;
    public UILabel Ranking;
    public UILabel Reward;
}
