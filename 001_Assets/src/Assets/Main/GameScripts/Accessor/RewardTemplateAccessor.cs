/*
 * Reward entry: an Effect object and a ProductSlot component.
 */
using UnityEngine;

/// <summary>
/// 報酬テンプレート用アクセサ。
/// </summary>
public class RewardTemplateAccessor : MonoBehaviour
{
	public GameObject Effect;
	public ProductSlot ProductSlot;
}
