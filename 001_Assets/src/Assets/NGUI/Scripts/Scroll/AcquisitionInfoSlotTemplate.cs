/*
 * Fills one row that shows a way to obtain something, selected by an AcquisitionRoute with an
 * optional Stage or Character parameter. ConstructSlot can dim and disable the button. It then
 * binds a value to the button, picks one of three icons, sets the icon and description labels, and
 * attaches a click handler, all chosen by the route. Most handlers read the bound value back,
 * record where to return in G.MainContext and load MainScene. The others open modal dialogs. Order
 * matters: the Evolution description reads the character id that SetParameter has just written to
 * the lazily found CharacterSlot.
 */
using UnityEngine;

using System;
using System.Linq;

using Core.Utility;

using GameCommon.Data;


using GameCommon.Message;

public class AcquisitionInfoSlotTemplate : MonoBehaviour
{
	public AcquisitionInfoSlotTemplateAccessor Accessor;

	private CharacterSlot m_characterSlot;
	/// <summary>
	/// The slot is looked up on first access through the PrefabInstance component on
	/// Accessor.CharacterSlotPrefabInstance and is cached afterwards.
	/// </summary>
	public CharacterSlot CharacterSlot
	{
		get
		{
			if (m_characterSlot == null)
			{
				var prefabInstance = Accessor.CharacterSlotPrefabInstance.GetComponent<PrefabInstance>();
				m_characterSlot = prefabInstance.GetInstance().GetComponent<CharacterSlot>();
			}
			return m_characterSlot;
		}
	}	
	
	public void ConstructSlot(AcquisitionRoute route, object param = null, bool disable = false) 
	{
		// Passing false leaves the button's current state as it is; nothing here re-enables a
		// button that was disabled before.
		if (disable)
		{
			Utility.SetChildWidgetContentAlpha(Accessor.Button.gameObject, 0.5f);
			Accessor.Button.isEnabled = false;			
		}

		// This must run before SetDescriptionLabel, because the Evolution label reads the
		// CharacterId written here.
		SetParameter(route, param);

		SetIcon(route);
		SetIconLabel(route, param);
		SetDescriptionLabel(route, param);
		SetButton(route);
	}

	private void SetParameter(AcquisitionRoute route, object param)
	{
		// Shop routes bind a SaleStandType and gacha routes bind a gacha page. GoToShop and
		// GoToGacha read these values back with the matching type.
		switch (route) 
		{
  		    case AcquisitionRoute.Medal:
			    Utility.SetBoundParameter(Accessor.Button.gameObject, SaleStandType.Medal);
				break;
  		    case AcquisitionRoute.Premium:
				Utility.SetBoundParameter(Accessor.Button.gameObject, SaleStandType.Premium);
				break;
			case AcquisitionRoute.RubyGacha:
				Utility.SetBoundParameter(Accessor.Button.gameObject, MainScene_Gacha.GachaPage.Ruby);
				break;
			case AcquisitionRoute.FameGacha:
				Utility.SetBoundParameter(Accessor.Button.gameObject, MainScene_Gacha.GachaPage.Fame);
				break;	
		}

		if (param == null)
		    return;


		// The exact type comparison means a subclass of Stage or Character does not match. For
		// Event, Adventure and Superior, the stage id is bound for GoToStage to read.
		if (param.GetType() == typeof(Stage)) 
		{
			if (route == AcquisitionRoute.Event || route == AcquisitionRoute.Adventure || route == AcquisitionRoute.Superior)
			{
				var stage = (Stage)param;
				Utility.SetBoundParameter(Accessor.Button.gameObject, stage.Id);			
			}			
		}
		
		if (param.GetType() == typeof(Character)) 
		{
			// For Evolution the slot shows the character that precedes the given one, taken from
			// EidHelper.GetPreviousCharacter.
			if (route == AcquisitionRoute.Evolution)
			{
				var character = (Character)param;
				var previousCharacterId = EidHelper.GetPreviousCharacter(character.Id);
		        CharacterSlot.CharacterId = previousCharacterId;
			}
		}
	}
	
