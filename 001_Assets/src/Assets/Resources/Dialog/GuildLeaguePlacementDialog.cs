/*
 * Announces which endless guild league a guild was placed in, with last week's guild and personal
 * records and ranks, then plays a wing animation. OnShow starts ProcessShow as a coroutine, which
 * fills the labels first and loads the spine model afterward.
 */
using GameCommon.Data;
using System.Collections;
using UnityEngine;

public class GuildLeaguePlacementDialog : UiDialog
{
	public class Argument
	{
		public EndlessGuildLeagueType League;
		public string GuildName;
		/// <summary>
		/// A negative record means none, and the matching none label is then shown.
		/// </summary>
		public int LastWeekGuildRecord;
		public int LastWeekMyRecord;
		public int? LastWeekGuildRank;
		public int? LastWeekMyRank;
	}

	public GuildLeaguePlacementDialogAccessor A;

	public override void OnShow(object param)
	{
		var arg = (Argument)param;
		StartCoroutine(ProcessShow(arg));
	}

	public IEnumerator ProcessShow(Argument arg)
	{
		A.LeagueMark.spriteName = arg.League.GetSpriteName();

		A.GuildNameLabel.text = Core.Utility.Nls.Format("{0} 길드는", arg.GuildName);
		A.LeaguePlacementLabel.text = Core.Utility.Nls.Format("{0}에 배치되었습니다", arg.League.ToLocaleString());
		// The guild record is shown only when positive; the # format would print nothing for 0.
		A.LastWeekGuildRecord.text = arg.LastWeekGuildRecord > 0 ? string.Format("{0:#}m", arg.LastWeekGuildRecord) : string.Empty;
		// A rank appears only when it is known and the matching record is non-negative.
		A.LastWeekGuildRank.text = arg.LastWeekGuildRank != null && arg.LastWeekGuildRecord >= 0 ? Core.Utility.Nls.Format("({0}위)", arg.LastWeekGuildRank.ToString()) : string.Empty;
		A.NoGuildRecordLabel.text = arg.LastWeekGuildRecord >= 0 ? string.Empty : Core.Utility.Nls.Str("없음");
		A.LastWeekMyRecord.text = arg.LastWeekMyRecord >= 0 ? string.Format("{0:#}m", arg.LastWeekMyRecord) : string.Empty;
		A.LastWeekMyRank.text = arg.LastWeekMyRank != null && arg.LastWeekMyRecord >= 0 ? Core.Utility.Nls.Format("({0}위)", arg.LastWeekMyRank.ToString()) : string.Empty;
		A.NoMyRecordLabel.text = arg.LastWeekMyRecord >= 0 ? string.Empty : Core.Utility.Nls.Str("없음");
		// The Beginner league shows a fixed encouragement; other leagues name the top share their
		// guilds come from.
		A.LeagueDetailLabel.text = arg.League == EndlessGuildLeagueType.Beginner
		                           	? Core.Utility.Nls.Str("길드전 기록을 높여 상위리그에 도전해보세요!")
		                           	: Core.Utility.Nls.Format("{0}는 상위 {1}의 길드로 구성됩니다.", arg.League.ToLocaleString(),
		                                                      arg.League.GetLeagueBoundaryString());

		yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModelAndSet(A.Wing, "MainSpine/ModelWing"));

		A.Wing.gameObject.SetActive(true);
		// Setting null first means the name changes even if it was already Wing.
		A.Wing.animationName = null;
		A.Wing.animationName = "Wing";
		// Ignoring time scale, like the two-second wait, keeps both running while the game time
		// scale is paused or slowed.
		A.Wing.ignoreTimeScale = true;
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(2));
	}
}
