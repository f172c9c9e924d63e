/*
 * References for one leader skill entry. The harmonic variant is a UIButton with its own sprite,
 * button label and description label. The normal variant is a plain GameObject with a single
 * description label.
 */
using UnityEngine;

/// <summary>
/// リーダースキル情報のアクセサ
/// </summary>
public class LeaderSkillInfoTemplateAccessor : MonoBehaviour
{
	public UIButton HarmonicLeaderEffect;
	public UISprite HarmonicLeaderEffect_Button;
	public UILabel HarmonicLeaderEffect_ButtonLabel;
	public UILabel HarmonicLeaderEffect_DescLabel;
	public GameObject NormalLeaderEffect;
	public UILabel NormalLeaderEffect_DescLabel;
}
