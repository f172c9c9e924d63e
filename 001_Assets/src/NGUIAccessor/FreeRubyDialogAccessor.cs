using UnityEngine;

/// <summary>
/// Holds the take button, caption and description labels, a portrait panel and current and maximum
/// count labels for a dialog.
/// </summary>
public class FreeRubyDialogAccessor : MonoBehaviour
{
	public UIButton ButtonTake;
	public UILabel CaptionLabel;
	public UILabel DescLabel;
	public GameObject Frame;
	public GameObject Frame_Panel;
	public CharacterPortrait Frame_Panel_CharacterPortrait;
	public UILabel Frame_RubyCountLabel;
	public UILabel Frame_RubyMaxCountLabel;
}
