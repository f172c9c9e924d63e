using UnityEngine;

/// <summary>
/// Holds references for one hall-of-fame guild row: join, auto-join and cannot-join buttons, guild
/// and leader groups, member count, reputation and visit button.
/// </summary>
public class GuildHallOfFameSlotTemplateAccessor : MonoBehaviour
{
	public GameObject Offset;
	/// <summary>
	/// Three separate join buttons are held; the code here does not pick which one is shown.
	/// </summary>
	public UIButton AutoJoinButton;
	public UIButton CannotJoinButton;
	public GameObject Guild;
	public UISprite Guild_Mark;
	public UILabel Guild_Name;
	public UILabel Guild_Ranking;
	public UIButton JoinButton;
	/// <summary>
	/// The leader group has level and name labels and a profile sprite with a texture inside it.
	/// </summary>
	public GameObject Leader;
	public UILabel Leader_Level;
	public UILabel Leader_Name;
	public UISprite Leader_Profile;
	public UITexture Leader_Profile_Texture;
	public UILabel MemberCount;
	public UILabel Reputation;
	public UIButton VisitButton;
}
