/*
 * Language dialog references. LocaleItem is a single UILabel beside the LocaleList object, and
 * ToggleAutoUpdate is a UIToggle that holds a checked state.
 */
using UnityEngine;

/// <summary>
/// 言語選択ダイアログのアクセサ
/// </summary>
public class LocaleDialogAccessor : MonoBehaviour
{
	public UIButton ButtonClose;
	public UILabel CaptionLabel;
	public UISprite Frame;
	public UILabel LocaleItem;
	public GameObject LocaleList;
	public UIToggle ToggleAutoUpdate;
}
