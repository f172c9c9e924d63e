/*
 * Sell slot references: a CharacterSlot, a gacha-only label with a separate shadow label, and a
 * SlotCursor.
 */
using UnityEngine;

/// <summary>
/// キャラ売却用のスロットのアクセサ。
/// </summary>
public class SellSlotTemplateAccessor : MonoBehaviour
{
	public CharacterSlot CharacterSlot;
	public UILabel GachaOnlyLabel;
	public UILabel GachaOnlyLabelShadow;
	public SlotCursor SlotCursor;
}
