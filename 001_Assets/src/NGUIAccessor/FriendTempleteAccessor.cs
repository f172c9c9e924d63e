using UnityEngine;

/// <summary>
/// Holds the comment bubble, name and time labels, and a Spine portrait with its shadow sprite.
/// </summary>
public class FriendTempleteAccessor : MonoBehaviour
{
    public GameObject Comment;
    public UILabel Comment_Label;
    public UILabel Name;
    public UISpine Portrait;
    public UISprite PortraitShadow;
    public UILabel TimeLabel;
}
