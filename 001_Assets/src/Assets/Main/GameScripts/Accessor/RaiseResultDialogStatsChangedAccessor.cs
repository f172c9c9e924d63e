/*
 * Holds two arrow objects, one for attack power and one for level.
 */
using UnityEngine;

/// <summary>
/// 重ね強化リザルトの状態変化点滅のアクセサ
/// </summary>
public class RaiseResultDialogStatsChangedAccessor : MonoBehaviour
{
	public GameObject AttackPowerArrow;
	public GameObject LevelArrow;
}
