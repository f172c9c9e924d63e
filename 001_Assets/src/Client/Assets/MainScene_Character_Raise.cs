/*
 * Runs a character raise page. The player first picks one base character from the inventory, then
 * up to five other characters as materials, and the page previews the resulting level, attack
 * power, experience and gold cost. The selection lives in _baseItemId and _materialItemIds. Each
 * change goes through RefreshMaterialSlots, ShowInformation and SetLayout, which redraw the slots,
 * cursors, guide boxes and button, and the OnItemShown callback decorates inventory entries from
 * the same state. Pressing raise validates the materials and gold, asks for confirmation, plays
 * the effect, then either simulates the raise locally when G.Comm is null or sends a raise request
 * and shows the result. BuildMaterialSlots must run before SetLayout or RefreshMaterialSlots,
 * because both index into _materials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Common.Logging;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Core;
using Core.Utility;

/// <summary>
/// A TabPage: OnPageLoad wires the base slot once, OnPageShow rebinds the inventory each time the
/// page appears, and OnPageHide resets the selection.
/// </summary>
public class MainScene_Character_Raise : TabPage
{
    
	/// <summary>
	/// Highlighted only in the Empty layout, to prompt the player to pick a base character.
	/// </summary>
	public SlotCursor BaseSlotCursor;
	public CharacterSlot BaseSlot;
    /// <summary>
    /// Parent of the material slots; BuildMaterialSlots destroys and recreates its children.
    /// </summary>
    public GameObject MaterialSlots;
	/// <summary>
	/// Cloned five times; each clone must carry a RaiseMaterialTemplateAccessor, because the
	/// GetComponent result is stored and used without a null check.
	/// </summary>
	public GameObject MaterialSlotTemplate;
	public UIButton RaiseButton;
	/// <summary>
	/// Overlay over the raise button; SetLayout keeps it active until at least one material is
	/// chosen.
	/// </summary>
	public GameObject RaiseButtonDisable;
    public UILabel RaiseButtonLabel;
    public UILabel RaiseButtonPriceLabel;

    public GameObject GuideBox1;
    public GameObject GuideBox2;

    public CharacterRaiseStatBoxAccessor Accessor;

    public UILabel ExpGainLabel;

    public Inventory Inventory;
    public SoulStoneInventory SoulStoneInventory;

    public CharacterRaiseResultDialog ResultDialog;
    public CharacterUpgradeEffect RaiseEffect;

    /// <summary>
    /// SetLayout compares these values as bytes, so MaterialSelected must stay the last and highest
    /// member.
    /// </summary>
    private enum LayoutType
	{
		Empty,
		TargetSelected,
		MaterialSelected
	}

    /// <summary>
    /// Zero means no base is selected; IsBaseItem and OnItemSelected test for that value.
    /// </summary>
    private int _baseItemId = 0;
    /// <summary>
    /// Material ids in selection order; index i is drawn in material slot i, and OnItemSelected
    /// caps the count at five.
    /// </summary>
    private List<int> _materialItemIds = new List<int>();
    /// <summary>
    /// One accessor per visible material slot, refilled by BuildMaterialSlots.
    /// </summary>
    private List<RaiseMaterialTemplateAccessor> _materials = new List<RaiseMaterialTemplateAccessor>();
    /// <summary>
    /// Set while ProcessRaise runs, until the local result is shown or the server replies; it
    /// blocks a second raise, and OnPageHide uses it to report a cancellation.
    /// </summary>
    private bool _isRaiseOnGoing = false;
    /// <summary>
    /// True while ProcessRaiseEffect plays; OnRaiseButtonClick ignores clicks during that time.
    /// </summary>
    private bool _isShowingRaiseEffect = false;

    public bool IsBaseItem { get { return (_baseItemId != 0); } }
    public int MaterialCount { get { return _materialItemIds.Count; } }



    /// <summary>
    /// Listens only while enabled; OnDisable removes every listener this object registered.
    /// </summary>
    protected void OnEnable()
    {
        G.EventSystem.RegisterListener<UserItemChangeEvent>(OnUserItemChange);
    }

    protected void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    /// <summary>
    /// Keeps the selection in step with the owned items: if the base is gone the whole page resets,
    /// otherwise only materials that are no longer owned are dropped.
    /// </summary>
    private void OnUserItemChange()
    {
        if (G.Uc.Items.ContainsKey(_baseItemId) == false)
        {
            Clear();
            return;
        }

        // RemoveAll returns how many ids it removed, so the slots and preview are redrawn only
        // when something actually disappeared.
        bool changed = (_materialItemIds.RemoveAll(id => G.Uc.Items.ContainsKey(id) == false) > 0);
        if (changed)
        {
            RefreshMaterialSlots();
            ShowInformation();
        }
    }

    public override void OnPageLoad()
    {
        // Clicking the filled base slot resets the whole selection through OnBaseItemClick; a long
        // press opens the detail dialog.
        BaseSlot.Clicked = OnBaseItemClick;
        BaseSlot.BindLongPressToDetailDialog(true);
    }

    /// <summary>
    /// Shows the character inventory and hides the soul stone one, so that only characters can be
    /// picked.
    /// </summary>
    public override void OnPageShow( object parameter)
    {
        if (!Inventory.gameObject.activeSelf)
        {
            Inventory.gameObject.SetActive(true);
        }
        if (SoulStoneInventory.gameObject.activeSelf)
        {
            SoulStoneInventory.gameObject.SetActive(false);
        }

        Inventory.Bind(OnItemSelected, OnItemShown, false, true);
        Inventory.SortDropDown.SetValue(70, "InventorySortValue_Raise");
        
        // Slots are rebuilt before preselecting, because OnItemSelected reaches SetLayout, which
        // indexes _materials[0].
        BuildMaterialSlots();
        if (parameter != null)
        {
            // The parameter must be a boxed int item id; any other type throws at this cast.
            int itemId = (int)parameter;
            OnItemSelected (itemId);
        }

        ShowInformation();
    }

    /// <summary>
    /// On a normal hide, a raise still in progress has its sound stopped and a cancellation message
    /// shown before the page resets.
    /// </summary>
    public override void OnPageHide(bool onDestroy)
    {
        if (onDestroy == false)
        {
            if (_isRaiseOnGoing)
            {
                AudioController.Stop("Raise");
                UiMessageBox.ShowMessageBox(Nls.Str("강화가 취소되었습니다."), Nls.Str("알림"));
            }

            Clear();
            RaiseEffect.DestroyEffects();
        }
    }

    /// <summary>
    /// Returns the page to its empty state: no base, no materials, fresh slots, all inventory
    /// entries redrawn without selection marks, and the raise flag cleared.
    /// </summary>
    private void Clear()
    {
        _baseItemId = 0;
        BaseSlot.Clear();
        BaseSlot.gameObject.SetActive(false);
        _materialItemIds.Clear();

        BuildMaterialSlots();
        ShowInformation();

        Inventory.RefreshItemAll();

        SetLayout(LayoutType.Empty);
        _isRaiseOnGoing = false;

    }

    /// <summary>
    /// Empty highlights the base cursor and guide boxes, TargetSelected highlights the first
    /// material slot, and only MaterialSelected enables the raise button; the stat panel is hidden
    /// only when Empty.
    /// </summary>
    private void SetLayout(LayoutType layout)
    {
        BaseSlotCursor.Highlight = (layout == LayoutType.Empty);
        BaseSlotCursor.Refresh();

        _materials[0].SlotCursor.Highlight = (layout == LayoutType.TargetSelected);
        _materials[0].SlotCursor.Refresh();

        GuideBox1.SetActive(layout == LayoutType.Empty);
        GuideBox2.SetActive(layout == LayoutType.Empty);

        // Empty (0) and TargetSelected (1) are both below MaterialSelected (2), so the disable
        // overlay stays visible for those two layouts.
        RaiseButtonDisable.SetActive((byte)layout < (byte)LayoutType.MaterialSelected);

        Accessor.gameObject.SetActive(layout != LayoutType.Empty);

        Accessor.StatAfter.gameObject.SetActive(layout != LayoutType.Empty);
    }

    /// <summary>
    /// Always builds exactly five slots, spaced 96 units apart: the slot at index 3 sits at x =
    /// 288.
    /// </summary>
    private void BuildMaterialSlots()
    {
        Utility.DestroyChildAll(MaterialSlots);
        _materials.Clear();

        for (int i = 0; i < 5; i++)
        {
            GameObject go = NGUITools.AddChild(MaterialSlots, MaterialSlotTemplate);
			go.transform.SetLocalPositionX(i * 96);
			go.SetActive(true);

            RaiseMaterialTemplateAccessor accessor = go.GetComponent<RaiseMaterialTemplateAccessor>();
			_materials.Add(accessor);
        }
    }

    /// <summary>
    /// Branches on the current state: with no base, the item becomes the base; picking the base
    /// again resets; picking a chosen material deselects it; any other item is validated and added
    /// as a material.
    /// </summary>
    public void OnItemSelected(int itemId)
    {
        if (_baseItemId == 0)
        {
            // The item is passed to BaseSlot.Set without a null check, so the id is expected to
            // exist in G.Uc.
            UserItem item = G.Uc.GetItem(itemId);

            // Select target
            _baseItemId = itemId;
            // Every entry is redrawn because choosing a base changes the experience preview that
            // OnItemShown shows on each entry.
            Inventory.RefreshItemAll();

			BaseSlot.Set(item, itemId);
            BaseSlot.gameObject.SetActive(true);
            SetLayout(LayoutType.TargetSelected);

            if(G.Config.Sound)
            {
                AudioController.Play("CharacterSelect");
            }
        }
        else if (itemId == _baseItemId)
        {
            Clear();
            return;
        }
        else if (_materialItemIds.Contains(itemId))
        {
            // Cancel selected material
            _materialItemIds.Remove(itemId);
            RefreshMaterialSlots();
            Inventory.RefreshItem(itemId);
            ShowInformation();
            return;
        }
        else
        {
            // Validate selection
            if (G.Uc.IsItemInTeam(itemId) || G.Uc.GetItem(itemId).IsProtected)
            {
                if (G.Config.Sound)
                {
                    AudioController.Play("CharacterAlert");
                }
                return;
            }
			// The cap of five matches the number of slots built by BuildMaterialSlots.
			if(_materialItemIds.Count >= 5)
			{
                UiMessageBox.ShowMessageBox(Nls.Str("한번에 최대 5개의 캐릭터만\n강화재료로 활용할 수 있습니다."), Nls.Str("강화"));
				return;
			}

            // Select material
            _materialItemIds.Add(itemId);
            Inventory.RefreshItem(itemId);
			RefreshMaterialSlots();
            if (G.Config.Sound)
            {
                AudioController.Play("CharacterSelect");
            }
            // 재료 첫번째 선택시.
            if (_materialItemIds.Count == 1) {
                // 버튼 ACTIVE
                SetLayout(LayoutType.MaterialSelected);
            }
        }

        // Reached only by the base selection and material add branches; the clear and deselect
        // branches return early after refreshing the preview themselves.
        ShowInformation();
    }

    /// <summary>
    /// Called by the inventory for each entry it draws. With no base selected, only team members
    /// are flagged. With a base, it computes the experience this entry would give, from the
    /// material's accumulated experience: for example, 400 experience to reach its level plus 30
    /// current experience gives 430.
    /// </summary>
    private void OnItemShown(int itemId, ref Inventory.ItemShowFlags flags, ref string specialMessage, ref string bottomNumber, ref string iconNumberText)
    {
        if (G.Uc.IsItemInTeam(itemId) == true)
        {
            flags |= Inventory.ItemShowFlags.IsUse;
        }

        UserItem baseItem = G.Uc.GetItem(_baseItemId);
        if (baseItem != null)
        {
            Character baseDesc = baseItem.GetDescriptor();
            UserItem material = G.Uc.GetItem(itemId);
            Character materialDesc = material.GetDescriptor();

            int materialAccumExp = GameRule.Data.GetCharacterLevelAccumExp(materialDesc.ExpTableId, material.Level) + material.Exp;
            int raiseGain = GameRule.Data.GetCharacterRaiseGainExp(baseDesc, materialDesc, materialAccumExp);

            if (itemId == _baseItemId)
            {
                flags |= Inventory.ItemShowFlags.RaiseTarget;
            }

            // Entries already chosen as base or material show a red cancel caption and an overlay
            // instead of a gain value.
            if (_materialItemIds.Contains(itemId) || itemId == _baseItemId)
            {
                bottomNumber = "[ff0000]" + Nls.Str("선택취소") + "[-]";
                flags |= Inventory.ItemShowFlags.IsOverlay;
                flags |= Inventory.ItemShowFlags.ToggleVisible;
            }
            else
            {
                // A material with the same element as the base gets a bonus caption in orange;
                // both cases show the gain value from GetCharacterRaiseGainExp.
                if (baseDesc.Element == materialDesc.Element)
                {
                    specialMessage = String.Format("[d8a600]{0}[-]", Nls.Str("속성 보너스"));
                    bottomNumber = String.Format("[ff8400]{0}[-]", raiseGain);
                    flags |= Inventory.ItemShowFlags.IsSpecial2;
                }
                else
                {
                    specialMessage = String.Format("[e9d59f]{0}[-]", Nls.Str("경험치"));
                    bottomNumber = String.Format("[61ecb6]{0}[-]", raiseGain);
                    flags |= Inventory.ItemShowFlags.IsSpecial2;
                }
            }
            // Only one status applies, checked in this order: team use, then protected, then the
            // material marker.
            if (G.Uc.IsItemInTeam(itemId) == true)
            {
                flags |= Inventory.ItemShowFlags.IsOverlay;
                flags |= Inventory.ItemShowFlags.IsUse;
            }
            else if (G.Uc.GetItem(itemId).IsProtected == true)
            {
                flags |= Inventory.ItemShowFlags.IsOverlay;
                flags |= Inventory.ItemShowFlags.IsFavorite;
            }
            else if (G.Uc.GetItem(itemId).GetDescriptor().IsMaterial == true)
            {
                flags |= Inventory.ItemShowFlags.IsMaterial;
            }
        }
    }

    /// <summary>
    /// Fills the slots in selection order, blanks the rest, highlights the first free slot, and
    /// falls back to the TargetSelected layout when no materials remain.
    /// </summary>
    private void RefreshMaterialSlots()
    {
		for (int i = 0; i < _materials.Count; ++i)
		{
			RaiseMaterialTemplateAccessor tmpl = _materials[i];
			if (i < _materialItemIds.Count)
			{
				int itemId = _materialItemIds[i];
                UserItem item = G.Uc.GetItem(itemId);
                // Materials that carry a power level show a power-up badge, since
                // GetExpectedRaiseInfo passes that power level to the base.
                if (item.PowerLevel > 0)
                {
                    tmpl.PowerUp_OverlayLabel.text = "[f29e00]" + Nls.Str("공격력강화") + "[-]";
                    tmpl.PowerUp.gameObject.SetActive(true);
                }
                else
                {
                    tmpl.PowerUp_OverlayLabel.text = string.Empty;
                    tmpl.PowerUp.gameObject.SetActive(false);
                }

				tmpl.CharacterSlot.Frame.SetActive(true);
                tmpl.CharacterSlot.Set(G.Uc.GetItem(itemId), itemId);

				// Raises widget depth by the slot index times ten, so a later slot draws above
				// earlier ones; slot 2 adds 20.
				var control = tmpl.gameObject.GetComponentsInChildren<UIWidget>(true);
				for(int j = 0; j < control.Length; ++j)
				{
					control[j].depth += (i * 10);
				}

                tmpl.CharacterSlot.Clicked = OnMaterialItemClick;
                tmpl.CharacterSlot.BindLongPressToDetailDialog(true);
			}
			else
			{
				tmpl.PowerUp.gameObject.SetActive(false);
				tmpl.CharacterSlot.Set(null, 0);
				tmpl.CharacterSlot.Frame.SetActive(false);
			}

			tmpl.SlotCursor.Highlight = false;
			tmpl.SlotCursor.Refresh();
		}

        // With two materials, the slot at index 2 (the third) is highlighted; with five, no slot
        // is free and none is highlighted.
        int matCount = _materialItemIds.Count();
        if (matCount < _materials.Count)
        {
            RaiseMaterialTemplateAccessor accessor = _materials[matCount];
            accessor.SlotCursor.Highlight = true;
            accessor.SlotCursor.Refresh();
        }

        // 재료들 전부 선택안함
        if (0 == _materialItemIds.Count)
        {
            SetLayout(LayoutType.TargetSelected);
        }
    }

    /// <summary>
    /// Outcome of a simulated raise: the resulting item, the total experience gained and the total
    /// gold cost.
    /// </summary>
    private class ExpectedRaiseInfo
    {
        public UserItem RaisedItem;
        public int GainedExp;
        public int TotalCost;
    }

    /// <summary>
    /// Applies each material in order: experience first, then power level. Each material costs the
    /// raise price at the base's starting level plus a fee per power level. For example, with a
    /// raise cost of 100 and a fee of 50, a material with PowerLevel 2 costs 200.
    /// </summary>
    private ExpectedRaiseInfo GetExpectedRaiseInfo(UserItem baseItem, List<int> materialItemIds)
    {
        UserItem item = baseItem;
        int totalExp = 0;
        int totalCost = 0;

        Character baseDesc = baseItem.GetDescriptor();
		foreach (int materialItemId in materialItemIds)
        {
            UserItem material = G.Uc.GetItem(materialItemId);
            Character materialDesc = material.GetDescriptor();

            int cost = GameRule.Data.GetCharacterRaiseCost(baseDesc, baseItem.Level);

            int materialAccumExp = GameRule.Data.GetCharacterLevelAccumExp(materialDesc.ExpTableId, material.Level) + material.Exp;
            int raiseGain = GameRule.Data.GetCharacterRaiseGainExp(baseDesc, materialDesc, materialAccumExp);
            // Gains of zero or less are neither applied nor added to the reported total.
            if (raiseGain > 0)
            {
                item = item.GainExp(raiseGain);
                totalExp += raiseGain;
            }

            if (material.PowerLevel > 0)
            {
                item = item.GainPowerLevel(material.PowerLevel);
                cost += GameRule.Data.CharacterRaisePowerLevelCost * material.PowerLevel;
            }

            totalCost += cost;
        }

        return new ExpectedRaiseInfo { RaisedItem = item, GainedExp = totalExp, TotalCost = totalCost };
    }

    /// <summary>
    /// Fills the before-stats from the base and the after-stats from GetExpectedRaiseInfo. The
    /// "[xxxxxx]" placeholder in the after-labels is swapped at the end for a highlight colour when
    /// level or power would rise, and for the normal colour otherwise.
    /// </summary>
    private void ShowInformation()
    {
        bool isLevelUp = false;
        bool isPowerUp = false;

        UserItem item = G.Uc.GetItem(_baseItemId);
        if (item != null)
        {
            BaseSlot.Frame.SetActive(true);

            Accessor.StatBefore_LevelLabel.text = string.Format("{0}", item.Level);
            Accessor.StatBefore_PowerLabel.text = string.Format("{0:#,###0}", GameRule.Data.GetBaseAttackPower(item));

            // The increase bar is reset so that no stale preview shows while only the base is set.
            Accessor.ExpBar_ExpBarIncrease.value = 0;
            UiUtility.SetItemExpInfo(item, Accessor.ExpBar_ExpBar, Accessor.ExpBar_ExpBarLabel, false);
        }
        else
        {
            BaseSlot.Frame.SetActive(false);

            Accessor.StatBefore_LevelLabel.text = string.Empty;
            Accessor.StatBefore_PowerLabel.text = string.Empty;
        }

        ExpGainLabel.text = string.Empty;

        // A preview is computed only when a base and at least one material are present.
        if (item != null && _materialItemIds.Any())
        {
            var expectedInformation = GetExpectedRaiseInfo(item, _materialItemIds);
            UserItem expectedItem = expectedInformation.RaisedItem;
            isLevelUp = item.Level < expectedItem.Level;
            isPowerUp = GameRule.Data.GetBaseAttackPower(item) < GameRule.Data.GetBaseAttackPower(expectedItem);

            Accessor.StatAfter_LevelLabel.text = string.Format("[xxxxxx]{0} [cba98c]/ {1}", expectedItem.Level, expectedItem.MaxLevel);
            Accessor.StatAfter_PowerLabel.text = string.Format("[xxxxxx]{0:#,###0}", GameRule.Data.GetBaseAttackPower(expectedItem));

            // The "###,###" format renders zero as an empty string, so a gain of zero leaves the
            // label blank.
            ExpGainLabel.text = Nls.Format("획득 가능한 경험치 : {0:###,###}", expectedInformation.GainedExp);

            // Reaching the maximum level shows a full bar with the text MAX instead of an
            // experience ratio.
            if (expectedItem.Level >= expectedItem.MaxLevel)
            {
                Accessor.ExpBar_ExpBarLabel.text = "MAX";
                Accessor.ExpBar_ExpBar.value = 1.0f;
                Accessor.ExpBar_ExpBarIncrease.value = 1.0f;
            }
            else
            {
                Character expectedDesc = expectedItem.GetDescriptor();
                int levelUpExp = GameRule.Data.GetCharacterLevelExp(expectedDesc.ExpTableId, expectedItem.Level);
                int levelUpExpBefore = GameRule.Data.GetCharacterLevelExp(item.Character.ExpTableId, item.Level);
                Accessor.ExpBar_ExpBarLabel.text = string.Format("{0} / {1}", expectedItem.Exp, levelUpExp);
                // After a level up, the old level's progress no longer applies, so the base bar
                // empties and the increase bar shows progress in the new level: for example, 50 of
                // 200 gives 0.25.
                if (item.Level < expectedItem.Level)
                {
                    Accessor.ExpBar_ExpBar.value = 0;
                    Accessor.ExpBar_ExpBarIncrease.value = (float)expectedItem.Exp / levelUpExp;
                }
                else
                {
                    // Without a level up, the base bar keeps its current progress and the increase
                    // bar shows the progress after the raise, both measured against the same
                    // level.
                    Accessor.ExpBar_ExpBar.value = (float)item.Exp / levelUpExpBefore;
                    Accessor.ExpBar_ExpBarIncrease.value = (float)expectedItem.Exp / levelUpExp;
                }
            }

            // With a price shown, the button caption shrinks and moves up to make room for it;
            // otherwise it is larger and centred.
            RaiseButtonLabel.fontSize = 22;
            RaiseButtonLabel.height = 26;
            RaiseButtonLabel.transform.SetLocalPositionY(18f);

            // A cost of 12500 shows as "12,500"; a cost of zero shows as an empty string.
            RaiseButtonPriceLabel.text = string.Format("{0:###,###}", expectedInformation.TotalCost);

        }
        else
        {
            // Without a preview, the after-labels simply repeat the before-values, and the level
            // also shows the maximum when a base exists.
            Accessor.StatAfter_PowerLabel.text = string.Format("[xxxxxx]{0}", Accessor.StatBefore_PowerLabel.text);
            if (item == null)
            {
                Accessor.StatAfter_LevelLabel.text = string.Format("[xxxxxx]{0}", Accessor.StatBefore_LevelLabel.text);
            }
            else
            {
                Accessor.StatAfter_LevelLabel.text = string.Format("[xxxxxx]{0} [cba98c]/ {1}", Accessor.StatBefore_LevelLabel.text, item.MaxLevel);
            }

            RaiseButtonLabel.fontSize = 34;
            RaiseButtonLabel.height = 60;
            RaiseButtonLabel.transform.SetLocalPositionY(0);

            RaiseButtonPriceLabel.text = string.Empty;
        }

        // Both after-labels always carry the placeholder at this point, since every branch above
        // writes it.
        Accessor.StatAfter_LevelLabel.text = Accessor.StatAfter_LevelLabel.text.Replace("[xxxxxx]", isLevelUp ? "[ba5c0d]" : "[3f3024]");
        Accessor.StatAfter_PowerLabel.text = Accessor.StatAfter_PowerLabel.text.Replace("[xxxxxx]", isPowerUp ? "[ba5c0d]" : "[3f3024]");

        Accessor.StatArrow_LevelArrow.spriteName = isLevelUp ? "Raise_ResultArrow_Active" : "Raise_ResultArrow";
        Accessor.StatArrow_PowerArrow.spriteName = isPowerUp ? "Raise_ResultArrow_Active" : "Raise_ResultArrow";


    }

    /// <summary>
    /// Clicking an empty base slot does nothing; clicking a filled one resets the whole page.
    /// </summary>
    void OnBaseItemClick(CharacterSlot slot)
    {
        if (_baseItemId == 0)
        {
            return;
        }

        Clear();
    }

    /// <summary>
    /// Removes the clicked slot's item from the materials and redraws every inventory entry so that
    /// its selection mark disappears.
    /// </summary>
    void OnMaterialItemClick(CharacterSlot slot)
    {
        if (_materialItemIds.Any() == false)
        {
            return;
        }

        _materialItemIds.Remove(slot.InventoryItemId);
        RefreshMaterialSlots();
        ShowInformation();

        Inventory.RefreshItemAll();
    }

    /// <summary>
    /// Checks the state, the base and its materials, then the gold, before handing over to the
    /// confirmation coroutine.
    /// </summary>
    public void OnRaiseButtonClick()
    {
        if (_isRaiseOnGoing || _isShowingRaiseEffect)
        {
            return;
        }

        int itemId = BaseSlot.InventoryItemId;
        UserItem item = G.Uc.GetItem(itemId);
        if (item == null)
        {
            return;
        }

        if (_materialItemIds.Count == 0)
        {
            return;
        }

        // A base whose raise stats are already at their limit is refused with the server's
        // result-code text.
        if (!GameRule.Data.CheckRaiseStatMax(item))
        {
            UiMessageBox.ShowMessageBox(Nls.Str(ResultCode.RAISE_FAILED_STAT_MAX), Nls.Str("강화 실패"));
            return;
        }

        Character baseDesc = item.GetDescriptor();

        int totalCost = 0;
		foreach (int materialItemId in _materialItemIds)
        {
            UserItem material = G.Uc.GetItem(materialItemId);

            int cost = GameRule.Data.GetCharacterRaiseCost(baseDesc, item.Level);
			
			if(G.Uc.IsItemInTeam(materialItemId))
			{
                UiMessageBox.ShowMessageBox(Nls.Str("파티 캐릭터는 강화 재료로 사용할 수 없습니다"), Nls.Str("강화"));
				return;
			}

			if(material.IsProtected)
			{
                UiMessageBox.ShowMessageBox(Nls.Str("좋아요 표시된 캐릭터는 강화 재료로 사용할 수 없습니다"), Nls.Str("강화"));
				return;
			}

			// A base at maximum level gains nothing from experience, so only materials with a
			// power level are accepted.
			if(item.Level >= item.MaxLevel && material.PowerLevel == 0)
			{
				UiMessageBox.ShowMessageBox("\n" + Nls.Str("최대레벨 캐릭터 대상 합성 재료로는\n공격력 강화가 붙은 캐릭터만 사용 가능합니다"), Nls.Str("강화"));
				return;
			}

            cost += GameRule.Data.CharacterRaisePowerLevelCost * material.PowerLevel;

            totalCost += cost;
        }

        // Gold is checked only when online; if it is short, the purchase dialog opens and, on
        // success, calls this handler again so every check runs once more.
        if (G.Comm != null && totalCost > G.Uc.User.Gold)
        {
            PurchaseInductionDialog.AskAndShow(EidTable.ShopProduct.Gold, (result) => { if (result) OnRaiseButtonClick(); }, ResourceType.Gold);
            return;
        }

        // Passes the live _materialItemIds list by reference, not a snapshot.
        StartCoroutine( ProcessWarnAndRaise(itemId, _materialItemIds));
    }

    /// <summary>
    /// Recomputes the total cost, warns when the combined power level would pass the maximum, then
    /// shows a confirmation dialog that lists any grade 3 or higher materials. Choosing Ok starts
    /// ProcessRaise.
    /// </summary>
    IEnumerator ProcessWarnAndRaise(int targetItemId, List<int> materialItemIds)
    {
        UserItem item = G.Uc.GetItem(targetItemId);

        int materialTotalPowerLevel = 0;
        int totalCost = 0;

        foreach (var material in materialItemIds.Select(i => G.Uc.GetItem(i)))
        {
            materialTotalPowerLevel += material.PowerLevel;

            totalCost += GameRule.Data.GetCharacterRaiseCost(item.GetDescriptor(), item.Level)
                + GameRule.Data.CharacterRaisePowerLevelCost * material.PowerLevel;
        }

        // For example, a base at +3 with materials totalling +2 gives 5; against a maximum of 4
        // this shows the warning.
        if (item.PowerLevel + materialTotalPowerLevel > GameRule.Data.CharacterPowerLevelMax)
        {
            string message = Nls.Format("공격력 강화는 +{0}를 초과 할 수 없습니다.", GameRule.Data.CharacterPowerLevelMax) + "\n" + Nls.Str("정말 진행 하시겠습니까?");
            UiDialogHandle dlg = UiMessageBox.ShowQuestionBox(message, Nls.Str("경고"), UiMessageBox.QuestionType.YesNo);
            yield return StartCoroutine(dlg.WaitForHide());
            
            // A dialog that closes without an answer counts as No.
            if (dlg.ReturnValue == null || (int)dlg.ReturnValue != (int)UiMessageBox.QuestionResult.Yes)
            {
                yield break;
            }
        }

        // Uses the Items indexer, which throws if a selected id is no longer owned.
        List<int> warningItemIds = _materialItemIds.Where(i => G.Uc.Items[i].GetDescriptor().Grade >= 3).ToList();
        if (warningItemIds.Any())
        {
            // 일부 아이템에 경고표시가 필요함
            CharacterMessageDialog.Show(new CharacterMessageDialog.Argument{ 
                    WarningMessage = Nls.Str("강화재료로 사용되는 캐릭터는 사라집니다."),
                    Message = Nls.Str("강화 재료 캐릭터에 3성 이상의 캐릭터가 포함되어 있습니다.") + "\n" + Nls.Str("정말 강화하시겠습니까?"), 
                    Caption = Nls.Str("강화 경고"),
                    GoldCostName = Nls.Str("강화비용"),
                    GoldCost = totalCost,
                    ItemIds = warningItemIds,
                },
                result =>
                {
                    if (result == UiMessageBox.QuestionResult.Ok)
                    {
                        StartCoroutine( ProcessRaise(targetItemId, _materialItemIds));
                    }
                }
            );
        }
        else
        {
            // 일반 케이스 바로 처리
            CharacterMessageDialog.Show(new CharacterMessageDialog.Argument
                {
                    WarningMessage = Nls.Str("강화재료로 사용되는 캐릭터는 사라집니다."),
                    Message = Nls.Str("정말 강화하시겠습니까?"), 
                    Caption = Nls.Str("강화 경고"),
                    GoldCostName = Nls.Str("강화비용"),
                    GoldCost = totalCost,
                },
                result =>
                {
                    if (result == UiMessageBox.QuestionResult.Ok)
                    {
                        StartCoroutine(ProcessRaise(targetItemId, _materialItemIds));
                    }
                }
            );
        }
    }

    /// <summary>
    /// Blocks input and marks the raise as in progress, plays the effect, then applies the raise
    /// either locally or through the server.
    /// </summary>
    IEnumerator ProcessRaise(int targetItemId, List<int> materialItemIds)
    {
        if (_isRaiseOnGoing)
        {
            yield break;
        }

        G.UiManager.ShowInputBlocker();
        _isRaiseOnGoing = true;

        // The effect completes before any result is computed or requested; the callback passed
        // here is empty.
        yield return StartCoroutine(ProcessRaiseEffect(() => {}));

        // Read before any state change, so the result dialog can compare the item before and after
        // the raise.
        UserItem itemBefore = G.Uc.GetItem(targetItemId);

        if (G.Comm == null)
        {
            // Local Raise
            _isRaiseOnGoing = false;

            // Offline, the result is the simulated item; Random.Range(0, 2) returns 0 or 1, so the
            // luck bonus appears half of the time.
            var dlg = G.UiManager.ShowModal(ResultDialog, new CharacterRaiseResultDialog.Argument { ItemBefore = itemBefore, ItemAfter = GetExpectedRaiseInfo(itemBefore, materialItemIds).RaisedItem, LuckyBonus = UnityEngine.Random.Range(0, 2) == 0 ? GameRule.Data.CharacterRaiseLuckBonusFactor : 0f}, UiManager.ShowModalOption.BlackCurtain);
            
            G.UiManager.HideInputBlocker();

            // Waits until the result dialog closes before resetting the page.
            while (dlg != null && dlg.Visible)
            {
                yield return null;
            }

            Clear();
        }
        else
        {
            // Server Raise
            var call = new Communicator.Call(new PqRaiseItem
                {
                        TargetItemId = targetItemId,
                        MaterialItemIds = materialItemIds,
                });
			yield return StartCoroutine(G.ChannelSend(call,SendOption.Normal));
            // The flag is cleared whatever the reply is, so the raise button works again after a
            // failure.
            _isRaiseOnGoing = false;
            // A non-negative reply code means success; the server's item state is then read back
            // from G.Uc.
            if(call.Reply.Code >= 0)
			{
                var result = (PrRaiseItem)call.Reply.Message;

				// The base slot shows the raised item before the result dialog opens.
				BaseSlot.Set(G.Uc.GetItem(targetItemId), targetItemId);

                var dlg = G.UiManager.ShowModal(ResultDialog, new CharacterRaiseResultDialog.Argument { ItemBefore = itemBefore, ItemAfter = G.Uc.GetItem(targetItemId), LuckyBonus = result.LuckBonus }, UiManager.ShowModalOption.BlackCurtain);

                G.UiManager.HideInputBlocker();

                while (dlg != null && dlg.Visible)
                {
                    yield return null;
                }

                // Resets and then reselects the same base, so the player can keep raising it.
                Clear();

                OnItemSelected(targetItemId);

                G.UiNoticeManager.ShowNotice();

                // 아이템 강화(레벨업) 로그
                G.ActivityLogger.LogEvent("Character", "Raise", null, itemBefore.CharacterId);
			}
			else
			{
                // On failure the selection is kept and input is unblocked, so the player can try
                // again.
                UiMessageBox.ShowMessageBox(Nls.Str("강화가 실패하였습니다."), Nls.Str("알림"));
                G.UiManager.HideInputBlocker();
			}
        }
    }

    /// <summary>
    /// Fades every material slot's character panel to transparent over FadingMaterialsDuration,
    /// plays the raise sound, then waits for RaiseEffect to animate the base and material objects.
    /// The faded panels are not restored here.
    /// </summary>
    IEnumerator ProcessRaiseEffect(Action onRaised)
    {
        _isShowingRaiseEffect = true;

        // Get dependencies
        var materials = MaterialSlots.GetComponentsInChildren<RaiseMaterialTemplateAccessor>();
        foreach (var mat in materials)
        {
            mat.PowerUp.gameObject.SetActive(false);

            var panel = mat.CharacterSlot.GetComponent<UIPanel>();
            panel.alpha = 1.0f;
            panel.TweenTo("alpha", 0f, RaiseEffect.FadingMaterialsDuration);
        }
        AudioController.Play("Raise");

        var targetObject = BaseSlot.gameObject;
        var materialSlotObjects = materials.Select(m => m.CharacterSlot.gameObject).ToArray();


        yield return StartCoroutine(RaiseEffect.ProcessShowEffects(targetObject, materialSlotObjects, onRaised));

        _isShowingRaiseEffect = false;
    }
}