	private void SetIcon(AcquisitionRoute route)
	{
		// The route shows exactly one of the shop icon, the hexagon icon or the character slot. A
		// route not listed here leaves all three as they were.
		switch (route) 
		{
		  case AcquisitionRoute.RubyGacha:		
		  case AcquisitionRoute.FameGacha:		
		  case AcquisitionRoute.Jackpot:		
		  case AcquisitionRoute.Medal:	
		  case AcquisitionRoute.Premium:		
		    Accessor.ShopIcon.gameObject.SetActive(true);
			Accessor.HexagonIcon.gameObject.SetActive(false);
		    CharacterSlot.gameObject.SetActive(false);			
		    break;	
		  case AcquisitionRoute.Evolution:
		    Accessor.ShopIcon.gameObject.SetActive(false);
			Accessor.HexagonIcon.gameObject.SetActive(false);
		    CharacterSlot.gameObject.SetActive(true);
		    break;
  		  case AcquisitionRoute.Event:
		  case AcquisitionRoute.Superior:		
		  case AcquisitionRoute.Adventure:
		  case AcquisitionRoute.HordeWeekly:	
		  case AcquisitionRoute.EndlessWeekly:	
		  case AcquisitionRoute.EndlessDaily:
		    Accessor.ShopIcon.gameObject.SetActive(false);
			Accessor.HexagonIcon.gameObject.SetActive(true);
			CharacterSlot.gameObject.SetActive(false);		
		    break;							
		}
	}

	private void SetIconLabel(AcquisitionRoute route, object param)
	{
		// Labels use NGUI colour tags of the form [rrggbb]text[-]. Routes that show the shop icon
		// or the character slot get an empty label.
		switch (route) 
		{
		  case AcquisitionRoute.RubyGacha:		
		  case AcquisitionRoute.FameGacha:		
		  case AcquisitionRoute.Jackpot:		
		  case AcquisitionRoute.Medal:	
		  case AcquisitionRoute.Premium:		
		  case AcquisitionRoute.Evolution:		  
		    Accessor.IconLabel.text = string.Empty;
		    break;	
		  case AcquisitionRoute.Event:
		    Accessor.IconLabel.text = "[fff000]" + Nls.Str("강림") + "[-]";
		    break;		
		  case AcquisitionRoute.Superior:
		    Accessor.IconLabel.text = "[ffffff]" + Nls.Str("과거") + "[-]";
		    break;	
		  case AcquisitionRoute.Adventure:
		    Accessor.IconLabel.text = "[ffffff]" + Nls.Str("모험") + "[-]";
		    break;															
		  case AcquisitionRoute.HordeWeekly:
		  case AcquisitionRoute.EndlessWeekly:
		  case AcquisitionRoute.EndlessDaily:
		    Accessor.IconLabel.text = "[bc64ff]" + Nls.Str("도전") + "[-]";
		    break;	
		}
	}
	
	private void SetDescriptionLabel(AcquisitionRoute route, object param)
	{
		switch (route) 
		{
		  case AcquisitionRoute.RubyGacha:		
		    Accessor.Label.text = Nls.Str("상점에서 루비뽑기");
		    break;	
		  case AcquisitionRoute.FameGacha:		
		    Accessor.Label.text = Nls.Str("상점에서 우정뽑기");
		    break;	
		  case AcquisitionRoute.Medal:		
		    Accessor.Label.text = Nls.Str("상점에서 메달로 구매");
		    break;	
		  case AcquisitionRoute.Premium:
				Accessor.Label.text = Nls.Str("상점에서 프리미엄 구매");
		    break;						
		  case AcquisitionRoute.Jackpot:		
		    Accessor.Label.text = Nls.Str("캐릭터 대박상자 열기");
		    break;	
		  case AcquisitionRoute.Evolution:		
		    // This is the id set in SetParameter, so the name shown is that of the preceding
		    // character.
		    var character = Character.Table.TryGet(CharacterSlot.CharacterId);
		    Accessor.Label.text = Nls.Format("{0} 진화", character.Name);
		    break;			
  		  case AcquisitionRoute.Event:  
		    // Event needs a Stage param with at least one character reward. First takes the
		    // earliest such reward and throws InvalidOperationException if there is none.
		    var stageEvent = (Stage)param;
		    var rewardItem = stageEvent.Rewards.First(r => (r.Goods.Type == GoodsType.Character));
		    var character1 = Character.Table.TryGet(rewardItem.Goods.Value);
		    Accessor.Label.text = Nls.Format("{0} 출현", character1.Name);
		    break;		
  		  case AcquisitionRoute.Superior:		    
		    // Superior and Adventure both show the stage's full name and need a Stage param.
		    Accessor.Label.text = ((Stage)param).GetFullName();
		    break;	
		  case AcquisitionRoute.Adventure:		    
		    Accessor.Label.text = ((Stage)param).GetFullName();
		    break;		
  		  case AcquisitionRoute.HordeWeekly:		    
		    Accessor.Label.text = Nls.Str("도전의땅 주간순위 보상");
		    break;			
  		  case AcquisitionRoute.EndlessWeekly:		    
		    Accessor.Label.text = Nls.Str("그랑프리 주간순위 보상");
		    break;			
  		  case AcquisitionRoute.EndlessDaily:		    
		    Accessor.Label.text = Nls.Str("그랑프리 일일 누적웨이브 보상");
		    break;		
		}
	}
	
