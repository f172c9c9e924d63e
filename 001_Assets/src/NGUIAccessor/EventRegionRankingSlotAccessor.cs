using UnityEngine;

/// <summary>
/// Holds the character slot, divider line and name, rank and score labels of one ranking row.
/// </summary>
public class EventRegionRankingSlotAccessor : MonoBehaviour
{
    public CharacterSlot CharacterSlot;
    public UISprite Line;
    public UILabel NameLabel;
    public UILabel RankLabel;
    public UILabel ScoreLabel;
}
