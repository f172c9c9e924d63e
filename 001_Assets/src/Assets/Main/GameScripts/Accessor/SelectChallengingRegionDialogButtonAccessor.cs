/*
 * Button references for the area picker: name, description, condition and info labels, and image,
 * lock and event tag sprites. It also holds a preparing object and a stamina group with a slider,
 * an icon and a label.
 */
using UnityEngine;

/// <summary>
/// 挑戦するエリア選択ＵＩで使われるボタンのアクセサ。
/// </summary>
public class SelectChallengingRegionDialogButtonAccessor : MonoBehaviour
{
	public UILabel ConditionLabel;
	public UILabel DescriptionLabel;
	public UISprite EventTag;
	public UISprite Image;
	public UILabel InfoLabel;
	public UISprite LockImage;
	public UILabel NameLabel;
	public GameObject Preparing; // 準備中。
	public GameObject RaidStamina; // 協力プレイスタミナ。
	public UISlider RaidStamina_Bar;
	public UISprite RaidStamina_Icon;
	public UILabel RaidStamina_Label;
}
