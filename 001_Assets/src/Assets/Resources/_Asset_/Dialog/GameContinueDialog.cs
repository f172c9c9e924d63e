/*
 * Offers to continue the current stage for the price of the continue-game shop product. OnShow
 * fills the description, price and free-offer notice. The continue button asks for confirmation
 * and then runs ProcessGameContinue, which checks the ruby balance and may send the player through
 * the ruby shop before sending the continue request. The dialog closes with true only when that
 * request succeeds; giving up closes it with false.
 */
using System.Collections;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using GameCommon.Message;

public class GameContinueDialog : UiDialog {
	public UILabel Description;
	public UILabel EventDescription;
	public UILabel PriceLabel;

	public override void OnShow(object param) {
		var product = ShopProduct.Table[EidTable.ShopProduct.ContinueGame];
		// Free uses left today are the daily allowance minus purchases so far: an allowance of 3
		// with 1 bought leaves 2; zero or less falls through to the first-free check.
		var freeCount = FestivalManager.Instance.ShopProductContext.GetDailyFreeCount(G.Uc, product.Id) - G.Uc.GetProductBuyCount(product);

		// The ranking warning is appended only on raid stages.
		Description.text = "[" + "282828" + "]" + product.DetailDescription + "[-]" + (G.GameContext.StageDesc.Type != RegionType.Raid ? string.Empty :
			"\n[" + "FF0000" + "]" + Nls.Str("(이어하기 시 강림 랭킹에서 제외됩니다.)") + "[-]");
		PriceLabel.text = G.Uc.GetProductPrice(product).ToString();

		if(freeCount > 0) {
			EventDescription.text = Nls.Format("<이어하기 {0}회 무료 이벤트 중>", freeCount);
		}
		else if(G.Uc.HasFirstFreeProduct(product)) {
			EventDescription.text = Nls.Str("<최초 1회는 무료입니다. 체험해 보세요!>");
		} 
		else {
			EventDescription.text = string.Empty;
		}
	}

	public void OnContinueButtonClick() {
		UiMessageBox.ShowQuestionBox(Nls.Str("이어 하시겠습니까?"), Nls.Str("이어하기"),
			UiMessageBox.QuestionType.YesNo, (UiMessageBox.QuestionResult result) => {
				if (result == UiMessageBox.QuestionResult.Yes) {
					StartCoroutine(ProcessGameContinue());
				}
			}, null);
	}

	IEnumerator ProcessGameContinue() {
		var product = ShopProduct.Table[EidTable.ShopProduct.ContinueGame];
		var price = G.Uc.GetProductPrice(product);

		if (G.Uc.User.GetRuby() < price) {
			if (G.CbtMode) {
				yield return StartCoroutine(UiMessageBox.ShowMessageBox(Nls.Str("루비가 부족해서 구매할 수 없습니다."), Nls.Str("구매")).WaitForHide());
				Hide(false);
				yield break;
			}

			var dlg = UiMessageBox.ShowQuestionBox(Nls.Str("루비가 부족합니다.") + "\n" + Nls.Str("구매하시겠습니까?"), Nls.Str("구매"), UiMessageBox.QuestionType.YesNo);
			yield return StartCoroutine(dlg.WaitForHide());
			// A null return value is handled like No.
			if(dlg.ReturnValue == null || (int)dlg.ReturnValue == (int)UiMessageBox.QuestionResult.No) {
				Hide();
				yield break;
			}

			var dlg2 = G.UiManager.ShowModalRoot<RubyShopDialog>(null, UiManager.ShowModalOption.BlackCurtain);
			yield return StartCoroutine(dlg2.WaitForHide());
			if(dlg2.ReturnValue == null || !((bool)dlg2.ReturnValue)) {
				Hide();
				yield break;
			}

			// After a successful ruby purchase, a fresh run re-checks the balance and this run
			// ends.
			StartCoroutine(ProcessGameContinue());
			yield break;
		}

		var call = new Communicator.Call(new PqContinueGame { ShopProductId = EidTable.ShopProduct.ContinueGame });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		// A non-negative reply code counts as success.
		Hide(call.Reply.Code >= 0);
	}

	public void OnGiveUpButtonClick() {
		Hide(false);
	}
}
