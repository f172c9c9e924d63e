/*
 * Holds Inspector-assigned references for a guild ranking row: cover, line and visit sprites, and
 * distance, name and rank labels.
 */
using UnityEngine;

public class EndlessGuildRankingSlotAccessor : MonoBehaviour
{
    public UISprite Cover;
    public UILabel DistanceLabel;
    public UISprite Line;
    public UILabel NameLabel;
    public UILabel RankLabel;
    /// <summary>
    /// Typed as UISprite, not UIButton.
    /// </summary>
    public UISprite VisitButton;
}
