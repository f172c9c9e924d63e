/*
 * Fills the endless-mode result screen from the game context and the passed argument, then shows
 * the confirm button after the given delay using a coroutine. The new-record marker compares this
 * run's distance with the previous maximum the caller supplies, not with the stored user maximum
 * shown on the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Logging;
using Core;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using TrackableData;
using TemplateTable;
using UnityEngine;

public class GameEndlessResultDialog : UiDialog {
	public class Argument {
		public int AccumDistance;
		public int PrevMaxDistance;
		public float ConfirmDelay;
	}


	public UILabel WaveLabel;
	public UILabel MaxWaveLabel;
	public UILabel AccumDistanceLabel;
	public UILabel PlayTimeLabel;
	public GameObject NewRecord;
	public UIButton ConfirmButton;


	public override void OnShow(object param) {
		var arg = (Argument)param;

		ConfirmButton.gameObject.SetActive(false);

		WaveLabel.text = string.Format("{0} m", G.GameContext.Distance);
		MaxWaveLabel.text = string.Format("{0}  m", G.Uc.User.EndlessMaxDistance);
		AccumDistanceLabel.text = string.Format("{0}  m", arg.AccumDistance);

		// Play time is truncated to whole seconds, so 125.7 s shows as 2 min 5 s, and a run under
		// a minute shows only seconds.
		var span = new TimeSpan(0, 0, 0, (int)G.GameContext.PlayTime);
		PlayTimeLabel.text = span.Minutes > 0 ? Nls.Format("{0}분 {1}초", span.Minutes, span.Seconds) : Nls.Format("{0}초", span.Seconds);

		NewRecord.SetActive(G.GameContext.Distance > arg.PrevMaxDistance);

		StartCoroutine(ShowConfirmButton(arg.ConfirmDelay));
	}

	private IEnumerator ShowConfirmButton(float delay) {
		yield return new WaitForSeconds(delay);

		ConfirmButton.gameObject.SetActive(true);
	}
}
