using UnityEngine;

/// <summary>
/// Holds the background, lock icon, portrait and name, rank and time labels of one region menu
/// entry.
/// </summary>
public class EventRegionMenuAccessor : MonoBehaviour
{
    public UISprite Background;
    public CharacterPortrait CharacterPortrait;
    public UISprite LockIcon;
    public UILabel NameLabel;
    public UILabel RankLabel;
    public UILabel TimeLabel;
}
