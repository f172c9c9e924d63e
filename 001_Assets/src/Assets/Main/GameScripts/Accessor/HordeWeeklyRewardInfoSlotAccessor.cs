/*
 * Serialized references to one prize slot's caption, count, name and value labels and its
 * ProductSlot component. Each field stays null until it is assigned in the scene or prefab.
 */
using UnityEngine;

/// <summary>
/// 週刊ランキング賞品画面のスロットのアクセサ
/// </summary>
public class HordeWeeklyRewardInfoSlotAccessor : MonoBehaviour
{
	public UILabel CaptionLabel;
	public UILabel CountLabel;
	public UILabel NameLabel;
	public ProductSlot ProductSlot;
	public UILabel ValueLabel;
}
