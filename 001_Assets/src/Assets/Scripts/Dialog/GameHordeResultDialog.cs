/*
 * Fills the horde result screen from the game context and computes the score from stage, wave
 * progress and per-wave play times. It then fills reward slots in order: gold gained during play,
 * summed stamina, and summed fame. If a clear reward is present, it opens the clear-reward dialog
 * as a modal on top with a black curtain.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Core;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using TrackableData;
using TemplateTable;
using UnityEngine;

public class GameHordeResultDialog : UiDialog {
	public class Argument {
		public int GoldGain;
		public List<GameCommon.Data.Goods> Rewards;
		public GameCommon.Data.Goods? ClearReward;
	}

	public UILabel DifficultyLabel;
	public UILabel WaveLabel;
	public UILabel PlayTimeLabel;
	public UILabel ScoreLabel;
	public UISprite AllClear;

	public ProductSlot[] Rewards;

	// Called once when open it
	public override void OnShow(object param) {
		var arg = (Argument)param;

		DifficultyLabel.text = G.GameContext.StageDesc.Name;
		WaveLabel.text = G.GameContext.WaveProgress + "/" + GameRule.Data.HordeMaxWave;

		var span = new TimeSpan(0, 0, 0, (int)G.GameContext.PlayTime);
		PlayTimeLabel.text = span.Minutes > 0 ? Nls.Format("{0}분 {1}초", span.Minutes, span.Seconds) : Nls.Format("{0}초", span.Seconds);

		var score = GameRule.Data.CalcHordePlayScore(G.GameContext.StageId, G.GameContext.WaveProgress, G.GameContext.WavePlayTimes);
		ScoreLabel.text = score.ToString();

		AllClear.gameObject.SetActive(G.GameContext.WaveProgress >= GameRule.Data.HordeMaxWave);

		// Slots are filled front to back, and only for rewards that are present. With no gold and
		// stamina of 3 and 2, Stamina(5) goes into slot 0. Slots after the last filled one are not
		// touched, and the array needs room for up to three entries.
		int slotIndex = 0;

		// 획득 골드 - 스테이지 보상 외에, 진행 중에 획득한 골드
		if (arg.GoldGain > 0) {
			Rewards[slotIndex].Goods = GameCommon.Data.Goods.Gold(arg.GoldGain);
			++slotIndex;
		}

		// 게임 보상
		if (arg.Rewards != null) {
			// 획득 체력
			var staminaList = arg.Rewards.Where(r => r.Type == GoodsType.Stamina).ToArray();
			if (staminaList.Any()) {
				var total = 0;
				foreach (var a in staminaList) {
					total += a.Value;
				}
				Rewards[slotIndex].Goods = GameCommon.Data.Goods.Stamina(total);
				++slotIndex;
			}

			var fameList = arg.Rewards.Where(r => r.Type == GoodsType.Fame).ToArray();
			if (fameList.Any()) {
				var total = 0;
				foreach (var a in fameList) {
					total += a.Value;
				}
				// Fame is the last slot written, so the index is not advanced here.
				Rewards[slotIndex].Goods = GameCommon.Data.Goods.Fame(total);
			}
		}

		if (arg.ClearReward != null) {
			G.UiManager.ShowModalRoot<GameHordeClearRewardDialog>(new GameHordeClearRewardDialog.Argument { ClearReward = arg.ClearReward.Value }, UiManager.ShowModalOption.BlackCurtain);
		}
	}
}
