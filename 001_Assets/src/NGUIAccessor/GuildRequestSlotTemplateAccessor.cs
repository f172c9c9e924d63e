using UnityEngine;

/// <summary>
/// Holds the offset, cancel button, guild mark icon, time label and name of one sent-request row.
/// </summary>
public class GuildRequestSlotTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	public UIButton CancelButton;
	public GameObject GuildMark;
	public UISprite GuildMark_Icon;
	public GameObject InfoPanel;
	public UILabel InfoPanel_TimeLabel;
	public UILabel Name;
}
