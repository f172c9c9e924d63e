/*
 * Builds the visit event popup, one slot per reward day on a seven-column grid. It works out
 * today's reward from the user's progress, doubling it when the festival grants a bonus at the
 * user's VIP level. The dialog hides at once if there is no festival or the progress is zero.
 * Closing passes the reward to Hide as the result.
 */
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

// 방문이벤트 팝업다이얼로그입니다.
public class FestivalVisitDialog : UiDialog {
	FestivalVisitDialogAccessor _accessor;

	Goods[] _reward;

	protected void Awake() {
		_accessor = GetComponent<FestivalVisitDialogAccessor>();
	}

	public override void OnShow(object param) {
		_accessor.CharacterPortrait.SetCharacterAsync(10009941, portrait => {
			portrait.PlayAnimation("Idle2", true);
		});

		var festival = FestivalManager.Instance.VisitContext.GetFestival(G.Uc);

		// Progress is one-based, so zero leaves no day to show.
		if (festival == null || G.Uc.User.FestivalVisitProgress == 0) {
			Hide();
			return;
		}

		CreateDaySlots(festival.Rewards.Length);

		// Converts to a zero-based index; progress 3 reads the rewards at index 2.
		var dayNew = G.Uc.User.FestivalVisitProgress - 1;
		_reward = festival.GetRewards(dayNew);

		if (festival.GetBonusToday(G.Uc.User.VipLevel, dayNew)) {
			// The bonus doubles the reward by appending the array to itself, so each goods appears
			// twice.
			_reward = _reward.Concat(_reward).ToArray();
		}
	}

	void CreateDaySlots(int totalDays) {
		Utility.DestroyChildAll(_accessor.Slots);

		for (var day = 1; day <= totalDays; day++) {
			GameObject go;

			// Columns are 112 apart and rows 132 apart; for example, day 9 lands at (112,-132).
			// Every seventh day uses the big template, shifted 45 to the right.
			if (day % 7 == 0) {
				go = NGUITools.AddChild(_accessor.Slots, _accessor.BigSlotTemplate);
				go.transform.SetLocalPositionXY(((day - 1) % 7) * 112f + 45, -((day - 1) / 7) * 132f);
			} else {
				go = NGUITools.AddChild(_accessor.Slots, _accessor.SlotTemplate);
				go.transform.SetLocalPositionXY(((day - 1) % 7) * 112f, -((day - 1) / 7) * 132f);
			}

			var slot = go.GetComponent<FestivalVisitSlot>();
			slot.Day = day;
			go.SetActive(true);
		}

		_accessor.CommentLabel2.text = Core.Utility.Nls.Format("{0}일까지 출석 보상을 받고 나면\n초기화됩니다.", totalDays);
	}

	public void OnCloseButtonClick() {
		// _reward is set only when OnShow got past the early hide.
		Hide(_reward);
	}
}
