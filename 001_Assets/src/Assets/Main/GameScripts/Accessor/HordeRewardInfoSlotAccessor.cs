/*
 * Holds two serialized label references for one reward info slot, with no logic of its own.
 */
using UnityEngine;

/// <summary>
/// ホルデの報酬スロットのアクセサ
/// </summary>
public class HordeRewardInfoSlotAccessor : MonoBehaviour
{
	public UILabel Contents;
	public UILabel Title;
}
