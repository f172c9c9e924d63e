using UnityEngine;

/// <summary>
/// Holds references for a league placement dialog: a placement group with mark, label and Spine
/// wing, and a detail group with last-week rank and record labels.
/// </summary>
public class GuildLeaguePlacementDialogAccessor : MonoBehaviour
{
	public GameObject LeaguePlacement;
	public UILabel GuildNameLabel;
	public UISprite LeagueMark;
	public UILabel LeaguePlacementLabel;
	public UISpine Wing;
	public GameObject LeaguePlacementDetail;
	public UILabel LastWeekGuildRank;
	public UILabel LastWeekGuildRecord;
	public UILabel LastWeekMyRank;
	public UILabel LastWeekMyRecord;
	public UILabel LeagueDetailLabel;
	/// <summary>
	/// Two separate labels for the no-record case, one for the guild and one for the user.
	/// </summary>
	public UILabel NoGuildRecordLabel;
	public UILabel NoMyRecordLabel;
}
