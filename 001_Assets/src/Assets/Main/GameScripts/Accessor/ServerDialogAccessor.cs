/*
 * Server dialog references. ServerItem is a single UILabel beside the ServerList object, alongside
 * a cancel button, caption label and frame.
 */
using UnityEngine;

/// <summary>
/// サーバー選択ダイアログのアクセサ
/// </summary>
public class ServerDialogAccessor : MonoBehaviour
{
	public UIButton ButtonCancel;
	public UILabel CaptionLabel;
	public UISprite Frame;
	public UILabel ServerItem;
	public GameObject ServerList;
}
