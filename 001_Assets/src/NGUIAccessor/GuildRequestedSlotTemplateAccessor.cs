using UnityEngine;

/// <summary>
/// Holds the offset, cancel and confirm buttons, character slot, time label, name and visit button
/// of one received-request row.
/// </summary>
public class GuildRequestedSlotTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	public UIButton CancelButton;
	public CharacterSlot CharacterSlot;
	public UIButton ConfirmButton;
	public GameObject InfoPanel;
	public UILabel InfoPanel_TimeLabel;
	public UILabel Name;
	public UIButton VisitButton;
}
