/*
 * Three label references: attack power value, level and max level.
 */
using UnityEngine;

/// <summary>
/// 限界突破情報のアクセサー
/// </summary>
public class RaiseDialogStatsAccessor : MonoBehaviour
{
	public UILabel AttackPowerValue;
	public UILabel LevelLabel;
	public UILabel MaxLevelLabel;
}
