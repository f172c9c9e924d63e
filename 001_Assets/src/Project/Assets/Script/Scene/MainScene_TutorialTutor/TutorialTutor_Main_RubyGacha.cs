/*
 * Runs a scripted tutorial that grants rubies, leads the player from the top bar through the lobby
 * to the gacha page, waits for one ruby draw and its cutscene, then puts the newest character into
 * the primary team. StartTutorial stores the host and runs three coroutines in a fixed order. Each
 * later step relies on state left by the earlier one: the rubies exist before the draw, and the
 * drawn character is read back as the item with the highest key. When G.Comm is null, the rubies
 * and the drawn character are created locally in G.Uc.
 */
using System.Collections;
using System.Linq;
using Core;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;


public class TutorialTutor_Main_RubyGacha : TutorialTutor_Main_Base
{
	/// <summary>
	/// Set by StartTutorial and used by every sequence, so the sequences must only run after it.
	/// </summary>
	private TutorialTutor_Main _tutorMain;
	public TutorialTutor_Main_RubyGacha()
	{
	}

	public override IEnumerator StartTutorial(TutorialTutor_Main tutorMain)
	{
		_tutorMain = tutorMain;
		yield return new WaitForSeconds(1.0f);
		yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

		// When the COMPLETE_GACHABYTIME flag is already set, the ruby grant is skipped and the
		// tutorial goes straight to the draw.
		if ((G.Uc.User.Tutorial & UserTutorial.COMPLETE_GACHABYTIME) == 0)
		{
			_logger.Info("StartSequence: Sequence_RubyPrepare");
			yield return StartCoroutine(Sequence_RubyPrepare());
		}

		_logger.Info("StartSequence: Sequence_Gacha");
		yield return StartCoroutine(Sequence_Gacha());

		_logger.Info("StartSequence: Sequence_TeamSetting");
		yield return StartCoroutine(Sequence_TeamSetting());
	}

	IEnumerator Sequence_RubyPrepare()
	{
		TutorialAnchor shopButton = _tutorMain.GetTutorialAnchor("TopBarShopButton");
		Rect rect = _tutorMain.Toolkit.GetWidgetRect(shopButton.gameObject);
		// Grows the veil hole around the shop button by 180 on the left, 20 on the right, and 10
		// above and below.
		rect.x -= 180;
		rect.y -= 10;
		rect.width += 200;
		rect.height += 20;

		yield return StartCoroutine(_tutorMain.Toolkit.StartVeil(rect, TutorialVeil.HoleType.Rect, TutorialIndicator.Type.Upper));
		if (G.Comm != null)
		{
			// With a connection, progress goes through ProcessProgressTutorial; without one,
			// TutorialGachaRuby rubies are added directly to G.Uc.
			yield return StartCoroutine(TutorialTutor_Main.ProcessProgressTutorial(UserTutorial.COMPLETE_GACHABYTIME));
		}
		else
		{
			G.Uc.GainGoods(Goods.Ruby(GameRule.Data.TutorialGachaRuby));
		}
		yield return StartCoroutine(_tutorMain.Toolkit.StartMessage(new Vector2(0, 0), Nls.Str("이제 슬슬 모험을 시작한 기분이 나죠?") + "\n" + Nls.Format("기념으로 제가 [+tk]루비 {0}개[-]를 쏠게요!!", GameRule.Data.TutorialGachaRuby), false));
		yield return new WaitForSeconds(0.3f);
		_tutorMain.ShowGuideIndicator("TopBarShopLabel", TutorialIndicator.Type.Focus);
		yield return new WaitForSeconds(1.1f);
		// The OK button appears 1.4 seconds after the message (0.3 + 1.1), once the focus
		// indicator is showing.
		GameObject button = _tutorMain.Toolkit.Message.Button.gameObject;
		button.SetActive(true);
		yield return StartCoroutine(_tutorMain.Toolkit.WaitForOkButtonClick());
	}

