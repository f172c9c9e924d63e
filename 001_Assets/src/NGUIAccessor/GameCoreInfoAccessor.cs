using UnityEngine;

/// <summary>
/// Holds the hit background, health slider and count, icon and skill texture and description for
/// one info panel.
/// </summary>
public class GameCoreInfoAccessor : MonoBehaviour
{
	public UISprite HitBg;
	public UISlider HpBar;
	public UILabel HpCount;
	public UITexture Icon;
	public UILabel SkillDescription;
	public UITexture SkillIcon;
}
