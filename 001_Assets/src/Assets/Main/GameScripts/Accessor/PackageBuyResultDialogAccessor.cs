/*
 * Purchase result dialog references: caption, title and message labels, a confirm UIButton, a
 * frame sprite and an Items container object.
 */
using UnityEngine;

/// <summary>
/// パッケージ購入リザルトのアクセサ。
/// </summary>
public class PackageBuyResultDialogAccessor : MonoBehaviour
{
	public UILabel CaptionLabel;
	public UIButton ConfirmButton;
	public UISprite Frame;
	public GameObject Items;
	public UILabel MessageLabel;
	public UILabel TitleLabel;
}
