/*
 * Holds every widget of one shop product button, grouped by name into character, default, item,
 * lock, package and empty layouts, plus a shared Contents object. The default layout carries the
 * blink, character slot prefab, cost, icon, name, notice, discount tag and purchase cool time tag
 * parts. The package layout has two lines, its own products container and a template typed as
 * ShopProductPackageTemplateAccessor.
 */
using UnityEngine;

/// <summary>
/// ショッピングの商品スロットのアクセサ
/// </summary>
public class ShopProductButtonAccessor : MonoBehaviour
{
	public GameObject Contents;

	public GameObject Characters;
	public GameObject Characters_CharacterSlots;
	public UILabel Characters_Description;
	/// <summary>
	/// Typed as ShopProductCharacterSlotAccessor, which holds only a CharacterSlot GameObject.
	/// </summary>
	public ShopProductCharacterSlotAccessor Characters_SlotTemplate;

	public GameObject Default;
	public UISprite Default_Blink;
	public GameObject Default_CharacterSlotPrefab;

	public GameObject Default_Cost;
	public UISprite Default_Cost_Background;
	public UISprite Default_Cost_Icon;
	public UILabel Default_Cost_Label;
	public UILabel Default_Cost_TextLabel;

	public UITexture Default_Icon;
	public UILabel Default_Name;

	public GameObject Default_Notice;
	public UILabel Default_Notice_Label;

	public GameObject Default_TagDiscount;
	public UILabel Default_TagDiscount_RateLabel;

	public GameObject Default_TagPurchaseCoolTime;
	public UISprite Default_TagPurchaseCoolTime_Icon;
	public UILabel Default_TagPurchaseCoolTime_Label;

	public GameObject Item;
	public UILabel Item_Description;
	public UILabel Item_SubDescription;

	public GameObject Lock;
	public UILabel Lock_SoldoutLabel;

	public GameObject Package;
	public UILabel Package_Description;
	public UISprite Package_Line1;
	public UISprite Package_Line2;
	/// <summary>
	/// Written as UnityEngine.GameObject, which is the same type as the GameObject fields around
	/// it.
	/// </summary>
	public UnityEngine.GameObject Package_Products;
	public ShopProductPackageTemplateAccessor Package_ProductTemplate;

	public GameObject Empty;
}
