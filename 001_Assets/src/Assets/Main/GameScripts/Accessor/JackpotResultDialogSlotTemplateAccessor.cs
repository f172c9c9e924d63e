/*
 * Pairs a frame sprite with a ProductSlot component for one result slot.
 */
using UnityEngine;

/// <summary>
/// ダイヤのドリームバトンのリザルトUIのスロット
/// </summary>
public class JackpotResultDialogSlotTemplateAccessor : MonoBehaviour
{
	public UISprite Frame;
	public ProductSlot ProductSlot;
}
