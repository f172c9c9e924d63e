/*
 * One slot of the leave confirmation dialog: channel count and user name labels, a profile
 * texture, a photo object, a character slot prefab object, and OK and cancel buttons.
 */
using UnityEngine;

/// <summary>
/// プライベートチャットの退室確認ダイアログのスロットアクセサ.
/// </summary>
public class PrivateChatConfirmDialogSlotTemplateAccessor : MonoBehaviour
{
	public UILabel ChannelCount;
	public GameObject CharacterSlotPrefab;
	public UIButton ConfirmCancelButton;
	public UIButton ConfirmOkButton;
	public GameObject Photo;
	public UITexture ProfileTexture;
	public UILabel UserName;
}
