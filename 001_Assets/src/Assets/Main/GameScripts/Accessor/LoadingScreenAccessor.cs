/*
 * Loading screen references in two parts. The character info part has background, portrait, name,
 * description, skill and leader-skill text, a gacha-only marker, and a star template with its
 * root. The other part is a progress slider with percent and status labels, plus a tip image and
 * label. Every member is a public serialized field with no logic. An unassigned field reads as
 * null, so code that touches one must allow for that.
 */
using UnityEngine;

/// <summary>
/// ロード画面のアクセサ。
/// </summary>
public class LoadingScreenAccessor : MonoBehaviour
{
	public GameObject CharacterInfo;
	public UILabel CharacterInfo_ActiveSkillDesc;
	public UITexture CharacterInfo_ActiveSkillIcon;
	public UILabel CharacterInfo_ActiveSkillName;
	public UITexture CharacterInfo_Background;
	public UISprite CharacterInfo_BackgroundElement;
	public CharacterPortrait CharacterInfo_CharacterPortrait;
	public UILabel CharacterInfo_Description;
	public GameObject CharacterInfo_GachaOnly;
	public GameObject CharacterInfo_LeaderSkillInfoPrefabInstance;
	public UILabel CharacterInfo_LeaderSkillText;
	public UILabel CharacterInfo_Name;
	public UILabel CharacterInfo_NamePrefix;
	public UILabel CharacterInfo_SkillText;
	/// <summary>
	/// A single star sprite template; CharacterInfo_StarsRoot is a separate GameObject field.
	/// </summary>
	public UISprite CharacterInfo_StarImageTemplate;
	public GameObject CharacterInfo_StarsRoot;
	public UISlider ProgressBar;
	public UILabel ProgressBar_PercentLabel;
	public UILabel ProgressBar_StatusLabel;
	public UITexture TipImage;
	public UILabel TipLabel;
}
