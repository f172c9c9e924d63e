/*
 * Fills the event-mode result screen from the play time, score, best score and record flag passed
 * in.
 */
using System;
using Core;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using TrackableData;
using TemplateTable;
using UnityEngine;

public class GameEventResultDialog : UiDialog {
	public class Argument {
		public float PlayTime;
		public int Score;
		public int MaxScore;
		public bool IsNewRecord;
	}

	public UILabel PlayTimeLabel;
	public UILabel ScoreLabel;
	public UILabel MaxScoreLabel;
	public GameObject NewRecordEffect;

	public override void OnShow(object param) {
		var arg = (Argument)param;
		var span = new TimeSpan(0, 0, 0, (int)arg.PlayTime, (int)(arg.PlayTime * 1000.0f) % 1000);
		// Formats time as minutes:seconds:hundredths, so 83.5 s prints 01:23:50. Hours are
		// dropped, so a run over an hour wraps its minutes.
		PlayTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Minutes, span.Seconds, span.Milliseconds / 10);
		ScoreLabel.text = arg.Score.ToString();
		MaxScoreLabel.text = arg.MaxScore.ToString();
		NewRecordEffect.SetActive(arg.IsNewRecord);
	}
}
