using UnityEngine;

/// <summary>
/// Holds the character slot, name, confirm-ok, confirm-cancel and visit buttons and background of
/// one received-request row.
/// </summary>
public class GroupRequestedSlotAccessor : MonoBehaviour
{
	public CharacterSlot CharacterSlot;
	public UILabel NameLabel;
	public UIButton ConfirmOkButton;
	public UIButton VisitButton;
	public UIButton ConfirmCancelButton;
	public UISprite Background;
}
