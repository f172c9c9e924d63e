/*
 * Serialized references for the league dialog in two named groups. The placement group has the
 * mark sprite, the placement label and a UISpine wing. The detail group has the last-week rank and
 * record labels, a detail label and a no-record label.
 */
using UnityEngine;

/// <summary>
/// リーグ報酬配布ダイアログのアクセサ
/// </summary>
public class LeaguePlacementDialogAccessor : MonoBehaviour
{
	public GameObject LeaguePlacement;
	public UISprite LeagueMark;
	public UILabel LeaguePlacementLabel;
	public UISpine Wing;
	public GameObject LeaguePlacementDetail;
	public UILabel LastWeekRank;
	public UILabel LastWeekRecord;
	public UILabel LeagueDetailLabel;
	public UILabel NoRecordLabel;
}
