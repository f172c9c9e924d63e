/*
 * Holds one CharacterSlot reference, typed as a GameObject rather than a component.
 */
using UnityEngine;

/// <summary>
/// ショップの商品表示で使われるキャラクタースロット用アクセサ。
/// </summary>
public class ShopProductCharacterSlotAccessor : MonoBehaviour
{
	public GameObject CharacterSlot;
}
