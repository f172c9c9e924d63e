/*
 * Dialog references for the single and multiple gacha buttons. Each has a group object, an inner
 * UIButton with its label, a name label and a description. Only the multiple variant has a
 * SubDescription object.
 */
using UnityEngine;

/// <summary>
/// ダイヤ交換のガチャダイアログ
/// </summary>
public class RubyGachaDialogAccessor : MonoBehaviour
{
	public GameObject MultipleGachaButton;
	public UILabel MultipleGachaButton_Description;
	public UIButton MultipleGachaButton_GachaButton;
	public UILabel MultipleGachaButton_GachaButton_Label;
	public UILabel MultipleGachaButton_Label;
	public GameObject MultipleGachaButton_SubDescription;
	public GameObject SingleGachaButton;
	public UILabel SingleGachaButton_Description;
	public UIButton SingleGachaButton_GachaButton;
	public UILabel SingleGachaButton_GachaButton_Label;
	public UILabel SingleGachaButton_Label;
}
