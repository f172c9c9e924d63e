/*
 * Push notification dialog references. Four UIButtons cover agree and disagree for regular and
 * night pushes, and each button is paired with its own checked sprite. Left and right panels each
 * hold a frame sprite, a label and a description.
 */
using UnityEngine;

/// <summary>
/// プッシュ通知設定ダイアログのアクセサ。
/// </summary>
public class PushAgreementDialogAccessor : MonoBehaviour
{
	public GameObject Buttons;
	/// <summary>
	/// Each of the four buttons has its own CheckedSprite field, so the checked look is set per
	/// button rather than through one shared toggle.
	/// </summary>
	public UIButton NightPushAgreeButton;
	public UISprite NightPushAgreeButton_CheckedSprite;
	public UIButton NightPushDisAgreeButton;
	public UISprite NightPushDisAgreeButton_CheckedSprite;
	public UIButton PushAgreeButton;
	public UISprite PushAgreeButton_CheckedSprite;
	public UIButton PushDisagreeButton;
	public UISprite PushDisagreeButton_CheckedSprite;
	public GameObject Frame;
	public GameObject Left;
	public UILabel Left_Description;
	public UISprite Left_Frame;
	public UILabel Left_Label;
	public GameObject Right;
	public UILabel Right_Description;
	public UISprite Right_Frame;
	public UILabel Right_Label;
}
