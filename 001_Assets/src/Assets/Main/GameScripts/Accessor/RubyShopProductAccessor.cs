/*
 * One shop product entry: background, bonus and button sprites, price, bonus count and count
 * labels, a price unit sprite and a first-order bonus object.
 */
using UnityEngine;

/// <summary>
/// アイテム。
/// </summary>
public class RubyShopProductAccessor : MonoBehaviour
{
	public UISprite Background;
	public UISprite Bonus;
	public UILabel BonusCount;
	public UISprite Button;
	public UILabel PriceLabel;
	public UISprite PriceUnit;
	public UILabel Count;

	// 初回購入効果。
	public GameObject FirstOrderBonus;
}
