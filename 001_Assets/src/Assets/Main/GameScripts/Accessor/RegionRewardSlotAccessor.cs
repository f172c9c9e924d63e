/*
 * Region reward slot: check and overlay sprites plus a ProductSlot.
 */
using UnityEngine;

/// <summary>
/// リージョン報酬用スロットのアクセサ
/// </summary>
public class RegionRewardSlotAccessor : MonoBehaviour
{
	public UISprite Check;
	public UISprite Overlay;
	public ProductSlot ProductSlot;
}
