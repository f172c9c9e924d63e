/*
 * References for one item slot: a CharacterSlot component, plus a separate gold slot object with
 * its value label.
 */
using UnityEngine;

/// <summary>
/// ダイヤのドリームバトンの確認ダイアログの商品スロット
/// </summary>
public class JackpotBoxDialogItemSlotTemplateAccessor : MonoBehaviour
{
	public CharacterSlot CharacterSlot;
	public GameObject GoldSlot;
	public UILabel GoldSlot_ValueLabel;
}
