/*
 * Material slot references: a CharacterSlot, an exp label, a power-up object with its overlay
 * label, and a SlotCursor.
 */
using UnityEngine;

/// <summary>
/// 重ね強化のマテリアルスロット用アクセサ。
/// </summary>
public class RaiseMaterialTemplateAccessor : MonoBehaviour
{
	public CharacterSlot CharacterSlot;
	public UILabel ExpLabel;
	public GameObject PowerUp;
	public UILabel PowerUp_OverlayLabel;
	public SlotCursor SlotCursor;
}
