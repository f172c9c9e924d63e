/*
 * Gathers the widget references of one inventory slot, so code can switch icons, overlays, labels
 * and state markers through a single component. Every member is a public field that Unity
 * serializes. There are no methods, so all display logic sits in the code that holds this
 * component. Renaming a field drops the reference already stored for it in scenes and prefabs.
 */
using UnityEngine;

/// <summary>
/// インベントリのスロットのアクセサ
/// </summary>
public class InventorySlotAccessor : MonoBehaviour
{
	public GameObject ActiveSkillIcon;
	/// <summary>
	/// The active-skill icon has active and inactive variants, each with its own icon and label.
	/// The active icon is a UITexture, while the inactive one is a UISprite.
	/// </summary>
	public GameObject ActiveSkillIcon_Active;
	public UITexture ActiveSkillIcon_Active_Icon;
	public UILabel ActiveSkillIcon_Active_Label;
	public GameObject ActiveSkillIcon_Inactive;
	public UISprite ActiveSkillIcon_Inactive_Icon;
	public UILabel ActiveSkillIcon_Inactive_Label;
	public UILabel BottomNumber;
	public CharacterSlot CharacterSlot;
	public UISprite EvolveMaterialIcon;
	public UISprite ExpMaterialIcon;
	public UISprite Favorite;
	public UISprite Glow;
	public UISprite New;
	public UISprite Overlay;
	public UISprite OverlayBottom;
	public GameObject RemoveIcon;
	public GameObject SpecialMessage;
	public UISprite SpecialFrame;
	public UILabel SpecialLabel;
	public GameObject State; // 手持ち中
	public UISprite State_Icon;
	public UILabel State_Icon_Number;
	public GameObject State_Label;
	/// <summary>
	/// The state label is built from a back label, a front label and a glow sprite.
	/// </summary>
	public UILabel State_Label_Back;
	public UILabel State_Label_Front;
	public UISprite State_Label_Glow;
	public UISprite Toggle;
}
