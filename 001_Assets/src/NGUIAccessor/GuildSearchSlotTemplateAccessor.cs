using UnityEngine;

/// <summary>
/// Holds references for one search result row: join, auto-join and cannot-join buttons, guild mark
/// icon, notice label, member count, name and visit button.
/// </summary>
public class GuildSearchSlotTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	public UIButton AutoJoinButton;
	public UIButton CannotJoinButton;
	public GameObject GuildMark;
	public UISprite GuildMark_Icon;
	public GameObject InfoPanel;
	/// <summary>
	/// The notice text sits under the InfoPanel group object.
	/// </summary>
	public UILabel InfoPanel_Notice;
	public UIButton JoinButton;
	public UILabel MemberCount;
	public UILabel Name;
	public UIButton VisitButton;
}
