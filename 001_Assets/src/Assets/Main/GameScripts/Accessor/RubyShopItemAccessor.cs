/*
 * References for one shop item entry: background, icon, price background and price unit sprites, a
 * price label, a count label with prefix and unit, and a bonus tag with its label and unit.
 */
using UnityEngine;

/// <summary>
/// アイテム。
/// </summary>
public class RubyShopItemAccessor : MonoBehaviour
{
	public UISprite Background;
	public UILabel BonusLabel;
	public UISprite BonusTag;
	public UILabel BonusUnit;
	public UILabel CountLabel;
	public UILabel CountPrefix;
	public UILabel CountUnit;
	public UISprite Icon;
	public UISprite PriceBackground;
	public UILabel PriceLabel;
	public UISprite PriceUnit;
}
