/*
 * Package entry: a character slot prefab object, a count label and an icon texture.
 */
using UnityEngine;

/// <summary>
/// ショップの商品スロット（パッケージ）で使われる同梱アイテム表示用アクセサ。
/// </summary>
public class ShopProductPackageTemplateAccessor : MonoBehaviour
{
	public GameObject CharacterSlotPrefab;
	public UILabel CountLabel;
	public UITexture Icon;
}
