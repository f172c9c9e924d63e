/*
 * Drives a two-page gacha screen (ruby pulls on page 0, fame pulls on page 1) on top of a
 * PageControl whose per-page callbacks are wired in Awake. Opening the screen sets the page count
 * to two and picks the start page from an optional Argument. Each page change toggles the buttons,
 * arrows and indicators, then fills the promotion panel from festival data or a daily rotation
 * table, then refreshes the fame pull count and price. The pull buttons start
 * ProcessCheckAndGacha, which can show a first-order bonus dialog, checks the balance and asks for
 * confirmation. It then hands off to ProcessGacha, which plays the cut scene and refreshes the
 * page.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using Object = System.Object;

#endregion

public class MainScene_Gacha : PageItem
{
	/// <summary>
	/// Keys into ShopProduct.Table. FameGachaProductId also selects the capped pull count in
	/// ProcessGacha, and RefreshPage uses it for the count and price shown on the fame page.
	/// </summary>
	private const int RubyGachaProductId = 300301;
	private const int RubyGachaMultipleProductId = 300305;
	private const int FameGachaProductId = 300303;

	/// <summary>
	/// Values double as page indices (Ruby is 0, Fame is 1), which is why the code casts between
	/// this enum and int and calls SetPageSize(2).
	/// </summary>
	public enum GachaPage
	{
		Ruby,
		Fame,
	}

	/// <summary>
	/// Passed as the parameter of OnPageShow. Only PageIndex == Fame opens page 1; a null
	/// parameter, another type or Ruby opens page 0.
	/// </summary>
	public class Argument
	{
		public GachaPage PageIndex;
	}

	public UiDialog BuyShopProductConfirmDialog;
	public UiDialog BuyShopProductDialog;
	public UiDialog RubyGachaDialog;

	public PageControl PageControl;
	public GameObject Pages;
	public GameObject PageTemplate;
	public GameObject LeftArrow;
	public GameObject RightArrow;
	public GameObject RubyIndicator;
	public GameObject FameIndicator;
	public GameObject SlotTemplate;

	public override string Title
	{
		get { return Nls.Str("뽑기"); }
	}

	public override string BGM
	{
		get { return "Lobby"; }
	}

	/// <summary>
	/// These private overloads are distinct from the PageItem override OnPageShow(Object, bool).
	/// They must be assigned before PageControl starts showing pages.
	/// </summary>
	protected void Awake()
	{
		PageControl.OnPageShow = OnPageShow;
		PageControl.OnPageChanged = OnPageChanged;
	}

	/// <summary>
	/// Fills the fixed content of the ruby page: title text and gradient, a two-line description, a
	/// sub label with a colour tag, the icon, and a background texture loaded by a coroutine run on
	/// this component.
	/// </summary>
	private void OnShowRubyGachaPage(GachaTypePageTemplateAccessor accessor)
	{
		accessor.Frame_Title.text = Nls.Str("루비뽑기");
		accessor.Frame_Title.gradientTop = new Color(0.957f, 0.196f, 0.204f);
		accessor.Frame_Title.gradientBottom = new Color(0.694f, 0.027f, 0.11f);
		accessor.Description_Label.text = Nls.Str("1회 뽑기에서는 3~6성 캐릭터가 나옵니다.")
			+ "\n" + Nls.Str("11회 뽑기에서는 4~6성 캐릭터가 나옵니다.");
		accessor.Description_SubLabel.fontSize = 18;
		accessor.Description_SubLabel.text = "[E79B9D]" + Nls.Str("3성의 진화체가 포함될 수 있습니다.");
		accessor.Description_Icon.spriteName = "Icon_Machine01";
		StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(accessor.Frame_Background,
			"PromotionImage/Promotion01"));
	}

	private void OnShowFameGachaPage(GachaTypePageTemplateAccessor accessor)
	{
		accessor.Frame_Title.text = Nls.Str("우정뽑기");
		accessor.Frame_Title.gradientTop = new Color(0.416f, 0.706f, 0);
		accessor.Frame_Title.gradientBottom = new Color(0.02f, 0.451f, 0);
		accessor.Description_Label.text = Nls.Str("강화재료와 진화재료를 획득 할 수 있습니다.");
		accessor.Description_SubLabel.fontSize = 20;
		accessor.Description_SubLabel.text = Nls.Str("1~3성 캐릭터를 획득 할 수 있습니다.");
		accessor.Description_Icon.spriteName = "Icon_Machine02";
		StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(accessor.Frame_Background,
			"PromotionImage/Promotion02"));
	}

	/// <summary>
	/// PageControl calls this when a page object is shown. Drags on the promotion area are
	/// forwarded to PageControl so swiping over it still turns pages. An index outside the enum
	/// matches no case and leaves the page content unset.
	/// </summary>
	private void OnPageShow(int pageIndex, GameObject page)
	{
		GachaTypePageTemplateAccessor accessor = page.GetComponent<GachaTypePageTemplateAccessor>();

		accessor.Promotion.GetComponent<UIDragForwarder>().Target = PageControl;

		switch ((GachaPage)pageIndex)
		{
			case GachaPage.Ruby:
				OnShowRubyGachaPage(accessor);
				break;
			case GachaPage.Fame:
				OnShowFameGachaPage(accessor);
				break;
		}
	}

	/// <summary>
	/// PageControl calls this when the current page changes. On Ruby (0), the single and multiple
	/// buttons, right arrow and fame indicator are shown. On Fame (1), the completely button, left
	/// arrow and ruby indicator are shown, so each indicator points at the other page. RefreshPage
	/// runs last so the fame price reflects the current counts.
	/// </summary>
	private void OnPageChanged(int pageIndex, GameObject page)
	{
		GachaTypePageTemplateAccessor accessor = page.GetComponent<GachaTypePageTemplateAccessor>();

		accessor.SingleGachaButton.gameObject.SetActive(pageIndex == 0);
		accessor.MultipleGachaButton.gameObject.SetActive(pageIndex == 0);
		accessor.CompletelyGachaButton.gameObject.SetActive(pageIndex == 1);

		LeftArrow.gameObject.SetActive(pageIndex == (int)GachaPage.Fame);
		RightArrow.gameObject.SetActive(pageIndex == (int)GachaPage.Ruby);

		FameIndicator.gameObject.SetActive(pageIndex == (int)GachaPage.Ruby);
		RubyIndicator.gameObject.SetActive(pageIndex == (int)GachaPage.Fame);
		
		switch ((GachaPage)pageIndex)
		{
			case GachaPage.Ruby:
				ShowRubyPromotion(accessor);
				break;
			case GachaPage.Fame:
				ShowFamePromotion(accessor);
				break;
		}
		RefreshPage();
	}

	public override void OnPageShow(Object parameter, bool forward)
	{
		StartCoroutine(SetTopBarLayout());

		// The page count must be set before SetPage, or page 1 would not exist yet.
		PageControl.SetPageSize(2);

		MainScene_Gacha.Argument arg = parameter as MainScene_Gacha.Argument;
		if (arg != null && arg.PageIndex == GachaPage.Fame)
			PageControl.SetPage(1);
		else
			PageControl.SetPage(0);
	}

	/// <summary>
	/// Yields one frame before reading the TopBar, so the Gacha layout is applied after OnPageShow
	/// returns rather than during it.
	/// </summary>
	private IEnumerator SetTopBarLayout()
	{
		yield return null;

		TopBar topBar = G.ActivePageNavigator.GetComponent<TopBar>();
		topBar.SetLayout(TopBar.Layout.Gacha);
	}

	public override void OnPageHide(bool onDestroy)
	{
		// The layout is reset only when the page is hidden; a destroyed page leaves the top bar
		// untouched.
		if (onDestroy == false)
		{
			TopBar topBar = G.ActivePageNavigator.GetComponent<TopBar>();
			topBar.SetLayout(null);
		}
	}

	/// <summary>
	/// MoveToPage takes a relative step: -1 moves one page left and 1 moves one page right.
	/// </summary>
	public void OnLeftButtonClick()
	{
		PageControl.MoveToPage(-1);
	}

	public void OnRightButtonClick()
	{
		PageControl.MoveToPage(1);
	}

	public void OnSingleGachaButtonClick()
	{
		StartCoroutine(ProcessCheckAndGacha(RubyGachaProductId));
	}

	public void OnMultipleGachaButtonClick()
	{
		StartCoroutine(ProcessCheckAndGacha(RubyGachaMultipleProductId));
	}

	public void OnCompletelyGachaButtonClick()
	{
		StartCoroutine(ProcessCheckAndGacha(FameGachaProductId));
	}

	/// <summary>
	/// Steps run in this order: first-order bonus dialog, balance check, confirmation, then
	/// ProcessGacha. Any step can end the flow early. Payment options other than Fame and Ruby skip
	/// the balance check.
	/// </summary>
	private IEnumerator ProcessCheckAndGacha(int productId)
	{
		ShopProduct product = ShopProduct.Table[productId];

		Goods[] firstOrderBonus = FestivalManager.Instance.ShopProductContext.GetFirstOrderBonusRewards(G.Uc, product.Id, product.GetProductBuyTime(G.Uc));

		// A non-empty bonus list shows the purchase dialog with a continue button. Only a boolean
		// true return lets the pull go on; a null or false return ends it.
		if (firstOrderBonus != null
			&& firstOrderBonus.Length > 0)
		{
			UiDialogHandle dlg = G.UiManager.ShowModal(BuyShopProductDialog, new BuyShopProductDialog.Argument()
			{
				ShopProductId = product.Id,
				FirstOrderBonus = firstOrderBonus,
				EnableContinueButton = true,
			});

			yield return StartCoroutine(dlg.WaitForHide());

			if (dlg.ReturnValue == null || (bool)dlg.ReturnValue == false)
				yield break;
		}

		switch (product.PaymentOption)
		{
			case ShopProductPaymentOption.Fame:
				if (CheckAvailableFame(product.Id) == false)
				{
					ShowInsufficientFameMessage();
					yield break;
				}
				break;

			case ShopProductPaymentOption.Ruby:
				if (CheckAvailableRuby(product.Id) == false)
				{
					ShowBuyRubyQuestionDialog();
				    yield break;
				}
				break;
		}

		// Fame products always use the FameMultiple machine. For ruby products, Value > 1 picks
		// RubyMultiple, otherwise RubySingle. The fame count is the remaining count capped by the
		// per-purchase limit: for example, 7 remaining with a limit of 10 gives 7.
		bool fame = product.PaymentOption == ShopProductPaymentOption.Fame;
		UiDialogHandle confirm = G.UiManager.ShowModal(BuyShopProductConfirmDialog, new GachaConfirmDialog.Argument()
		{
			GachaType = fame ? CutSceneGacha.GachaType.FameMultiple : product.Value > 1 ? CutSceneGacha.GachaType.RubyMultiple : CutSceneGacha.GachaType.RubySingle,
			IsMultipleTypeMachine = fame || product.Value > 1,
			ProductId = productId,
			Count = fame ? Math.Min(G.Uc.GetRemainingFameGachaCount(), product.BuyCountLimitAtOneTime) : 1,
		});

		yield return StartCoroutine(confirm.WaitForHide());

		if (confirm.ReturnValue == null || (bool)confirm.ReturnValue == false)
			yield break;

		// Started rather than yielded, so this coroutine finishes while the pull continues in
		// ProcessGacha.
		StartCoroutine(ProcessGacha(productId));
	}

	/// <summary>
	/// Recomputes the count instead of taking it from the confirm dialog. The fame and medal
	/// multiple products use min(remaining, limit), for example 3 remaining with a limit of 10
	/// gives 3; every other product pulls once.
	/// </summary>
	public IEnumerator ProcessGacha(int productId)
	{
		ShopProduct product = ShopProduct.Table[productId];

		int productCount = 0;
		switch (productId)
		{
			case FameGachaProductId:
				productCount = Math.Min(G.Uc.GetRemainingFameGachaCount(), product.BuyCountLimitAtOneTime);
				break;
			case EidTable.ShopProduct.MedalGachaMultiple:
				productCount = Math.Min(G.Uc.GetRemainingMedalGachaCount(), product.BuyCountLimitAtOneTime);
				break;
			default:
				productCount = 1;
				break;
		}

		TutorialToolkit.Toolkit.HideIndicator();
		// The cut scene coroutine runs on G.ActiveSceneObject rather than this component, and is
		// awaited before RefreshPage updates the fame count and price.
		yield return G.ActiveSceneObject.StartCoroutine(G.CutSceneManager.ProcessPlayCutScene(new CutSceneArgument()
		{
			Id = "Gacha",
			Data = new CutSceneGacha.Argument()
			{
				MachineType = ShopTaskProcessor.GetMachineTypeByProductId(product, productCount),
				Count = productCount,
				ProductId = productId,
			},
		}));
		RefreshPage();
	}

	/// <summary>
	/// With no communicator (G.Comm null) the check always passes. Otherwise the ruby balance is
	/// compared against G.Uc.GetProductPrice, and an equal amount is enough.
	/// </summary>
	private static bool CheckAvailableRuby(int productId)
	{
		if (G.Comm == null)
			return true;

		return G.Uc.User.GetRuby() >= G.Uc.GetProductPrice(ShopProduct.Table[productId]);
	}

	/// <summary>
	/// On Ok, the ruby gacha dialog is hidden and RubyShopDialog opens as a modal root; cancel does
	/// nothing.
	/// </summary>
	private void ShowBuyRubyQuestionDialog()
	{
		UiMessageBox.ShowQuestionBox(Nls.Str("루비가 부족합니다.") + "\n" + Nls.Str("구매를 위해 이동하시겠습니까?"),
			Nls.Str("루비구매"),
			UiMessageBox.QuestionType.OkCancel,
			result =>
			{
				if (result == UiMessageBox.QuestionResult.Ok)
				{
					RubyGachaDialog.Hide();
					G.UiManager.ShowModalRoot<RubyShopDialog>();
				}
			},
			Nls.Str("루비구매"));
	}

	/// <summary>
	/// Same rule as CheckAvailableRuby, but compares the user's Fame against the product price.
	/// </summary>
	private static bool CheckAvailableFame(int productId)
	{
		if (G.Comm == null)
			return true;

		return G.Uc.User.Fame >= G.Uc.GetProductPrice(ShopProduct.Table[productId]);
	}

	private static void ShowInsufficientFameMessage()
	{
		UiMessageBox.ShowMessageBox(Nls.Str("우정 포인트가 부족합니다"), Nls.Str("뽑기"));
	}

	// ------------------------------------------------------------------------
	// 페이지 타입별 표시
	// ------------------------------------------------------------------------
	private void RefreshPage()
	{
		// Only the fame page has dynamic button text. The count label shows max(count, 1) and the
		// price label shows max(price × count, price). For example, with a price of 200: 5
		// remaining shows "5" and 1000; 0 remaining still shows 1 and 200.
		GameObject page = PageControl.CurrentPage;
		int pageIndex = PageControl.CurrentPageIndex;

		if (pageIndex == (int)GachaPage.Fame)
		{
			GachaTypePageTemplateAccessor accessor = page.GetComponent<GachaTypePageTemplateAccessor>();
			ShopProduct product = ShopProduct.Table[FameGachaProductId];
			int productCount = Math.Min(G.Uc.GetRemainingFameGachaCount(), product.BuyCountLimitAtOneTime);
			int productPrice = G.Uc.GetProductPrice(product);

			accessor.CompletelyGachaButton_Description.text = Nls.Format("{0}회", Math.Max(productCount, 1));
			accessor.CompletelyGachaButton_Label.text = Math.Max(productPrice * productCount, productPrice).ToString();
		}
	}

	/// <summary>
	/// Priority is the special festival, then the normal festival, then the weekly element/class
	/// rotation. A festival counts only if its CharacterIds is non-null. The event background stays
	/// hidden unless the chosen festival has a banner URL, whose %Lang% token is replaced with the
	/// current language key.
	/// </summary>
	private void ShowRubyPromotion(GachaTypePageTemplateAccessor accessor)
	{
		UiUtility.SetButtonEnable(accessor.Promotion_DetailButton.gameObject, true);

		FestivalRubyGacha festival = FestivalManager.Instance.RubyGachaContext.GetSpecialFestival(G.Uc);

		FestivalRubyGacha normalFestival = FestivalManager.Instance.RubyGachaContext.GetNormalFestival(G.Uc);

		accessor.Frame_EventBackground.gameObject.SetActive(false);

		if (festival != null && festival.CharacterIds != null)
		{
			var imagePath = festival.BannerImageUrl;
			if (imagePath != null)
			{
				var imageUrl = imagePath.Replace("%Lang%", LocalizationManager.GetLangKey());
				accessor.Frame_EventBackground.gameObject.SetActive(true);
				accessor.Frame_EventBackground.GetComponent<WebTexture>().Url = imageUrl;
			}

			accessor.Promotion_Description_Title_Label.text = Nls.Str("Hero Festival");
			accessor.Promotion_Description_Time_Label.text = GetPromotionTime(festival.EndTime);
			// The hour count is the festival's whole span, truncated: a span of 2 days 3.5 hours
			// shows 51.
			accessor.Promotion_Description_DescLabel.text = Nls.Format("{0}시간 한정으로 ★5, ★6 캐릭터들의 등장확률이 크게 상승하는 히어로 페스티벌!",
				(int)(festival.EndTime - festival.StartTime).TotalHours);

			BuildSlot(accessor.Slot, festival.CharacterIds);
		}
		else if (normalFestival != null && normalFestival.CharacterIds != null)
		{
			var imagePath = normalFestival.BannerImageUrl;
			if (imagePath != null)
			{
				var imageUrl = imagePath.Replace("%Lang%", LocalizationManager.GetLangKey());
				accessor.Frame_EventBackground.gameObject.SetActive(true);
				accessor.Frame_EventBackground.GetComponent<WebTexture>().Url = imageUrl;
			}

			accessor.Promotion_Description_Title_Label.text = Nls.Str("운영자 확률업!");
			accessor.Promotion_Description_Time_Label.text = GetPromotionTime(normalFestival.EndTime);
			accessor.Promotion_Description_DescLabel.text = Nls.Format("운영자에 의해 특별히 선택된 {0}개 캐릭터의 등장확률이 {1}배 상승!",
				normalFestival.CharacterIds.Length, GameRule.Data.RubyGachaNormalFestivalNoticeProb);

			BuildSlot(accessor.Slot, normalFestival.CharacterIds);
		}
		else
		{
			CharacterElement onElement = Gacha.GetWeeklyElement();
			CharacterClass onClass = Gacha.GetWeeklyClass();

			string onElementText = onElement.ToLocaleString(false);
			string onClassText = onClass.ToLocaleString();

			accessor.Promotion_Description_Title_Label.text = Nls.Format("{0} & {1} 확률업!", onElementText, onClassText);
			// The rotation ends at the next multiple of the period. With a period of 7 and
			// DayIndex 10, 10 % 7 = 3, so 4 days are added to today's date.
			accessor.Promotion_Description_Time_Label.text = GetPromotionTime(Clock.ServiceNow.Date.AddDays(GameRule.Data.GachaElementPeriodDays - (DateHelper.DayIndex % GameRule.Data.GachaElementPeriodDays)));
			accessor.Promotion_Description_DescLabel.text = Nls.Format("{0} 캐릭터와 {1} 캐릭터의 등장확률이 {2}배 상승!",
				onElementText, onClassText, GameRule.Data.RubyGachaRotationNoticeProb);

			UiUtility.SetButtonEnable(accessor.Promotion_DetailButton.gameObject, false);

			// Combines an element cycle of 3 and a class cycle of 5 into an index from 0 to 14, so
			// the rotation table needs at least 15 rows. For example, periods 7 and 3 with
			// DayIndex 10 give (1 % 3) × 5 + (3 % 5) = 8.
			int index = (DateHelper.DayIndex / GameRule.Data.GachaElementPeriodDays % 3) * 5 + (DateHelper.DayIndex / GameRule.Data.GachaClassPeriodDays % 5);
			BuildSlot(accessor.Slot, GameRule.Data.GachaRubyRotationCharacter[index]);
		}
	}

	/// <summary>
	/// Clears the slot's children and always builds six cells in a 3×2 grid at x = (i % 3) × 103
	/// and y = -100 × (i / 3); i = 4 lands at (103, -100). Ids beyond six are ignored. Cells
	/// without an id get CharacterId 0.
	/// </summary>
	private void BuildSlot(GameObject slot, int[] characterIds)
	{
		Utility.DestroyChildAll(slot);

		int count = Math.Min(characterIds.Length, 6);

		for (int i = 0; i < 6; i++)
		{
			GameObject obj = NGUITools.AddChild(slot, SlotTemplate);
			Utility.SetLocalPositionXY(obj.transform, i % 3 * 103, -100 * (i / 3));

			GachaPromotionSlotAccessor accessor = obj.GetComponent<GachaPromotionSlotAccessor>();
			CharacterSlot chSlot = accessor.CharacterSlot;
			chSlot.CharacterId = (i < count ? characterIds[i] : 0);
			chSlot.BindClickToDetailDialog(true);
			obj.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// With a fame festival, the page shows its characters and the remaining time. Without one, it
	/// shows GachaFameBaseCharacter, clears the time label and disables the detail button.
	/// </summary>
	private void ShowFamePromotion(GachaTypePageTemplateAccessor accessor)
	{
		UiUtility.SetButtonEnable(accessor.Promotion_DetailButton.gameObject, true);

		accessor.Frame_EventBackground.gameObject.SetActive(false);

		FestivalFameGacha festival = FestivalManager.Instance.FameGachaContext.GetNormalFestival(G.Uc);

		if (festival != null && festival.CharacterIds != null)
		{
			UiUtility.SetButtonEnable(accessor.Promotion_DetailButton.gameObject, true);
			accessor.Promotion_Description_Title_Label.text = Nls.Str("레어재료 확률업!");
			accessor.Promotion_Description_DescLabel.text = Nls.Format("이벤트 기간동안 레어재료 획득 확률이 {0}배!", GameRule.Data.FameGachaNormalFestivalNoticeProb);
			accessor.Promotion_Description_Time_Label.text = GetPromotionTime(festival.EndTime);

			BuildSlot(accessor.Slot, festival.CharacterIds);
		}
		else
		{
			accessor.Promotion_Description_Title_Label.text = Nls.Str("레어재료 획득가능!");
			accessor.Promotion_Description_DescLabel.text = Nls.Str("진화와 각성에 필요한 재료를 얻을 수 있습니다.");
			accessor.Promotion_Description_Time_Label.text = string.Empty;
			UiUtility.SetButtonEnable(accessor.Promotion_DetailButton.gameObject, false);
			BuildSlot(accessor.Slot, GameRule.Data.GachaFameBaseCharacter);
		}
	}

	/// <summary>
	/// Chooses the festival with the same priority as the promotion panel. Each character is
	/// written as a colour-tagged "Name(★grade)" and the list is joined with commas. Only the ruby
	/// special festival message includes a multiplier. With no festival, no message is shown.
	/// </summary>
	public void OnDetailButtonClick()
	{
		int pageIndex = PageControl.CurrentPageIndex;

		if (pageIndex == (int)GachaPage.Ruby)
		{
			FestivalRubyGacha festival = FestivalManager.Instance.RubyGachaContext.GetSpecialFestival(G.Uc);

			FestivalRubyGacha normalFestival = FestivalManager.Instance.RubyGachaContext.GetNormalFestival(G.Uc);

			if (festival != null && festival.CharacterIds != null)
			{
				string idsString = string.Join(", ", (from p in festival.CharacterIds
					select Character.Table[p] into ch
					select string.Format("[{0}]{1}(★{2})[-]", ch.Element.GetColor().GetRgbHexString(), ch.Name,
						ch.Grade)).ToArray());

				UiMessageBox.ShowMessageBox(
					Nls.Format("{0}의 등장확률이 {1}배 상승합니다.", idsString + "[EDD4B9]", 
					GameRule.Data.RubyGachaSpecialFestivalNoticeProb), Nls.Str("상세정보"));
			}
			else if (normalFestival != null && normalFestival.CharacterIds != null)
			{
				string idsString = string.Join(", ", (from p in normalFestival.CharacterIds
					select Character.Table[p] into ch
					select string.Format("[{0}]{1}(★{2})[-]", ch.Element.GetColor().GetRgbHexString(), ch.Name,
						ch.Grade)).ToArray());

				UiMessageBox.ShowMessageBox(Nls.Format("{0}의 등장확률이 상승합니다.", idsString + "[EDD4B9]"), 
					Nls.Str("상세정보"));
			}
		}
		else if (pageIndex == (int)GachaPage.Fame)
		{
			FestivalFameGacha festival = FestivalManager.Instance.FameGachaContext.GetNormalFestival(G.Uc);
			if (festival != null && festival.CharacterIds != null)
			{
				string idsString = string.Join(", ", (from p in festival.CharacterIds
				select Character.Table[p] into ch
				select string.Format("[{0}]{1}(★{2})[-]", ch.Element.GetColor().GetRgbHexString(), ch.Name,
					ch.Grade)).ToArray());

				UiMessageBox.ShowMessageBox(Nls.Format("{0}의 등장확률이 상승합니다.", idsString + "[EDD4B9]"),
					Nls.Str("상세정보"));
			}
		}
	}

	/// <summary>
	/// Picks the largest unit that is at least 1, truncating toward zero: 1 day 20 hours shows 1
	/// day, and 50.9 minutes shows 50. A date already past falls through to zero or negative
	/// minutes.
	/// </summary>
	private string GetPromotionTime(DateTime date)
	{
		TimeSpan timeSpan = date - Clock.ServiceNow;

		if (timeSpan.TotalDays >= 1)
			return Nls.Format("{0}일 남음", (int)timeSpan.TotalDays);

		if (timeSpan.TotalHours >= 1)
			return Nls.Format("{0}시간 남음", (int)timeSpan.TotalHours);

		return Nls.Format("{0}분 남음", (int)timeSpan.TotalMinutes);
	}
}