	IEnumerator Sequence_Gacha()
	{

		yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

		yield return StartCoroutine(
			_tutorMain.Toolkit.StartMessage
			(
				new Vector2(0, 0),
				Nls.Str("루비가 생겼으니 [+tk]루비 뽑기[-]를 해보죠!") + "\n" + Nls.Str("루비 뽑기로 강한 동료를 소환 할 수 있어요."),
				true
			)
		);

		yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("[+tk]나가기[-] 버튼을 눌러서 로비화면으로 이동해 봅시다."), false));
		yield return StartCoroutine(_tutorMain.WaitForTopBarBackButtonClick("Lobby"));

		yield return StartCoroutine(_tutorMain.Toolkit.MessageNext(Nls.Str("버튼을 눌러 [+tk]뽑기[-] 화면으로 이동해 주세요."), false));
		yield return StartCoroutine(_tutorMain.WaitForPageGotoButtonClick("Gacha", "LobbyGachaButton", 0.3f, TutorialIndicator.Type.Upper));

		_tutorMain.Toolkit.HideMessage();
		var gachaScene =  G.ActivePageNavigator.CurrentPageItem.GetComponent<MainScene_Gacha>();

		yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

		yield return StartCoroutine(
			_tutorMain.Toolkit.StartMessage
			(
				new Vector2(-124, 262),
				Nls.Str("아 두근두근하다~") + "\n" +
				Nls.Str("과연 누가 소환될까나~~") + "\n" +
				Nls.Str("어서 [+tk]루비 뽑기[-]버튼을 눌러봐요!"),
				false
			)
		);

		// 가챠 버튼을 누를 때까지 대기
		TutorialAnchor rubyGachaButton = _tutorMain.GetTutorialAnchor("SingleRubyGachaButton");
		Rect rubyGachaButtonRect = _tutorMain.Toolkit.GetWidgetRect(rubyGachaButton.gameObject);
		// The hole height is fixed at 150, whatever the widget's own height is.
		rubyGachaButtonRect.height = 150;

		// 취소버튼 잠시 비활성화
		GameObject gachaCancelButton = _tutorMain.GetTutorialAnchor("GachaCancelButton").gameObject;
		// Stays disabled until the end of this sequence, where it is re-enabled.
		UiUtility.SetButtonEnable(gachaCancelButton, false);


		yield return StartCoroutine(_tutorMain.Toolkit.StartVeil(rubyGachaButtonRect, TutorialVeil.HoleType.RectClickable, TutorialIndicator.Type.Upper, true));
		// RectClickable lets the tap reach the gacha button, and the sequence moves on once a
		// modal dialog opens.
		yield return StartCoroutine(_tutorMain.Toolkit.WaitForModalDialogShow());

		_tutorMain.Toolkit.HideMessage();

		yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

		if (G.Comm == null)
		{
			var firstItem = G.Uc.GetItem(1);
			var element = (firstItem != null) ? Character.Table[firstItem.CharacterId].Element : 0;
			// The offline pool is chosen from the element of item 1. For example, element 4 gives
			// pool 2, and a missing item gives element 0, which is clamped to pool 0.
			var elementIndex = System.Math.Max(0, (int)element - 2);

			var chars = GameRule.Data.TutorialGachaCharacterIds[elementIndex];

			var random = new System.Random();
			var pickIndex = System.Math.Min(random.Next(chars.Length), chars.Length - 1);

			var goodsList = new System.Collections.Generic.List<Goods>
			{
				Goods.Character(chars[pickIndex], 0),
			};

			foreach (var goods in goodsList)
			{
				G.Uc.GainGoods(goods);
			}
		}

		// 가차 연출 이 끝날 때까지 기다림
		while (G.CutSceneManager.IsPlayingCutScene)
		{
			yield return null;
		}

		yield return new WaitForSeconds(0.5f);

		// Treats the item with the largest key as the one just drawn.
		var gachaCharacter = Character.Table[G.Uc.Items[G.Uc.Items.Keys.Max()].CharacterId];

		// The format string uses only {1}, the name, so the grade argument is not shown.
		yield return StartCoroutine(
			_tutorMain.Toolkit.StartMessage
			(
				new Vector2(0, 0),
				Nls.Format("[+tk]고급 캐릭터 {1}![-]", gachaCharacter.Grade, gachaCharacter.Name) + "\n" +
				Nls.Str("스킬이 좋아 보이는데요?"),
				true
			)
		);
		_tutorMain.Toolkit.HideMessage();

		UiUtility.SetButtonEnable(gachaCancelButton, true);
	}

	private IEnumerator Sequence_TeamSetting()
	{

		// Counts filled slots (non-zero ids). With fewer than 4, the latest item is added to the
		// team.
		if(G.Uc.Teams[(byte)TeamType.Primary].Members.Count(p => p != 0) < 4)
		{
			yield return StartCoroutine(_tutorMain.AddLastItemToTeam(null));
			yield return new WaitForSeconds(0.5f);
		}

		yield return StartCoroutine(_tutorMain.WaitForBlackScreen(0.3f));

		yield return StartCoroutine(
			_tutorMain.Toolkit.StartMessage
			(
				new Vector2(0, 0),
				Nls.Str("모험을 계속 해 봅시다.") + "\n" +
				Nls.Str("다음 스테이지에 도전하러 가요!"),
				true
			)
		);

		yield return StartCoroutine(_tutorMain.Toolkit.Release());

		// Builds the review payload from the highest-key item's character, and runs it on the
		// active scene object after the toolkit is released.
		Goods goodsGacha = Goods.ShopProduct(G.Uc.Items[G.Uc.Items.Keys.Max()].CharacterId, 0);
		yield return G.ActiveSceneObject.StartCoroutine(TutorialTutor_Main.ProcessAppReviewByRubyGacha(ShopProduct.Table[EidTable.ShopProduct.RubyGacha], new[] { goodsGacha }));

		yield return StartCoroutine(_tutorMain.Toolkit.ShowBackButtonGuide("Gacha"));
	}
}
