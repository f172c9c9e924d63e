using UnityEngine;

/// <summary>
/// Holds the photo object, name and time labels, comment bubble, request and visit buttons and
/// background of one friend row.
/// </summary>
public class FacebookFriendSlotAccessor : MonoBehaviour
{
	public GameObject Photo;
	public UILabel NameLabel;
	public UILabel TimeLabel;
	public GameObject Comment;
	public UISprite Comment_Frame;
	public UILabel Comment_Label;
	public UIButton RequestButton;
	public UIButton VisitButton;
	public UISprite Background;
}
