/*
 * Holds the sprites and labels for one ranking row; it carries no logic of its own.
 */
using UnityEngine;

public class EndlessRankingSlotAccessor : MonoBehaviour
{
    public UISprite Cover;
    public UILabel DistanceLabel;
    public UISprite Line;
    public UILabel NameLabel;
    public UISprite Profile;
    public UILabel RankLabel;
    public UISprite VisitButton;
}
