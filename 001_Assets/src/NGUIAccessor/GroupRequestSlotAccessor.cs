using UnityEngine;

/// <summary>
/// Holds the character slot, name label, request and visit buttons and background of one request
/// row.
/// </summary>
public class GroupRequestSlotAccessor : MonoBehaviour
{
	public CharacterSlot CharacterSlot;
	public UILabel NameLabel;
	public UIButton RequestButton;
	public UIButton VisitButton;
	public UISprite Background;
}
