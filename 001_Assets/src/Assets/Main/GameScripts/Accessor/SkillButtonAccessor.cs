/*
 * Skill button references: active, base, border and disable sprites, a cooldown gauge with its
 * label and label background, a name label, and icon and profile textures.
 */
using UnityEngine;

/// <summary>
/// スキルボタンのアクセサ。
/// </summary>
public class SkillButtonAccessor : MonoBehaviour
{
	public UISprite Active;
	public UISprite Base;
	public UISprite Border;
	public UISprite CoolDownGauge;
	public UILabel CoolDownLabel;
	public UISprite CoolDownLabelBg;
	public UISprite Disable;
	public UITexture Icon;
	public UILabel Name;
	public UITexture Profile;
}
