/*
 * Drives the character awakening tab: the player picks a base character from the inventory, picks
 * a skill slot to fill, fills the material slots and pays gold to awaken it. SelectItem is the
 * entry point for inventory taps; the first valid tap sets the base item and later taps toggle
 * materials. State is held in the base id, a per-grade material array and the chosen skill slot,
 * and ShowInformation redraws the material row from them. The awaken button checks materials, gold
 * and slot rules, then runs coroutines for warnings, the effect, the server call and the result
 * dialog. A UserItemChangeEvent listener drops selections whose items no longer exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using Core;
using Data;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using TemplateTable;
using UnityEngine;
using Nls = Core.Utility.Nls;

public class MainScene_Character_Awaken : TabPage
{
	/// <summary>
	/// Chooses which guide boxes, skill panel and button-disable overlay SetLayout shows; only
	/// MaterialFull enables the awaken button.
	/// </summary>
	private enum LayoutType
	{
		Empty = 0,
		TargetSelected = 1,
		MaterialFull = 2,
	}

	private const float DistanceX = 96f;

	public CharacterSlot BaseSlot;

	public SlotCursor BaseSlotCursor;

	public GameObject AwakeningSkill;

	public GameObject AwakeningSkillSlots;

	public GameObject AwakeningSkillSlotTemplate;

	public GameObject MaterialSlots;

	public GameObject MaterialSlotTemplate;

	public UIButton AwakenButton;

	public GameObject AwakenButtonDisable;

	public UILabel AwakenButtonPriceLabel;

	public UILabel AwakenButtonLabel;

	public Inventory Inventory;

	public SoulStoneInventory SoulStoneInventory;

	public GameObject GuideBox1;

	public GameObject GuideBox2;

	public CharacterAwakenResultDialog ResultDialog;

	public CharacterUpgradeEffect Awakenffect;

	/// <summary>
	/// Inventory id of the chosen base character; 0 means nothing is chosen, which IsBaseItem and
	/// several early returns rely on.
	/// </summary>
	private int _baseItemId;

	/// <summary>
	/// Material item ids indexed by material grade minus one, so a grade 2 material goes in index
	/// 1; 0 marks an empty slot. Five entries bound the grades that can be stored.
	/// </summary>
	private int[] _materialItemIds = new int[5];

	/// <summary>
	/// Set while ProcessAwaken waits on the server; it blocks a second awaken and makes leaving the
	/// page report a cancellation.
	/// </summary>
	private bool _isAwakenOnGoing;

	/// <summary>
	/// Set while the awaken effect plays so the button ignores clicks.
	/// </summary>
	private bool _isShowingAwakenEffect;

	/// <summary>
	/// Maps skill slot ids, starting at 1, to their instantiated slot objects for glow toggling;
	/// rebuilt on each base selection and emptied by Clear.
	/// </summary>
	private Dictionary<int, GameObject> _awakeningSlotMap;

	/// <summary>
	/// Skill slot the awakening will write to, sent to the server as SlotId.
	/// </summary>
	private int _selectedAwakeningSlotId;

	public bool IsBaseItem
	{
		get
		{
			return _baseItemId != 0;
		}
	}

	protected void OnEnable()
	{
		G.EventSystem.RegisterListener<UserItemChangeEvent>(OnUserItemChange);
	}

	protected void OnDisable()
	{
		G.EventSystem.UnregisterListenerAll(this);
	}

	/// <summary>
	/// When the base item disappears the whole page resets; when only materials vanish, their array
	/// entries are zeroed and the row is redrawn.
	/// </summary>
	private void OnUserItemChange()
	{
		if (!G.Uc.Items.ContainsKey(_baseItemId))
		{
			Clear();
			ShowDefault();
			return;
		}
		// Redraws only if something changed, so unrelated item updates cost nothing.
		bool materialRemoved = false;
		for (int i = 0; i < _materialItemIds.Length; i++)
		{
			int materialItemId = _materialItemIds[i];
			if (!G.Uc.Items.ContainsKey(materialItemId))
			{
				_materialItemIds[i] = 0;
				materialRemoved = true;
			}
		}
		if (materialRemoved)
		{
			ShowInformation();
		}
	}

	/// <summary>
	/// Wires the base slot so a tap clears the selection and a long press opens details.
	/// </summary>
	public override void OnPageLoad()
	{
		BaseSlot.Clicked = OnBaseItemClick;
		BaseSlot.BindLongPressToDetailDialog(true);
	}

	/// <summary>
	/// Each show switches to the character inventory, hides the soul stone one, resets layout and
	/// the slot map, and either preselects the item passed as parameter (an int item id) or shows
	/// an empty page.
	/// </summary>
	public override void OnPageShow(object parameter)
	{
		if (!Inventory.gameObject.activeSelf)
		{
			Inventory.gameObject.SetActive(true);
		}
		if (SoulStoneInventory.gameObject.activeSelf)
		{
			SoulStoneInventory.gameObject.SetActive(false);
		}
		// Inventory calls back into OnItemSelected on taps and OnItemShown to decorate each cell.
		Inventory.Bind(OnItemSelected, OnItemShown, false, true);
		Inventory.SortDropDown.SetValue(70, "InventorySortValue_Awaken");
		SetLayout(LayoutType.Empty);
		_awakeningSlotMap = new Dictionary<int, GameObject>();
		if (parameter != null)
		{
			int itemId = (int)parameter;
			OnItemSelected(itemId);
		}
		else
		{
			ShowDefault();
			ShowInformation();
		}
	}

	public override void OnPageHide(bool onDestroy)
	{
		if (!onDestroy)
		{
			// Leaving mid-request stops the sound and tells the player the awakening was cancelled
			// before state is reset.
			if (_isAwakenOnGoing)
			{
				AudioController.Stop("Reinforcement");
				UiMessageBox.ShowMessageBox(Nls.Str("각성이 취소되었습니다."), Nls.Str("알림"));
			}
			Clear();
			Awakenffect.DestroyEffects();
		}
	}

	private void OnItemSelected(int itemId)
	{
		SelectItem(itemId);
	}

	/// <summary>
	/// Tapping the current base again deselects everything. With no base, the tapped item becomes
	/// the base if it can be awakened. Otherwise the tap toggles it as a material in its grade's
	/// slot.
	/// </summary>
	public void SelectItem(int itemId)
	{
		if (_baseItemId == itemId)
		{
			Clear();
			SetLayout(LayoutType.Empty);
			ShowDefault();
			return;
		}
		if (_baseItemId == 0)
		{
			UserItem item = G.Uc.GetItem(itemId);
			if (!GameRule.Data.CanBeAwakened(item.CharacterId))
			{
				if (G.Config.Sound)
				{
					AudioController.Play("CharacterAlert");
				}
				return;
			}
			_baseItemId = itemId;
			Inventory.RefreshItemAll();
			BaseSlot.Set(item, itemId);
			BaseSlot.gameObject.SetActive(true);
			BuildAwakeningSkillSlots(item);
			// Preselects the first empty skill slot; e.g. with slot 1 filled and slot 2 empty,
			// slot 2 is chosen. If all are filled, slot 1 is kept.
			int selectedAwakeningSlotId = 1;
			for (int i = 0; i < GameRule.Data.CharacterAwakeningSlotMaxCount; i++)
			{
				int slotId = i + 1;
				if (item.GetAwakeningId(slotId) == 0)
				{
					selectedAwakeningSlotId = slotId;
					break;
				}
			}
			SelectAwakeningSkillSlot(selectedAwakeningSlotId);
			SetLayout(LayoutType.TargetSelected);
			if (G.Config.Sound)
			{
				AudioController.Play("CharacterSelect");
			}
			// Sorts valid materials for this base ahead of invalid ones, after ItemSort's own
			// parameter check; captures item, so it stays tied to this base until Clear resets it.
			Inventory.SortComparison = delegate(int x, int y)
			{
				int result;
				if (!ItemSort.CheckParameter(x, y, out result))
				{
					return result;
				}
				UserItem itemX = G.Uc.Items[x];
				UserItem itemY = G.Uc.Items[y];
				if (CanBeAwakeningMaterial(item.CharacterId, itemX.Character.Id) && !CanBeAwakeningMaterial(item.CharacterId, itemY.Character.Id))
				{
					return -1;
				}
				if (!CanBeAwakeningMaterial(item.CharacterId, itemX.Character.Id) && CanBeAwakeningMaterial(item.CharacterId, itemY.Character.Id))
				{
					return 1;
				}
				return 0;
			};
			Inventory.ShowItems();
			// Scrolls the inventory back to the top so the newly sorted valid materials are
			// visible.
			Inventory.Slots.Scroll(0f - Inventory.Slots.ViewOffset);
		}
		else
		{
			// Characters in a team or protected can't be spent as materials; only an alert sound
			// is played.
			if (G.Uc.IsItemInTeam(itemId) || G.Uc.GetItem(itemId).IsProtected)
			{
				if (G.Config.Sound)
				{
					AudioController.Play("CharacterAlert");
				}
				return;
			}
			GameCommon.Data.Character descriptor = G.Uc.GetItem(itemId).GetDescriptor();
			GameCommon.Data.Character baseDescriptor = G.Uc.GetItem(_baseItemId).GetDescriptor();
			if (!CanBeAwakeningMaterial(baseDescriptor.Id, descriptor.Id))
			{
				return;
			}
			// Each grade owns one slot, so picking a second grade 2 material replaces the first;
			// the replaced id is kept to refresh its cell.
			int previousMaterialItemId = _materialItemIds[descriptor.Grade - 1];
			// Toggles: tapping the item already in that slot empties it, any other item takes the
			// slot.
			_materialItemIds[descriptor.Grade - 1] = ((_materialItemIds[descriptor.Grade - 1] != itemId) ? itemId : 0);
			List<int> list = _materialItemIds.Where((int m) => m > 0).ToList();
			GameCommon.Data.Character character = baseDescriptor.BaseCharacter;
			// Required material count is the base's base-character grade capped at the max
			// material grade; e.g. grade 4 with a cap of 3 needs 3. Reaching it switches to
			// MaterialFull, but this path never switches back when a material is removed.
			int materialCount = Math.Min(character.Grade, GameRule.Data.AwakeningMaterialMaxGrade);
			if (materialCount == list.Count())
			{
				SetLayout(LayoutType.MaterialFull);
			}
			// Refreshes both the evicted and new item cells so their overlays update.
			if (previousMaterialItemId != 0 && previousMaterialItemId != itemId)
			{
				Inventory.RefreshItem(previousMaterialItemId);
			}
			Inventory.RefreshItem(itemId);
			if (G.Config.Sound)
			{
				AudioController.Play("CharacterSelect");
			}
		}
		ShowInformation();
	}

	/// <summary>
	/// Creates one clickable slot per awakening slot, binding the 1-based slot id as the click
	/// parameter and showing the stored awakening's icon and text, or the blank icon when the slot
	/// is empty.
	/// </summary>
	private void BuildAwakeningSkillSlots(UserItem item)
	{
		for (int i = 0; i < GameRule.Data.CharacterAwakeningSlotMaxCount; i++)
		{
			int slotId = i + 1;
			GameObject gameObject = NGUITools.AddChild(AwakeningSkillSlots, AwakeningSkillSlotTemplate);
			gameObject.SetActive(true);
			Utility.BindOnClick(gameObject, OnAwakeningSkillClick, slotId);
			_awakeningSlotMap.Add(slotId, gameObject);
			int awakeningId = item.GetAwakeningId(slotId);
			Awakening awakening = Awakening.Table.TryGet(awakeningId);
			// Slots sit 65 units apart from x=116; the third slot (i=2) lands at x=246.
			gameObject.transform.localPosition = new Vector3(116f + 65f * i, 0f, 0f);
			BaseCharacterAwakeningSkillSlotAccessor component = gameObject.GetComponent<BaseCharacterAwakeningSkillSlotAccessor>();
			if (awakening != null)
			{
				component.Icon.spriteName = string.Format("AwakeningSkill_Icon_{0}", awakening.Id);
				component.Description.text = awakening.GetEffectString(false);
				component.ValueLabel.text = awakening.GetEffectValueString();
			}
			else
			{
				component.Icon.spriteName = "AwakeningSkill_Icon_0";
				component.Description.text = string.Empty;
				component.ValueLabel.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Turns on the glow only for the matching slot and records it as the target.
	/// </summary>
	private void SelectAwakeningSkillSlot(int slotId)
	{
		foreach (KeyValuePair<int, GameObject> item in _awakeningSlotMap)
		{
			BaseCharacterAwakeningSkillSlotAccessor component = item.Value.GetComponent<BaseCharacterAwakeningSkillSlotAccessor>();
			component.Glow.gameObject.SetActive(item.Key == slotId);
		}
		_selectedAwakeningSlotId = slotId;
	}

	/// <summary>
	/// Rebuilds the material row with greyed-out placeholders, one per max material grade, and
	/// hides the base slot.
	/// </summary>
	public void ShowDefault()
	{
		Utility.DestroyChildAll(MaterialSlots);
		for (int i = 0; i < GameRule.Data.AwakeningMaterialMaxGrade; i++)
		{
			GameObject gameObject = NGUITools.AddChild(MaterialSlots, MaterialSlotTemplate);
			gameObject.SetActive(true);
			Utility.SetLocalPositionX(gameObject.transform, 96f * i);
			CharacterAwakenMaterialSlotAccessor component = gameObject.GetComponent<CharacterAwakenMaterialSlotAccessor>();
			component.CharacterSlot.gameObject.SetActive(false);
			component.EmptySlot.gameObject.SetActive(true);
			component.EmptySlot_Overlay.gameObject.SetActive(true);
			component.EmptySlot_StarsRoot.SetActive(false);
			component.EmptySlot_ElementImage.gameObject.SetActive(false);
			component.MaterialNotExist.gameObject.SetActive(false);
		}
		BaseSlot.gameObject.SetActive(false);
	}

	/// <summary>
	/// Without a base, restyles the button label and clears the price. With a base, shows the cost
	/// and rebuilds the material row: slots under the base grade show the chosen material or an
	/// empty hint with stars and element colour; higher slots stay greyed out.
	/// </summary>
	private void ShowInformation()
	{
		if (_baseItemId == 0)
		{
			AwakenButtonLabel.fontSize = 34;
			AwakenButtonLabel.height = 60;
			Utility.SetLocalPositionY(AwakenButtonLabel.transform, 0f);
			AwakenButtonPriceLabel.text = string.Empty;
			return;
		}
		int characterTemplateId = G.Uc.GetItem(_baseItemId).CharacterId;
		// Rounds the template id down to its tens and adds 1, e.g. 1234 becomes 1231, to look up
		// the base-form character whose grade and element drive the row.
		int id = characterTemplateId - characterTemplateId % 10 + 1;
		GameCommon.Data.Character character = GameCommon.Data.Character.Table.TryGet(id);
		int characterAwakeningCost = GameRule.Data.GetCharacterAwakeningCost(characterTemplateId);
		AwakenButtonLabel.fontSize = 22;
		AwakenButtonLabel.height = 26;
		Utility.SetLocalPositionY(AwakenButtonLabel.transform, 18f);
		AwakenButtonPriceLabel.text = $"{characterAwakeningCost}";
		Utility.DestroyChildAll(MaterialSlots);
		for (int i = 0; i < GameRule.Data.AwakeningMaterialMaxGrade; i++)
		{
			GameObject gameObject = NGUITools.AddChild(MaterialSlots, MaterialSlotTemplate);
			gameObject.SetActive(true);
			Utility.SetLocalPositionX(gameObject.transform, 96f * i);
			CharacterAwakenMaterialSlotAccessor component = gameObject.GetComponent<CharacterAwakenMaterialSlotAccessor>();
			// Slot i asks for a grade i+1 material, so a grade 3 base shows three live slots.
			if (i < character.Grade)
			{
				int itemId = _materialItemIds[i];
				UserItem item = G.Uc.GetItem(itemId);
				if (itemId > 0 && item != null)
				{
					component.EmptySlot.gameObject.SetActive(false);
					component.CharacterSlot.gameObject.SetActive(true);
					component.CharacterSlot.Set(item, itemId);
					Utility.BindOnClick(component.CharacterSlot.gameObject, OnMaterialItemClick, i);
					component.MaterialNotExist.gameObject.SetActive(false);
				}
				else
				{
					component.CharacterSlot.gameObject.SetActive(false);
					component.EmptySlot.gameObject.SetActive(true);
					component.EmptySlot_Overlay.gameObject.SetActive(false);
					component.EmptySlot_ElementImage.color = character.Element.GetColor();
					UiUtility.SetStarGradeInfoCenter(component.EmptySlot_StarsRoot, component.EmptySlot_StarImageTemplate.gameObject, i + 1, 14f);
					// Flags the slot when no owned, non-team item other than the base has grade
					// i+1 and qualifies as a material.
					bool value = G.Uc.Items.Any((KeyValuePair<int, UserItem> pair) => pair.Key != _baseItemId && !G.Uc.IsItemInTeam(pair.Key) && pair.Value.Character.Grade == i + 1 && CanBeAwakeningMaterial(characterTemplateId, pair.Value.CharacterId));
					component.MaterialNotExist.gameObject.SetActive(!value);
				}
			}
			else
			{
				component.CharacterSlot.gameObject.SetActive(false);
				component.EmptySlot.gameObject.SetActive(true);
				component.EmptySlot_Overlay.gameObject.SetActive(true);
				component.EmptySlot_StarsRoot.SetActive(false);
				component.EmptySlot_ElementImage.gameObject.SetActive(false);
				component.MaterialNotExist.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Sets inventory cell flags: with no base, non-awakenable items are marked Invincible; with a
	/// base, the base is marked as target, selected materials get a red cancel caption, team and
	/// protected items are overlaid, and items that can't be materials are marked Invincible.
	/// </summary>
	private void OnItemShown(int itemId, ref Inventory.ItemShowFlags flags, ref string specialMessage, ref string bottomNumber, ref string iconNumberText)
	{
		UserItem item = G.Uc.GetItem(itemId);
		if (G.Uc.IsItemInTeam(itemId))
		{
			flags |= Inventory.ItemShowFlags.IsUse;
		}
		if (_baseItemId == 0)
		{
			if (!GameRule.Data.CanBeAwakened(item.CharacterId))
			{
				flags |= Inventory.ItemShowFlags.Invincible;
			}
			return;
		}
		if (itemId == _baseItemId)
		{
			flags |= Inventory.ItemShowFlags.IsOverlay;
			flags |= Inventory.ItemShowFlags.AwakenTarget;
			return;
		}
		UserItem baseItem = G.Uc.GetItem(_baseItemId);
		if (_materialItemIds.Contains(itemId))
		{
			bottomNumber = "[ff0000]" + Nls.Str("선택취소") + "[-]";
			flags |= Inventory.ItemShowFlags.IsOverlay;
			flags |= Inventory.ItemShowFlags.ToggleVisible;
		}
		else if (G.Uc.IsItemInTeam(itemId))
		{
			flags |= Inventory.ItemShowFlags.IsOverlay;
		}
		else if (G.Uc.GetItem(itemId).IsProtected)
		{
			flags |= Inventory.ItemShowFlags.IsOverlay;
			flags |= Inventory.ItemShowFlags.IsFavorite;
		}
		else if (baseItem != null && !CanBeAwakeningMaterial(baseItem.CharacterId, item.CharacterId))
		{
			flags |= Inventory.ItemShowFlags.Invincible;
		}
		else
		{
			// Clears any Invincible flag left from earlier decoration so valid materials look
			// selectable.
			flags &= ~Inventory.ItemShowFlags.Invincible;
		}
	}

	private void OnBaseItemClick(CharacterSlot slot)
	{
		if (_baseItemId != 0)
		{
			Clear();
			ShowDefault();
		}
	}

	private void OnAwakeningSkillClick(GameObject sender)
	{
		int boundParameter = Utility.GetBoundParameter<int>(sender);
		SelectAwakeningSkillSlot(boundParameter);
	}

	/// <summary>
	/// The bound parameter is the material row index, which matches the array index, so that
	/// material is removed and the views refreshed.
	/// </summary>
	private void OnMaterialItemClick(GameObject go)
	{
		int boundParameter = Utility.GetBoundParameter<int>(go);
		if (_materialItemIds.Any())
		{
			_materialItemIds[boundParameter] = 0;
			ShowInformation();
			Inventory.RefreshItemAll();
		}
	}

	/// <summary>
	/// Resets all selection state and UI, restores the default inventory order and ends any
	/// in-progress flag; callers that want placeholders call ShowDefault afterward.
	/// </summary>
	public void Clear()
	{
		_baseItemId = 0;
		BaseSlot.Clear();
		BaseSlot.gameObject.SetActive(false);
		Utility.DestroyChildAll(AwakeningSkillSlots);
		_awakeningSlotMap.Clear();
		Array.Clear(_materialItemIds, 0, _materialItemIds.Length);
		ShowInformation();
		Inventory.RefreshItemAll();
		Utility.DestroyChildAll(MaterialSlots);
		SetLayout(LayoutType.Empty);
		Inventory.SortComparison = null;
		Inventory.ShowItems();
		_isAwakenOnGoing = false;
	}

	/// <summary>
	/// Empty highlights the base cursor and shows the guides; any other layout shows the skill
	/// panel.
	/// </summary>
	private void SetLayout(LayoutType layout)
	{
		BaseSlotCursor.Highlight = layout == LayoutType.Empty;
		BaseSlotCursor.Refresh();
		AwakeningSkill.SetActive(layout != LayoutType.Empty);
		GuideBox1.SetActive(layout == LayoutType.Empty);
		GuideBox2.SetActive(layout == LayoutType.Empty);
		AwakenButtonDisable.SetActive(layout != LayoutType.MaterialFull);
	}

	/// <summary>
	/// Validates in order: not busy, base exists and can be awakened, material count matches,
	/// enough gold, materials accepted by GameRule, and slot overwrite allowed. Then starts the
	/// warning-and-awaken coroutine.
	/// </summary>
	public void OnAwakenButtonClick()
	{
		if (_isAwakenOnGoing || _isShowingAwakenEffect)
		{
			return;
		}
		// Uses the item shown in BaseSlot rather than _baseItemId.
		int inventoryItemId = BaseSlot.InventoryItemId;
		UserItem item = G.Uc.GetItem(inventoryItemId);
		if (item == null)
		{
			return;
		}
		if (!GameRule.Data.CanBeAwakened(item.CharacterId))
		{
			UiMessageBox.ShowMessageBox(Nls.Str("각성 가능 캐릭터가 아닙니다."), Nls.Str("각성"));
			return;
		}
		List<int> list = _materialItemIds.Where((int m) => m > 0).ToList();
		GameCommon.Data.Character character = item.Character.BaseCharacter;
		int materialCount = Math.Min(character.Grade, GameRule.Data.AwakeningMaterialMaxGrade);
		if (materialCount != list.Count())
		{
			UiMessageBox.ShowMessageBox(Nls.Str("각성 재료가 부족합니다."), Nls.Str("각성"));
			return;
		}
		int characterAwakeningCost = GameRule.Data.GetCharacterAwakeningCost(item.CharacterId);
		// If gold is short, offers a gold purchase and retries the whole click on success.
		if (characterAwakeningCost > G.Uc.User.Gold)
		{
			PurchaseInductionDialog.AskAndShow(EidTable.ShopProduct.Gold, delegate(bool result)
			{
				if (result)
				{
					OnAwakenButtonClick();
				}
			});
			return;
		}
		List<int> materialItemIds = (from m in list
			select G.Uc.GetItem(m) into i
			where i != null
			select i.CharacterId).ToList();
		if (!GameRule.Data.CheckAwakeningMaterials(item.CharacterId, materialItemIds))
		{
			UiMessageBox.ShowMessageBox(Nls.Str("각성 재료가 아닌 캐릭터가 있습니다."), Nls.Str("각성"));
			return;
		}
		// A filled slot may only be overwritten when every awakening slot is filled; otherwise the
		// player gets a message and nothing is sent.
		int awakeningId = item.GetAwakeningId(_selectedAwakeningSlotId);
		if (item.AwakeningCount != GameRule.Data.CharacterAwakeningSlotMaxCount && awakeningId > 0)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("각성 스킬 덮어쓰기는 각성 슬롯이 꽉 찼을때만 할 수 있습니다."), Nls.Str("각성"));
		}
		else
		{
			StartCoroutine(ProcessWarnAndAwaken(inventoryItemId, list, _selectedAwakeningSlotId));
		}
	}

	/// <summary>
	/// Asks for confirmation when the summed power levels would exceed the cap, and again when all
	/// slots are filled, since the chosen slot's skill will be replaced. Declining either stops
	/// here.
	/// </summary>
	private IEnumerator ProcessWarnAndAwaken(int targetItemId, List<int> materialItemIds, int slotId)
	{
		UserItem item = G.Uc.GetItem(targetItemId);
		int cost = GameRule.Data.GetCharacterAwakeningCost(item.CharacterId);
		int materialTotalPowerLevel = 0;
		foreach (UserItem material in from i in materialItemIds
			select G.Uc.GetItem(i))
		{
			materialTotalPowerLevel += material.PowerLevel;
		}
		// E.g. with a cap of 20, a base at 15 plus materials at 3 and 4 totals 22, so the warning
		// shows.
		if (item.PowerLevel + materialTotalPowerLevel > GameRule.Data.CharacterPowerLevelMax)
		{
			UiDialogHandle questionDlg = UiMessageBox.ShowQuestionBox(Nls.Format("공격력 강화는 +{0}를 초과 할 수 없습니다.", GameRule.Data.CharacterPowerLevelMax) + "\n" + Nls.Str("정말 진행 하시겠습니까?"), Nls.Str("경고"), UiMessageBox.QuestionType.YesNo);
			yield return StartCoroutine(questionDlg.WaitForHide());
			if (!object.Equals(questionDlg.ReturnValue, UiMessageBox.QuestionResult.Yes))
			{
				yield break;
			}
		}
		if (item.AwakeningCount == GameRule.Data.CharacterAwakeningSlotMaxCount)
		{
			int lastAwakeningId = item.GetAwakeningId(slotId);
			UiDialogHandle dlg = G.UiManager.ShowModalRoot<AwakeningMessageDialog>(new AwakeningMessageDialog.Argument
			{
				Caption = Nls.Str("각성"),
				Message = Nls.Str("정말로 각성을 진행하시겠습니까?"),
				WarningMessage = Nls.Str("원래 장착되어 있던 각성스킬이 사라집니다."),
				AwakeningId = lastAwakeningId,
				GoldCost = cost
			}, UiManager.ShowModalOption.BlackCurtain);
			yield return StartCoroutine(dlg.WaitForHide());
			// Only a return value of 1 from the awakening dialog proceeds.
			if ((int)dlg.ReturnValue != 1)
			{
				yield break;
			}
		}
		StartCoroutine(ProcessAwaken(targetItemId, materialItemIds, slotId));
	}

	/// <summary>
	/// Blocks input, plays the effect, sends PqAwakenItem and waits for the reply. On success it
	/// shows the result dialog, then reselects the base to show its new skills.
	/// </summary>
	private IEnumerator ProcessAwaken(int targetItemId, List<int> materialItemIds, int slotId)
	{
		if (G.Comm == null || _isAwakenOnGoing)
		{
			yield break;
		}
		UserItem item = G.Uc.GetItem(targetItemId);
		if (item == null)
		{
			yield break;
		}
		G.UiManager.ShowInputBlocker();
		_isAwakenOnGoing = true;
		// The effect plays before the request is sent, so it runs even if the server later rejects
		// the call.
		yield return StartCoroutine(ProcessAwakenEffect(delegate
		{
		}));
		// Read before the call so the result dialog can compare the old skill with the new one.
		int lastAwakeningId = item.GetAwakeningId(slotId);
		Communicator.Call call = new Communicator.Call(new PqAwakenItem
		{
			TargetItemId = targetItemId,
			MaterialItemIds = materialItemIds,
			SlotId = slotId
		});
		yield return StartCoroutine(G.ChannelSend(call));
		// The flag and input blocker are released whatever the reply code.
		_isAwakenOnGoing = false;
		G.UiManager.HideInputBlocker();
		if (call.Reply.Code >= 0)
		{
			PrAwakenItem prAwakenItem = (PrAwakenItem)call.Reply.Message;
			UiDialogHandle dlg = G.UiManager.ShowModal(ResultDialog, new CharacterAwakenResultDialog.Argument
			{
				ItemId = targetItemId,
				MaterialItemIds = materialItemIds,
				AcquiredAwakeningId = prAwakenItem.AwakeningId,
				SlotId = slotId,
				LastAwakeningId = lastAwakeningId
			}, UiManager.ShowModalOption.BlackCurtain);
			// Polls each frame until the result dialog closes.
			while (dlg != null && dlg.Visible)
			{
				yield return null;
			}
			// Clear then OnItemSelected rebuilds the page with the updated item; when a skill was
			// overwritten, the same slot is reselected instead of the first empty one.
			Clear();
			OnItemSelected(targetItemId);
			if (lastAwakeningId != 0)
			{
				SelectAwakeningSkillSlot(slotId);
			}
		}
	}

	/// <summary>
	/// Decides if a character can feed a base: both must exist, the material can't outrank the
	/// base's base form or the max material grade, material-only characters are refused unless Wing
	/// class, and elements must match unless the base has no element or the material is Wing.
	/// </summary>
	private bool CanBeAwakeningMaterial(int baseCharacterId, int materialCharacterId)
	{
		// Same rounding as in ShowInformation, e.g. 2057 becomes 2051, so every variant in a group
		// of ten is checked against one base form.
		int id = baseCharacterId - baseCharacterId % 10 + 1;
		GameCommon.Data.Character baseCharacter = GameCommon.Data.Character.Table.TryGet(id);
		GameCommon.Data.Character materialCharacter = GameCommon.Data.Character.Table.TryGet(materialCharacterId);
		if (baseCharacter == null || materialCharacter == null)
		{
			return false;
		}
		if (materialCharacter.Grade > baseCharacter.Grade)
		{
			return false;
		}
		if (materialCharacter.IsMaterial && materialCharacter.Class != CharacterClass.Wing)
		{
			return false;
		}
		if (baseCharacter.Element != CharacterElement.None && baseCharacter.Element != materialCharacter.Element && materialCharacter.Class != CharacterClass.Wing)
		{
			return false;
		}
		if (materialCharacter.Grade > GameRule.Data.AwakeningMaterialMaxGrade)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Resets every material slot to its empty starred look, plays the sound and runs the shared
	/// effect from those slots to the base slot, calling onAwakened when the effect reaches it.
	/// </summary>
	private IEnumerator ProcessAwakenEffect(Action onAwakened)
	{
		_isShowingAwakenEffect = true;
		CharacterAwakenMaterialSlotAccessor[] materials = MaterialSlots.GetComponentsInChildren<CharacterAwakenMaterialSlotAccessor>();
		if (!materials.Any())
		{
			yield break;
		}
		for (int i = 0; i < materials.Count(); i++)
		{
			materials[i].EmptySlot.SetActive(true);
			materials[i].EmptySlot_Overlay.gameObject.SetActive(false);
			materials[i].CharacterSlot.gameObject.SetActive(false);
			UiUtility.SetStarGradeInfoCenter(materials[i].EmptySlot_StarsRoot, materials[i].EmptySlot_StarImageTemplate.gameObject, i + 1, 14f);
		}
		AudioController.Play("Awaken");
		GameObject targetObject = BaseSlot.gameObject;
		// The effect starts from the empty-slot objects, as the character slots were just hidden.
		GameObject[] materialSlotObjects = materials.Select((CharacterAwakenMaterialSlotAccessor m) => m.EmptySlot.gameObject).ToArray();
		yield return StartCoroutine(Awakenffect.ProcessShowEffects(targetObject, materialSlotObjects, onAwakened, null, true));
		_isShowingAwakenEffect = false;
	}
}
