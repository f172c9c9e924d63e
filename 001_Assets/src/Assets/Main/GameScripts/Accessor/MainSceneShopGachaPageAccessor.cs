/*
 * Gacha page references. The fame gacha button comes with background, name, description, price,
 * price icon and a festival tag object. The promotion area has a background, a slot container, a
 * scroll bar and a template typed as GachaPromotionSlotTemplateAccessor. A ruby gacha button with
 * its background completes the set.
 */
using UnityEngine;

/// <summary>
/// ガチャ画面用アクセサ。
/// </summary>
public class MainSceneShopGachaPageAccessor : MonoBehaviour
{
	public UIButton FameGachaButton;
	public UISprite FameGachaButton_Backgorund;
	public UILabel FameGachaButton_Description;
	public UILabel FameGachaButton_Name;
	public UILabel FameGachaButton_Price;
	public UISprite FameGachaButton_PriceIcon;
	public GameObject FameGachaButton_TagHeroFestival;
	public GameObject Promotion;
	public UISprite Promotion_Background;
	public GachaPromotionSlotTemplateAccessor Promotion_GachaPromotionSlotTemplate;
	public GameObject Promotion_Slots;
	public UIScrollBar Promotion_SlotsScrollBar;
	public UIButton RubyGachaButton;
	public UISprite RubyGachaButton_Backgorund;
}
