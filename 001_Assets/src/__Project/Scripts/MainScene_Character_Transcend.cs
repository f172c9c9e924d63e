/*
 * Runs a tab page where the player picks one base character, then up to five eligible material
 * characters from the inventory. It previews the resulting transcendence level, max level and gold
 * cost, then submits the transcend request. Inventory callbacks route taps into OnItemSelected,
 * which records a base id and an ordered list of material ids. RefreshMaterialSlots and
 * ShowInformation redraw the slots and the before/after stat panel from that state. The transcend
 * button validates the selection and gold, then chains coroutines: warning dialogs, the visual
 * effect, the server call (or a local preview when there is no communicator), and finally a reset
 * of the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;
using Core.Utility;
using Data;
using Newtonsoft.Json;

public class MainScene_Character_Transcend : TabPage
{
	public CharacterTranscendResultDialog TranscendDialog;
	public MaxTanscendInfoDialog MaxTranscendInfoDialog;
	
	public SlotCursor BaseSlotCursor;
	public CharacterSlot BaseSlot;
	public GameObject MaterialSlots;
	public GameObject MaterialSlotTemplate;
	public GameObject GuideBox1;
	public GameObject GuideBox2;
	public GameObject TranscendButton;
	public GameObject TranscendButtonDisable;
	public UILabel TranscendButtonPriceLabel;
	public UILabel TranscendButtonLabel;
	public CharacterRaiseStatBoxAccessor Accessor;
	public UILabel ExpGainLabel;
	public UILabel MaxLevelLabel;
	public Inventory Inventory;
	public SoulStoneInventory SoulStoneInventory;
	public CharacterUpgradeEffect TranscendEffect;
	
	/// <summary>
	/// Preview for one set of materials: the base item with the summed experience and power level
	/// applied, the summed experience, and the summed gold price.
	/// </summary>
	private class ExpectedTranscendenceInfo
	{
		public UserItem		Item;
		public int			GainedExp;
		public int			TotalCost;
	}
	
	/// <summary>
	/// SetLayout compares these values with &lt;, so their order matters: Empty &lt; TargetSelected
	/// &lt; MaterialSelected.
	/// </summary>
	private enum LayoutType
	{
		Empty,
		TargetSelected,
		MaterialSelected,
	}
	
	/// <summary>
	/// Zero means no base is chosen; OnItemSelected, OnBaseItemClick and OnMaterialInfoClick all
	/// branch on that.
	/// </summary>
	private int					_baseItemId;
	/// <summary>
	/// Material ids in the order they were picked; id i is drawn in material slot i, and the count
	/// never exceeds the number of slots.
	/// </summary>
	private readonly List<int>	_materialItemIds = new List<int>();
	/// <summary>
	/// Filled by BuildMaterialSlots; SetLayout reads element 0, so slots must exist before any
	/// layout change.
	/// </summary>
	private readonly List<RaiseMaterialTemplateAccessor> _materials = new List<RaiseMaterialTemplateAccessor>();
	/// <summary>
	/// Set for the whole server round trip; blocks a second ProcessTranscend and makes OnPageHide
	/// show the cancel notice.
	/// </summary>
	private bool 				_isTranscendOnGoing;
	/// <summary>
	/// True while ProcessTranscendEffect runs; OnTranscendButtonClick ignores clicks during that
	/// time.
	/// </summary>
	private bool				_isShowingTranscendEffect;
	
	void OnEnable()
	{
		// Paired with UnregisterListenerAll in OnDisable, so the page reacts to item changes only
		// while it is enabled.
		G.EventSystem.RegisterListener<UserItemChangeEvent>(OnUserItemChange);
	}
	
	void OnDisable()
	{
		G.EventSystem.UnregisterListenerAll(this);
	}

	void OnUserItemChange()
	{
		// If the base item is no longer owned, the whole selection is reset.
		if (G.Uc.Items.ContainsKey(_baseItemId) == false)
		{
			Clear();
			return;
		}

		// Otherwise only materials that disappeared are dropped, and the slots are redrawn only
		// when at least one was removed.
		bool remove = _materialItemIds.RemoveAll((int id) => { return G.Uc.Items.ContainsKey(id) == false; }) > 0;
		if (remove)
		{
			RefreshMaterialSlots();
			ShowInformation();
		}
	}

	public override void OnPageLoad()
	{
		BaseSlot.Clicked = OnBaseItemClick;
		BaseSlot.BindLongPressToDetailDialog(true);
	}
	
	public override void OnPageShow(object parameter)
	{
		if (Inventory.gameObject.activeSelf == false)
		{
			Inventory.gameObject.SetActive(true);
		}

		if (SoulStoneInventory.gameObject.activeSelf)
		{
			SoulStoneInventory.gameObject.SetActive(false);
		}
		
		Inventory.Bind(OnItemSelected, OnItemShown);
		Inventory.SortDropDown.SetValue(70, "InventorySortValue_Transcend");
		
		// Slots are rebuilt before a preselected item is applied, because OnItemSelected reaches
		// SetLayout, which indexes _materials[0].
		BuildMaterialSlots();

		if (parameter != null)
		{
			// The parameter must be a boxed int item id; any other boxed type makes this cast
			// throw.
			int itemId = (int)parameter;
			OnItemSelected(itemId);
		}
			
		MaxLevelLabel.text = Nls.Format("최대레벨을 {0}만큼 상승시킵니다.", GameRule.Data.TranscendenceLevelFactor);
		ShowInformation();
	}

	public override void OnPageHide(bool onDestroy)
	{
		// On a plain hide (not destroy), a request still in flight gets its sound stopped, a
		// cancel notice, and the input blocker removed before the reset.
		if (!onDestroy)
		{
			if (_isTranscendOnGoing)
			{
				AudioController.Stop("Transcend");

				UiMessageBox.ShowMessageBox(Nls.Str("초월이 취소되었습니다."), Nls.Str("알림"));
				G.UiManager.HideInputBlocker();
			}
			
			Clear();
			TranscendEffect.DestroyEffects();
		}
		
		// The inventory list is redrawn on every hide, including on destroy.
		Inventory.ShowItems();
	}
	
	/// <summary>
	/// Resets all selection state. It also rebuilds the slots, refreshes the panel and every
	/// inventory item, and returns to the Empty layout.
	/// </summary>
	void Clear()
	{
		_baseItemId = 0;
		BaseSlot.Clear();
		BaseSlot.gameObject.SetActive(false);
		_materialItemIds.Clear();
		
		BuildMaterialSlots();
		ShowInformation();
		Inventory.RefreshItemAll();
		
		SetLayout(LayoutType.Empty);
		_isTranscendOnGoing = false;
	}
	
	/// <summary>
	/// For example, TargetSelected turns the base cursor off and highlights the first material
	/// slot. It hides both guide boxes, keeps the disabled-button overlay (TargetSelected &lt;
	/// MaterialSelected), and shows the stat panel.
	/// </summary>
	void SetLayout(LayoutType layout)
	{
		BaseSlotCursor.Highlight = layout == LayoutType.Empty;
		BaseSlotCursor.Refresh();
		
		_materials[0].SlotCursor.Highlight = layout == LayoutType.TargetSelected;
		_materials[0].SlotCursor.Refresh();

		GuideBox1.SetActive(layout == LayoutType.Empty);
		GuideBox2.SetActive(layout == LayoutType.Empty);

		TranscendButtonDisable.SetActive(layout < LayoutType.MaterialSelected);
		Accessor.gameObject.SetActive(layout != LayoutType.Empty);
		Accessor.StatAfter.gameObject.SetActive(layout != LayoutType.Empty);
	}

	/// <summary>
	/// Destroys the existing slot children and creates five new ones. Each sits 96 units right of
	/// the previous, so slot 3 is at x = 288. This count also sets the selection cap in
	/// OnItemSelected.
	/// </summary>
	void BuildMaterialSlots()
	{
		Utility.DestroyChildAll(MaterialSlots);
		_materials.Clear();

		for (int i = 0; i < 5; ++i)
		{
			var obj = NGUITools.AddChild(MaterialSlots, MaterialSlotTemplate);
			obj.transform.SetLocalPositionX(i * 96);
			obj.SetActive(true);
			
			var accessor = obj.GetComponent<RaiseMaterialTemplateAccessor>();
			_materials.Add(accessor);
		}
	}
	
	/// <summary>
	/// With no base, the tap chooses the base. Afterwards it resets when the base is tapped again,
	/// removes an already picked material, or adds a new eligible material.
	/// </summary>
	public void OnItemSelected(int itemId)
	{
		UserItem targetItem = G.Uc.GetItem(itemId);
		// Equip and Weapon entries are ignored in both modes.
		if (targetItem.Character.Class == CharacterClass.Equip || targetItem.Character.Class == CharacterClass.Weapon)
		{
			return;
		}

		if (_baseItemId == 0)
		{
			// Soul stones and characters already at the transcendence cap cannot become the base.
			if (targetItem.Character.Class == CharacterClass.SoulStone 
                || targetItem.Transcendence >= GameRule.Data.TranscendenceMax)
			{
				return;
			}
			
			_baseItemId = itemId;

			Inventory.RefreshItemAll();
			BaseSlot.Set(targetItem, itemId);
			BaseSlot.gameObject.SetActive(true);
			
			SetLayout(LayoutType.TargetSelected);

			// Comparator used after a base is chosen. When ItemSort.CheckParameter returns false,
			// its result decides. Otherwise items usable as material for this base (captured at
			// selection time) sort first, and ties return 0.
			Inventory.SortComparison = (x, y) =>
			{
				{
					int result;
					if (Data.ItemSort.CheckParameter(x, y, out result) == false)
					{
						return result;
					}
				}
				
				bool youCan = GameRule.Data.CanBeTranscendenceMaterial(targetItem, G.Uc.Items[x]);
				bool metoo  = GameRule.Data.CanBeTranscendenceMaterial(targetItem, G.Uc.Items[y]);

				if (youCan == true && metoo == false)
				{
					return -1;
				}
				else if (youCan == false && metoo == true)
				{
					return 1;
				}

				return 0;
			};
			Inventory.ShowItems();
			// Subtracting the current view offset scrolls the list back to its start.
			Inventory.Slots.Scroll(-Inventory.Slots.ViewOffset);

			if (G.Config.Sound)
			{
				AudioController.Play("CharacterSelect");
			}
		}
		else
		{
			UserItem baseItem = G.Uc.GetItem(_baseItemId);
			
			if (itemId == _baseItemId)
			{
                // @ 오버레이된 기초 선택시 재설정
				Clear();
				return;
			}
			
			if (_materialItemIds.Contains(itemId))
			{
                // @ 재료 재선택 설정
				_materialItemIds.Remove(itemId);
				
				RefreshMaterialSlots();
				Inventory.RefreshItem(itemId);
				ShowInformation();
				return;
			}
			
			// Team members, protected items and ineligible materials only play the alert sound.
			if (G.Uc.IsItemInTeam(itemId) ||
				targetItem.IsProtected ||
				GameRule.Data.CanBeTranscendenceMaterial(baseItem, targetItem) == false)
			{
				if (G.Config.Sound)
				{
					AudioController.Play("CharacterAlert");
				}
				return;
			}
			
			// The list is full when its count reaches the slot count, so a sixth pick with five
			// slots shows the limit message.
			if (_materialItemIds.Count >= _materials.Count)
			{
				UiMessageBox.ShowMessageBox(Nls.Str("한번에 최대 5개의 캐릭터만\n초월재료로 활용할 수 있습니다."), Nls.Str("초월"));
				return;
			}
			
			_materialItemIds.Add(itemId);
			
			Inventory.RefreshItem(itemId);
			RefreshMaterialSlots();
			
			if (G.Config.Sound)
			{
				AudioController.Play("CharacterSelect");
			}
			
			// The layout changes only on the first material; later additions are already in
			// MaterialSelected.
			if (_materialItemIds.Count == 1)
			{
				SetLayout(LayoutType.MaterialSelected);
			}
		}
		
		ShowInformation();
	}

	/// <summary>
	/// Called by the inventory for each shown item. Flags are OR-ed together, so several states (in
	/// use, overlay, glow) can combine on one entry.
	/// </summary>
	void OnItemShown(int itemId, ref Inventory.ItemShowFlags flags, ref string specialMessage, ref string bottomNumber, ref string iconNumberText)
	{
		UserItem targetItem = G.Uc.GetItem(itemId);
		if (G.Uc.IsItemInTeam(itemId))
		{
			// @ 파티에 사용중인 장비
			flags |= Inventory.ItemShowFlags.IsUse;
		}

		specialMessage	= Nls.Str("초월 횟수");
		bottomNumber 	= string.Format("{0}", targetItem.Transcendence);
		
		var canNotTarget = targetItem.Transcendence >= GameRule.Data.TranscendenceMax;
		
		// Material-type characters other than soul stones are flagged unselectable in every mode.
		if (targetItem.Character.IsMaterial && targetItem.Character.Class != CharacterClass.SoulStone)
		{
			// @ 재료는 선택불가
			flags |= Inventory.ItemShowFlags.Invincible;
		}

		UserItem baseItem = G.Uc.GetItem(_baseItemId);
		// Material mode: the flags reflect whether this item can feed the chosen base.
		if (baseItem != null)
		{
			// @ 재료 선택모드
			if (GameRule.Data.CanBeTranscendenceMaterial(baseItem, targetItem) == false)
			{
				flags |= Inventory.ItemShowFlags.Invincible;
				
				if (canNotTarget)
				{
					flags |= Inventory.ItemShowFlags.IsMaxTranscendence;
				}
			}
			else
			{
				// The base itself shows as the target overlay. Eligible items in a team or
				// protected show an overlay with that reason, and already picked materials also
				// get the toggle overlay.
				if (itemId == _baseItemId)
				{
					flags |= Inventory.ItemShowFlags.IsOverlay;
					flags |= Inventory.ItemShowFlags.TranscendTarget;
				}
				else if (G.Uc.IsItemInTeam(itemId))
				{
					flags |= Inventory.ItemShowFlags.IsOverlay;
					flags |= Inventory.ItemShowFlags.IsUse;
				}
				else if (G.Uc.GetItem(itemId).IsProtected)
				{
					flags |= Inventory.ItemShowFlags.IsOverlay;
					flags |= Inventory.ItemShowFlags.IsFavorite;
				}
				
				if (_materialItemIds.Contains(itemId))
				{
					flags |= Inventory.ItemShowFlags.IsOverlay;
					flags |= Inventory.ItemShowFlags.ToggleVisible;
				}
			}
		}
		else if (targetItem.Character.Class == CharacterClass.SoulStone || canNotTarget)
		{
			// @ 초월석, 풀초월된 캐릭터는 선택불가
			flags |= Inventory.ItemShowFlags.Invincible;
		}

		if ((flags & Inventory.ItemShowFlags.Invincible) == 0)
		{
			// For each selectable entry, every owned item is counted; two or more eligible
			// materials add the glow.
			if (G.Uc.Items.Values.Count(p => GameRule.Data.CanBeTranscendenceMaterial(targetItem, p)) >= 2)
			{
				// 선택가능한 재료가 2개 이상이면 glow효과
				flags |= Inventory.ItemShowFlags.Glow;
			}
		}
	}

	/// <summary>
	/// Fills slot i with material i and empties the rest. It highlights the next free slot (none
	/// when all five are filled) and falls back to TargetSelected when no material remains.
	/// </summary>
	void RefreshMaterialSlots()
	{
        // 초월 재료
		for (int i = 0; i < _materials.Count; ++i)
		{
			var accessor = _materials[i];

			if (i < _materialItemIds.Count)
			{
				int itemId = _materialItemIds[i];
                
                {
                    var baseItem = G.Uc.GetItem(_baseItemId);
                    var materialItem = G.Uc.GetItem(itemId);
                    // The super-success label takes precedence over the power-level label.
                    if (GameCommon.Data.GameRule.Data.CanBeTranscendenceSuperSuccess(baseItem, materialItem))
                    {
                        accessor.PowerUp_OverlayLabel.text = "[f29e00]" + Nls.Str("초대성공보장") + "[-]";
                        accessor.PowerUp.gameObject.SetActive(true);
                    }
                    else
                    {
                        var itemIdPowerLevel = G.Uc.GetItem(itemId).PowerLevel;
                        if (itemIdPowerLevel > 0)
                        {
                            accessor.PowerUp_OverlayLabel.text = "[f29e00]" + Nls.Str("공격력강화") + "[-]";
                            accessor.PowerUp.gameObject.SetActive(true);
                        }
                        else
                        {
                            accessor.PowerUp_OverlayLabel.text = string.Empty;
                            accessor.PowerUp.gameObject.SetActive(false);
                        }
                    }
                }
				accessor.CharacterSlot.Frame.SetActive(true);
				accessor.CharacterSlot.Set(G.Uc.GetItem(itemId), itemId);

				foreach (var widget in accessor.gameObject.GetComponentsInChildren<UIWidget>(true))
				{
					// Raises widget depths by ten per slot index, so slot 2 adds 20.
					widget.depth += i * 10;
				}

				accessor.CharacterSlot.Clicked = OnMaterialItemClick;
				accessor.CharacterSlot.BindLongPressToDetailDialog(true);
			}
			else
			{
				accessor.PowerUp.gameObject.SetActive(false);
				accessor.CharacterSlot.Set(null, 0);
				accessor.CharacterSlot.Frame.SetActive(false);
			}
			
			accessor.SlotCursor.Highlight = false;
			accessor.SlotCursor.Refresh();
		}

		// The next free slot index equals the material count: with two materials, slot 2 is
		// highlighted.
		int nextIndex = _materialItemIds.Count;
		
		if (nextIndex < _materials.Count)
		{
			_materials[nextIndex].SlotCursor.Highlight = true;
			_materials[nextIndex].SlotCursor.Refresh();
		}
		
		if (_materialItemIds.Count == 0)
		{
			SetLayout(LayoutType.TargetSelected);
		}
	}
	
	/// <summary>
	/// Each material adds TranscendenceLevelExp × (its Transcendence + 1) when super success
	/// applies, otherwise TranscendenceExp[0]. A super-success material at transcendence 2 adds
	/// three times TranscendenceLevelExp. Power levels and prices are summed, and the base's Gain
	/// methods produce the predicted item.
	/// </summary>
	ExpectedTranscendenceInfo GetExpectedTranscendenceInfo(UserItem baseItem, List<int> materialItemIds)
	{
		int gainedPowerLevel = 0;
		int gainedExp = 0;
		int totalCost = 0;
		
		foreach (var itemId in materialItemIds)
		{
			var material = G.Uc.GetItem(itemId);
            gainedExp += GameCommon.Data.GameRule.Data.CanBeTranscendenceSuperSuccess(baseItem, material)
                ? GameRule.Data.TranscendenceLevelExp * (material.Transcendence +1)
                : GameRule.Data.TranscendenceExp[0];			
			gainedPowerLevel += material.PowerLevel;
			totalCost += GameRule.Data.GetTranscendencePrice(baseItem, material);
		}

		return new ExpectedTranscendenceInfo { Item = baseItem.GainTranscendenceExp(gainedExp).GainPowerLevel(gainedPowerLevel), GainedExp = gainedExp, TotalCost = totalCost };
	}

	/// <summary>
	/// Fills the before column from the base and the after column from the prediction. With no
	/// materials, the after column mirrors the before values. After-labels carry an [xxxxxx]
	/// placeholder that is swapped at the end for one of two colour codes, chosen by levelUp.
	/// </summary>
	void ShowInformation()
	{
		bool levelUp = false;
		
		var baseItem = G.Uc.GetItem(_baseItemId);

		if (baseItem != null)
		{
			BaseSlot.Frame.SetActive(true);

			Accessor.StatBefore_LevelLabel.text = string.Format("{0}", baseItem.Transcendence);
			Accessor.StatBefore_PowerLabel.text = string.Format("{0}", baseItem.MaxLevel);

			Accessor.ExpBar_ExpBarIncrease.value = 0.0f;
			UiUtility.SetItemTranscendExpInfo(baseItem, Accessor.ExpBar_ExpBar, Accessor.ExpBar_ExpBarLabel);
		}
		else
		{
			BaseSlot.Frame.SetActive(false);

			Accessor.StatBefore_LevelLabel.text	= string.Empty;
			Accessor.StatBefore_PowerLabel.text = string.Empty;
		}
		
		if (baseItem != null && _materialItemIds.Any())
		{
			var info			= GetExpectedTranscendenceInfo(baseItem, _materialItemIds);
			var expectedItem	= info.Item;

			// A level-up means the predicted max level exceeds the current one; it drives the
			// label colours and arrow sprites.
			levelUp = (baseItem == null || baseItem.MaxLevel < expectedItem.MaxLevel);

			Accessor.StatAfter_LevelLabel.text = string.Format("[xxxxxx]{0} [cba98c]/ {1}", expectedItem.Transcendence, GameRule.Data.TranscendenceMax);
			Accessor.StatAfter_PowerLabel.text = string.Format("[xxxxxx]{0}", expectedItem.MaxLevel);
			ExpGainLabel.text				   = Nls.Format("획득 가능한 초월경험치 : {0}", info.GainedExp);

			// A predicted result at the cap shows a full bar and the MAX label.
			if (expectedItem.Transcendence >= GameRule.Data.TranscendenceMax)
			{
				Accessor.ExpBar_ExpBarLabel.text = "MAX";
				Accessor.ExpBar_ExpBar.value	= 1.0f;
				Accessor.ExpBar_ExpBarIncrease.value = 1.0f;
			}
			else
			{
				var maxExp						= GameRule.Data.TranscendenceLevelExp;
				Accessor.ExpBar_ExpBarLabel.text = string.Format("{0} / {1}", expectedItem.TranscendenceExp, maxExp);
				
				// When max level rises, the current bar is emptied and the increase bar shows the
				// predicted experience. With maxExp 100 and a predicted 30, it shows 0.3.
				if (baseItem.MaxLevel < expectedItem.MaxLevel)
				{
					Accessor.ExpBar_ExpBar.value			 = 0f;
					Accessor.ExpBar_ExpBarIncrease.value = (float)expectedItem.TranscendenceExp / maxExp;
				}
				else
				{
					Accessor.ExpBar_ExpBar.value			 = (float)baseItem.TranscendenceExp / maxExp;
					Accessor.ExpBar_ExpBarIncrease.value = (float)expectedItem.TranscendenceExp / maxExp;
				}
			}

			// With a price shown, the button label shrinks and moves up 18 to make room; with no
			// price it is larger and centred at 0.
			TranscendButtonLabel.fontSize = 22;
			TranscendButtonLabel.height = 26;
			TranscendButtonLabel.transform.SetLocalPositionY(18);
			
			// The custom format groups thousands, so 12500 shows as 12,500, while a total of 0
			// renders as an empty string.
			TranscendButtonPriceLabel.text = string.Format("{0:###,###}", info.TotalCost);
		}
		else
		{
			Accessor.StatAfter_PowerLabel.text = string.Format("[xxxxxx]{0}", Accessor.StatBefore_PowerLabel.text);

			if (baseItem == null)
			{
				Accessor.StatAfter_LevelLabel.text = string.Format("[xxxxxx]{0}", Accessor.StatBefore_LevelLabel.text);
			}
			else
			{
				Accessor.StatAfter_LevelLabel.text = string.Format("[xxxxxx]{0} [cba98c]/ {1}",
					Accessor.StatBefore_LevelLabel.text,
					GameRule.Data.TranscendenceMax);
			}

			TranscendButtonLabel.fontSize = 34;
			TranscendButtonLabel.height = 60;	
			TranscendButtonLabel.transform.SetLocalPositionY(0);
			
			TranscendButtonPriceLabel.text = string.Empty;
			
			ExpGainLabel.text = Nls.Str("획득 가능한 초월경험치 : 0");
		}

		// Placeholder substitution shared by both branches above.
		Accessor.StatAfter_LevelLabel.text = Accessor.StatAfter_LevelLabel.text.Replace("[xxxxxx]", levelUp ? "[ba5c0d]" : "[3f3024]");
		Accessor.StatAfter_PowerLabel.text = Accessor.StatAfter_PowerLabel.text.Replace("[xxxxxx]", levelUp ? "[ba5c0d]" : "[3f3024]");

		Accessor.StatArrow_LevelArrow.spriteName = levelUp ? "Raise_ResultArrow_Active" : "Raise_ResultArrow";
		Accessor.StatArrow_PowerArrow.spriteName = levelUp ? "Raise_ResultArrow_Active" : "Raise_ResultArrow";
	}

	/// <summary>
	/// Tapping the filled base slot clears the whole selection.
	/// </summary>
	void OnBaseItemClick(CharacterSlot slot)
	{
		if (_baseItemId == 0)
			return;

		Clear();
	}

	void OnMaterialItemClick(CharacterSlot slot)
	{
		if (_materialItemIds.Any() == false)
			return;

		// Removes the tapped slot's item; the full inventory refresh updates the overlays on every
		// entry.
		_materialItemIds.Remove(slot.InventoryItemId);
		
		RefreshMaterialSlots();
		ShowInformation();
		Inventory.RefreshItemAll();
	}
	
	/// <summary>
	/// Rechecks the selection, then rejects team or protected materials, summing prices along the
	/// way. When gold is short, a purchase prompt appears, and a successful purchase re-runs this
	/// whole method.
	/// </summary>
	public void OnTranscendButtonClick()
	{
		if (_isTranscendOnGoing || _isShowingTranscendEffect)
		{
			return;
		}

		var baseItem = G.Uc.GetItem(_baseItemId);
		
		if (baseItem == null)
		{
			return;
		}

		if (_materialItemIds.Count == 0)
		{
			return;
		}

		int totalCost = 0;
		foreach (int m in _materialItemIds)
		{
			var material = G.Uc.GetItem(m);
			
			if (G.Uc.IsItemInTeam(m))
			{
				UiMessageBox.ShowMessageBox(Nls.Str("파티 캐릭터는 초월 재료로 사용할 수 없습니다"), Nls.Str("초월"));
				return;
			}
			
			if (material.IsProtected)
			{
				UiMessageBox.ShowMessageBox(Nls.Str("좋아요 표시된 캐릭터는 초월 재료로 사용할 수 없습니다"), Nls.Str("초월"));
				return;
			}

			totalCost += GameRule.Data.GetTranscendencePrice(baseItem, material);
		}
		
		// The gold check applies only when a communicator exists; without one, the flow continues
		// to the local preview path.
		if (G.Comm != null && totalCost > G.Uc.User.Gold)
		{
			PurchaseInductionDialog.AskAndShow(EidTable.ShopProduct.Gold, (bool result) =>
			{
				if (result)
					OnTranscendButtonClick();
			});
			return;
		}
		
		StartCoroutine(ProcessWarnAndTranscend(_baseItemId, _materialItemIds));
	}
	
	/// <summary>
	/// First, if the combined power level passes the cap, a Yes/No warning appears and anything but
	/// Yes stops here. Then a confirmation dialog appears, listing materials of grade 3 or higher
	/// when there are any. ProcessTranscend starts only on Ok.
	/// </summary>
	IEnumerator ProcessWarnAndTranscend(int targetItemId, List<int> materialItemIds)
	{
		var target						= G.Uc.GetItem(targetItemId);
		int	materialTotalPowerLevel	= 0;
		int	totalCost					= 0;
		
		foreach (var material in materialItemIds.Select(i => G.Uc.GetItem(i)))
		{
			materialTotalPowerLevel += material.PowerLevel;
			totalCost += GameRule.Data.GetTranscendencePrice(target, material);
		}

		// With a cap of 10, a target at 6 and materials summing to 5, the total of 11 triggers the
		// warning.
		if (target.PowerLevel + materialTotalPowerLevel > GameRule.Data.CharacterPowerLevelMax)
		{
			var dlg = UiMessageBox.ShowQuestionBox(
				Nls.Format("공격력 강화는 +{0}를 초과 할 수 없습니다.", GameRule.Data.CharacterPowerLevelMax) + "\n" +
				Nls.Str("정말 진행 하시겠습니까?"),
				Nls.Str("경고"), UiMessageBox.QuestionType.YesNo);

			yield return StartCoroutine(dlg.WaitForHide());
			if (!object.Equals(dlg.ReturnValue, UiMessageBox.QuestionResult.Yes))
				yield break;
		}
		
		var warningItemIds = materialItemIds.Where(i => G.Uc.Items[i].GetDescriptor().Grade >= 3).ToList();

		if (warningItemIds.Any())
		{
			CharacterMessageDialog.Show(new CharacterMessageDialog.Argument
			{
				WarningMessage	= Nls.Str("초월재료로 사용되는 캐릭터는 사라집니다."),
				Message			= Nls.Str("초월 재료 캐릭터에 3성 이상의 캐릭터가 포함되어 있습니다.") + "\n" +
								  Nls.Str("정말 초월하시겠습니까?"),
				Caption			= Nls.Str("초월 경고"),
				GoldCostName	= Nls.Str("초월비용"),
				GoldCost		= totalCost,
				ItemIds			= warningItemIds,
			}, result =>
			{
				if (result == UiMessageBox.QuestionResult.Ok)
				{
					StartCoroutine(ProcessTranscend(targetItemId, materialItemIds));
				}
			});
		}
		else
		{
			CharacterMessageDialog.Show(new CharacterMessageDialog.Argument
			{
				WarningMessage	= Nls.Str("초월재료로 사용되는 캐릭터는 사라집니다."),
				Message			= Nls.Str("정말 초월하시겠습니까?"),
				Caption			= Nls.Str("초월 경고"),
				GoldCostName	= Nls.Str("초월비용"),
				GoldCost		= totalCost,
			}, result =>
			{
				if (result == UiMessageBox.QuestionResult.Ok)
				{
					StartCoroutine(ProcessTranscend(targetItemId, materialItemIds));
				}
			});
		}
	}

	/// <summary>
	/// Blocks input and sets the in-flight flag, plays the effect, then shows the result from
	/// either the local preview or the server reply.
	/// </summary>
	IEnumerator ProcessTranscend(int targetItemId, List<int> materialItemIds)
	{
		if (_isTranscendOnGoing)
		{
			yield break;
		}
        G.UiManager.ShowInputBlocker();
		_isTranscendOnGoing = true;

		yield return StartCoroutine(ProcessTranscendEffect(() =>
		{
		}));
		
		var itemBefore					= G.Uc.GetItem(targetItemId);
		// Read before the request so the reward message can tell a first full transcendence from a
		// repeat.
		var alreadyMaxTranscended		= G.Uc.GetBaseCardMaxTranscended(itemBefore.Character.BaseCardId);

		// Without a communicator, the predicted item is shown as the result, then the page resets
		// and reselects the same target.
		if (G.Comm == null)
		{
			var dlg = G.UiManager.ShowModal<CharacterTranscendResultDialog>(TranscendDialog,
				new CharacterTranscendResultDialog.Argument
				{
					ItemBefore = itemBefore,
					ItemAfter = GetExpectedTranscendenceInfo(itemBefore, materialItemIds).Item,
					GainedExp = GameRule.Data.TranscendenceExp[1],
				}, UiManager.ShowModalOption.BlackCurtain);

			G.UiManager.HideInputBlocker();
			while (dlg != null && dlg.Visible)
				yield return null;
			
			Clear();
            OnItemSelected(targetItemId);

			yield break;
		}
		
		Communicator.Call call = new Communicator.Call(new PqTranscendItem
		{
			TargetItemId	 = targetItemId,
			MaterialItemIds	 = materialItemIds,
		});
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

		// The flag is cleared as soon as the reply arrives, before its code is checked.
		_isTranscendOnGoing = false;
		
		// Non-negative reply codes are treated as success; the item after is read back from the
		// local collection.
		if (call.Reply.Code >= 0)
		{
			PrTranscendItem reply = (PrTranscendItem)call.Reply.Message;
			var itemAfter = G.Uc.GetItem(targetItemId);

			var dlg = G.UiManager.ShowModal<CharacterTranscendResultDialog>(TranscendDialog,
				new CharacterTranscendResultDialog.Argument { ItemBefore = itemBefore, ItemAfter = itemAfter, GainedExp = reply.GainedExp },
				UiManager.ShowModalOption.BlackCurtain);
			
			G.UiManager.HideInputBlocker();
			yield return StartCoroutine(dlg.WaitForHide());
			
			Clear();
			
			G.UiNoticeManager.ShowNotice();
			G.ActivityLogger.LogEvent("Character", "Transcend", null, itemBefore.CharacterId);

			// Reaching the cap shows the reward notice instead of reselecting; below it, the
			// target is reselected so the player can continue.
			if (itemAfter.Transcendence == GameRule.Data.TranscendenceMax)
			{
				int characterRarity	= itemBefore.Character.Rarity;
				Goods reward		= GameRule.Data.GetMaxTranscendenceReward(characterRarity, !alreadyMaxTranscended);
				
				string message						= alreadyMaxTranscended ?
														Nls.Format("{0}성 캐릭터 풀초월 보상이 우편함으로 지급되었습니다.", characterRarity)		:
														Nls.Format("{0}성 캐릭터 최초 풀초월 보상이 우편함으로 지급되었습니다.", characterRarity);

				ProductMessageBox.Argument arg = new ProductMessageBox.Argument()
				{
					Items			= new List<Goods>() { reward },
					Caption			= Nls.Str("캐릭터 풀초월 달성"),
					Message			= message,
					Notice			= alreadyMaxTranscended ? string.Empty : Nls.Str("최초 달성"),
					Button1			= Nls.Str("확인"),
				};
				
                // The reward dialog is shown only when the rule returns a non-empty reward.
                if(reward != Goods.Empty)
				    G.UiManager.ShowModalRoot<ProductMessageBox>(arg, UiManager.ShowModalOption.BlackCurtain);
			}
            else
            {
                OnItemSelected(targetItemId);
            }
		}
		else
		{
			UiMessageBox.ShowMessageBox(Nls.Str("초월에 실패하였습니다."), Nls.Str("알림"));
		}

		// Runs after both the success and failure branches, so input is unblocked however the
		// reply ends.
		G.UiManager.HideInputBlocker();
	}

	/// <summary>
	/// Hides the power-up badges and fades every material slot panel from alpha 1 to 0. It plays
	/// the sound, then waits for the effect coroutine before clearing its flag.
	/// </summary>
	IEnumerator ProcessTranscendEffect(Action onTranscend)
	{
		_isShowingTranscendEffect = true;

		// Collected from the live slot children, so empty slots are faded and passed to the effect
		// too.
		RaiseMaterialTemplateAccessor[] materials = MaterialSlots.GetComponentsInChildren<RaiseMaterialTemplateAccessor>();
		
		foreach (var mat in materials)
		{
			mat.PowerUp.gameObject.SetActive(false);
			
			var panel = mat.CharacterSlot.GetComponent<UIPanel>();
			panel.alpha = 1;
			
			TweenUtility.TweenTo(panel, "alpha", 0.0f, TranscendEffect.FadingMaterialsDuration);
		}

		AudioController.Play("Transcend");
		
		var targetObject		= BaseSlot.gameObject;
		var materialSlotObjects = materials.Select(m => m.CharacterSlot.gameObject).ToArray();
		
		yield return StartCoroutine(TranscendEffect.ProcessShowEffects(targetObject, materialSlotObjects, onTranscend, null, true));

		_isShowingTranscendEffect = false;
	}

	public void OnMaxTranscendInfoButtonClick()
	{
		G.UiManager.ShowModal<MaxTanscendInfoDialog>(MaxTranscendInfoDialog, null, UiManager.ShowModalOption.BlackCurtain);
	}
	
	/// <summary>
	/// Material info needs a base, because the dialog is keyed by the base character's id.
	/// </summary>
	public void OnMaterialInfoClick()
	{
		if (_baseItemId == 0)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("보유한 캐릭터 중 초월하고 싶은 캐릭터를 먼저 선택해주세요."), Nls.Str("초월"));
			return;
		}
		
		TranscendMaterialInfoDialog.Show(G.Uc.GetItem(_baseItemId).CharacterId);
	}
}
