/*
 * Shows free ruby production. The description comes from the game rule interval and count, and the
 * produced count is read from the user. While the count is below the maximum, a countdown runs to
 * when storage fills. Update redraws the labels about once per service-clock second. The take
 * button sends a request, and on a non-negative reply code it reports how many rubies went to the
 * mailbox and refreshes.
 */
using System.Collections;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

// 무료 루비 생산 다이얼로그입니다.
public class FreeRubyDialog : UiDialog {
	public FreeRubyDialogAccessor Accessor;

	public int CharacterId;

	/// <summary>
	/// Starts at MinValue so the first Update always refreshes.
	/// </summary>
	System.DateTime _lastUpdateTime = System.DateTime.MinValue;

	public override void OnShow(object param) {
		Accessor.DescLabel.text = Core.Utility.Nls.Format("{0}시간마다 루비를 {1}개 생산합니다.", GameRule.Data.RubyMakerInterval.TotalHours, GameRule.Data.RubyMakerCount);

		Accessor.Frame_Panel_CharacterPortrait.SetCharacterAsync(CharacterId, portrait => {
				portrait.PlayAnimation("Idle", true);
			});
	}

	void Update() {
		// Compared against the service clock, with the next refresh set one second ahead, so
		// labels update at most once per second whatever the frame rate.
		if (_lastUpdateTime < Core.Utility.Clock.ServiceNow) {
			Refresh();

			_lastUpdateTime = Core.Utility.Clock.ServiceNow.AddSeconds(1);

		}
	}

	public void Refresh () {
		Accessor.Frame_RubyCountLabel.text = Core.Utility.Nls.Format("생산된 루비: {0}개", G.Uc.User.GetRubyMakeCount());

		if (G.Uc.User.GetRubyMakeCount() < GameRule.Data.RubyMakerMaxCount) {
			// Storage is full at the last made time plus interval times max count; for example, a
			// 4 hour interval and a max of 3 give 12 hours after the last ruby was made.
			var maxTime = G.Uc.User.LastRubyMadeTime.AddTicks(GameRule.Data.RubyMakerInterval.Ticks * GameRule.Data.RubyMakerMaxCount);
			var spantime = maxTime - Core.Utility.Clock.ServiceNow;

			// Whole days are folded into the hour field, so a span of 1 day 2 hours shows as 26.
			Accessor.Frame_RubyMaxCountLabel.text = Core.Utility.Nls.Format("최대저장: {0}개", GameRule.Data.RubyMakerMaxCount) + "\n" + Core.Utility.Nls.Format("남은시간 {0:00}:{1:00}:{2:00}", spantime.Days * 24 + spantime.Hours, spantime.Minutes, spantime.Seconds);
		} else {
			Accessor.Frame_RubyMaxCountLabel.text = Core.Utility.Nls.Format("최대저장: {0}개", GameRule.Data.RubyMakerMaxCount);
		}

		UiUtility.SetButtonEnable(Accessor.ButtonTake.gameObject, G.Uc.User.GetRubyMakeCount() > 0);
	}

	public void OnTakeButtonClick() {
		if (G.Uc.User.GetRubyMakeCount() <= 0) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("받을 루비가 없습니다."), Core.Utility.Nls.Str("무료 루비 받기"));
			return;
		}

		StartCoroutine(ProcessTakeFreeRuby());
	}

	IEnumerator ProcessTakeFreeRuby() {
		var call = new Communicator.Call(new PqTakeRubyMakerResult());
		// Read before the send so the message reports the count as it was when the request went
		// out.
		var ruby = G.Uc.User.GetRubyMakeCount();

		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

		// A negative reply code shows nothing, and the labels wait for the next Update refresh.
		if (call.Reply.Code >= 0) {
			UiMessageBox.ShowMessageBox(Core.Utility.Nls.Format("루비 {0}개가 우편함으로 지급 되었습니다.", ruby), Core.Utility.Nls.Str("루비 생산"));
			Refresh();
		}
	}
}