	private void SetButton(AcquisitionRoute route)
	{
		// Horde and Endless routes reuse GoToStage after overwriting the bound stage id in their
		// own handlers.
		switch (route) 
		{
		    case AcquisitionRoute.RubyGacha:
			case AcquisitionRoute.FameGacha:
				Utility.BindOnClick(Accessor.Button, GoToGacha);	
				break;
  		    case AcquisitionRoute.Medal:
			case AcquisitionRoute.Premium:
				Utility.BindOnClick(Accessor.Button, GoToShop);	
				break;
			case AcquisitionRoute.Jackpot:
				Utility.BindOnClick(Accessor.Button, ShowJackpotBoxDialog);	
				break;
			case AcquisitionRoute.Evolution:
				Utility.BindOnClick(Accessor.Button, ShowDetailDialog);	
				break;
  		    case AcquisitionRoute.Event:
			case AcquisitionRoute.Superior:
			case AcquisitionRoute.Adventure:
				Utility.BindOnClick(Accessor.Button, GoToStage);	
				break;
  		    case AcquisitionRoute.HordeWeekly:
				Utility.BindOnClick(Accessor.Button, GoToHorde);	
		        break;
  		    case AcquisitionRoute.EndlessWeekly:
  		    case AcquisitionRoute.EndlessDaily:
				Utility.BindOnClick(Accessor.Button, GoToEndless);	
		        break;				
		}
	}
	
	// onclick events
	public void GoToGacha(GameObject go)
	{
		// The gacha page bound in SetParameter is stored with the Gacha return mode before
		// MainScene is loaded.
		G.MainContext.ReturnModeGachaPageIndex = Utility.GetBoundParameter<MainScene_Gacha.GachaPage>(go);
		G.MainContext.ReturnMode = MainContext.ReturnModeType.Gacha;
		Application.LoadLevel("MainScene");		
	}

	public void GoToShop(GameObject go)
	{
		G.MainContext.ReturnModeSaleStandType = Utility.GetBoundParameter<SaleStandType>(go);
		G.MainContext.ReturnMode = MainContext.ReturnModeType.Shop;
		Application.LoadLevel("MainScene");		
	}	

	public void GoToStage(GameObject go)
	{
		G.MainContext.StageId = Utility.GetBoundParameter<int>(go);
		// The region is read from the stage table, so both ids are set together before MainScene
		// loads.
		G.MainContext.RegionId = Stage.Table[G.MainContext.StageId].ParentRegion.Id;					
		G.MainContext.ReturnMode = MainContext.ReturnModeType.AdventureStage;
		Application.LoadLevel("MainScene");
	}
	
	public void GoToHorde(GameObject go)
	{
		// The button's bound value is replaced with the fixed first horde stage, and GoToStage
		// then reads the bound int from go.
		Utility.SetBoundParameter(Accessor.Button.gameObject, EidTable.Stage.FirstHordeStage);
		GoToStage(go);
	}		

	public void GoToEndless(GameObject go)
	{
		Utility.SetBoundParameter(Accessor.Button.gameObject, EidTable.Stage.EndlessStage);
		GoToStage(go);
	}	
	
	public void ShowDetailDialog(GameObject go)
	{	
		// The id is read before any dialog changes. An open CharacterDetailDialog is closed so
		// that a fresh one is shown with this character's card book.
		var characterId = CharacterSlot.CharacterId;
		var modalHandle = G.UiManager.GetModalHandle<CharacterDetailDialog>();
		if (modalHandle != null)
	        modalHandle.Dialog.Hide(null);	
			
		modalHandle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
		var dialog = (CharacterDetailDialog)modalHandle.Dialog;
		
		dialog.SetCardBook(characterId);			

		// A MaterialInfoDialog that is still open is hidden after the new dialog appears.
		var modalHandleMaterial = G.UiManager.GetModalHandle<MaterialInfoDialog>();
		if (modalHandleMaterial != null)
	        modalHandleMaterial.Dialog.Hide(null);			
	}	

	public void ShowJackpotBoxDialog(GameObject go)
	{	
		// The same sequence is used for the jackpot box: close the character detail dialog, show
		// the box for the fixed JackpotBox product, then hide any material info dialog.
		var modalHandle = G.UiManager.GetModalHandle<CharacterDetailDialog>();
		if (modalHandle != null)
	        modalHandle.Dialog.Hide(null);	
				
		G.UiManager.ShowModalRoot<JackpotBoxDialog>(new JackpotBoxDialog.Argument(){ProductId = EidTable.ShopProduct.JackpotBox}, UiManager.ShowModalOption.BlackCurtain);		

		var modalHandleMaterial = G.UiManager.GetModalHandle<MaterialInfoDialog>();
		if (modalHandleMaterial != null)
	        modalHandleMaterial.Dialog.Hide(null);			
	}		
}
