using UnityEngine;

/// <summary>
/// Holds the character slot, count label, glow and overlay sprites and cursor of one material slot.
/// </summary>
public class EvolveMaterialSlotTemplateAccessor : MonoBehaviour
{
	public CharacterSlot CharacterSlot;
	public UILabel CountLabel;
	public UISprite Glow;
	public UISprite Overlay;
	public SlotCursor SlotCursor;
}
