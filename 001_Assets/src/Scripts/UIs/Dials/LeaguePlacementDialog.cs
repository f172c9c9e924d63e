/*
 * Dialog announcing the league a player was placed in. It fills the mark, texts and last week's
 * record and rank, loads the wing Spine model and plays its animation, and its coroutine ends
 * after two real-time seconds.
 */
using System.Collections;
using Core.Utility;
using GameCommon.Data;

public class LeaguePlacementDialog : UiDialog {
	public class Argument {
		public EndlessLeagueType League;
		public int LastWeekRecord;
		public int? LastWeekRank;
	}

	public LeaguePlacementDialogAccessor A;


	public override void OnShow(object param) {
		// The parameter must be an Argument; any other type fails this cast.
		var arg = (Argument)param;

		StartCoroutine(ProcessShow(arg));
	}

	public IEnumerator ProcessShow(Argument arg) {
		A.LeagueMark.spriteName = arg.League.GetSpriteName();

		A.LeaguePlacementLabel.text = Nls.Format("{0}에 배치되었습니다", arg.League.ToLocaleString());

		// A negative record means none: the record text stays empty and the "none" label is filled
		// instead.
		A.LastWeekRecord.text = arg.LastWeekRecord >= 0 ? string.Format("{0:#}m", arg.LastWeekRecord) : string.Empty;

		A.NoRecordLabel.text = arg.LastWeekRecord >= 0 ? string.Empty : Nls.Str("없음");

		// The rank is shown only when both a rank exists and the record is non-negative.
		A.LastWeekRank.text = arg.LastWeekRank != null && arg.LastWeekRecord >= 0 ? Nls.Format("({0}위)", arg.LastWeekRank.ToString()) : string.Empty;

		A.LeagueDetailLabel.text = arg.League == EndlessLeagueType.Challenger ? Nls.Str("기록을 높여 상위리그에 도전해보세요!") : Nls.Format("{0}는 상위 {1}의 유저로 구성됩니다.", arg.League.ToLocaleString(), arg.League.GetLeagueBoundaryString());

		yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModelAndSet(A.Wing, "MainSpine/ModelWing", true));

		A.Wing.gameObject.SetActive(true);
		A.Wing.animationName = null;
		A.Wing.animationName = "Wing";
		A.Wing.ignoreTimeScale = true;

		// Uses independent time, so the wait lasts two real seconds even while the game is paused.
		yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(2.0f));
	}
}
