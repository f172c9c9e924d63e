/*
 * Result member slot references: portrait and shadow, exp slider and label, level label and
 * level-up image. It also holds a level-up effect object with four separate element objects, each
 * of which has to be assigned on its own.
 */
using UnityEngine;

/// <summary>
/// リザルトで表示するキャラクター用スロットのアクセサ。
/// </summary>
public class ResultMemberSlotAccessor : MonoBehaviour
{
	public CharacterPortrait CharacterPortrait;
	public UISprite CharacterShadow;
	public UISlider ExpBar;
	public UILabel ExpLabel;
	public UILabel LevelLabel;
	public GameObject LevelUpFx;
	public GameObject LevelUpFx_Element1;
	public GameObject LevelUpFx_Element2;
	public GameObject LevelUpFx_Element3;
	public GameObject LevelUpFx_Element4;
	public UISprite LevelUpImage;
}
