using UnityEngine;

/// <summary>
/// Holds references for a confirm dialog: a frame with its labels and line sprite, plus cancel and
/// confirm buttons.
/// </summary>
public class GachaConfirmDialogAccessor : MonoBehaviour
{
	public GameObject Frame;
	public UISprite Frame_Background;
	public UILabel Frame_ItemLabel;
	public UILabel Frame_Label;
	public UISprite Frame_LineYellow;
	public UILabel Frame_RemainLabel;
	public UIButton GachaCancelButton;
	/// <summary>
	/// The confirm button's background, icon and both labels are exposed separately so each can be
	/// changed on its own.
	/// </summary>
	public UIButton GachaConfirmButton;
	public UISprite GachaConfirmButton_Background;
	public UISprite GachaConfirmButton_Icon;
	public UILabel GachaConfirmButton_Label;
	public UILabel GachaConfirmButton_RubyLabel;
}
