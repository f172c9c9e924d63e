/*
 * A tab page where the player picks up to ten characters from the character inventory into a sell
 * queue, sees their combined gold and medal price, and sends the queue to
 * CharacterTaskProcessor.SellItems. The shared state is _sellItemIds. Selecting a card through
 * OnItemSelected or clicking a filled sell slot changes it, then RefreshSellSlots redraws the ten
 * slots, ShowInformation recomputes the totals and Inventory.RefreshItem redraws the card so
 * OnItemShown can mark it. BuildSellSlots runs on page load and must come before any refresh,
 * since the slots come from _sellSlots. Hiding the page, finishing a sale or losing an owned item
 * trims or empties the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class MainScene_Character_Sell : TabPage
{
    public GameObject SellSlots;
    public GameObject SellSlotTemplate;
    public UILabel GoldLabel;
    public UILabel MedalLabel;
    public Inventory Inventory;
    public SoulStoneInventory SoulStoneInventory;
    public CharacterSellPricesInfoDialog CharacterSellPricesInfoDialog;

    /// <summary>
    /// One accessor per built slot; slot i shows _sellItemIds[i], and slots past the queue length
    /// are shown empty.
    /// </summary>
    private readonly List<SellSlotTemplateAccessor> _sellSlots = new List<SellSlotTemplateAccessor>();
    /// <summary>
    /// Holds ids in selection order with no duplicates, because selecting a queued id removes it
    /// instead of adding it again; OnItemSelected keeps it at ten or fewer.
    /// </summary>
    private readonly List<int> _sellItemIds = new List<int>();


    protected void OnEnable()
    {
        G.EventSystem.RegisterListener<UserItemChangeEvent>(OnUserItemChange);
    }

    protected void OnDisable()
    {
        // Drops every listener this component registered, pairing with the registration in
        // OnEnable.
        G.EventSystem.UnregisterListenerAll(this);
    }

    private void OnUserItemChange()
    {
		// 캐릭터 강화 재료나 진화재료로 사용된 판매 예약 캐릭터가 있다면 목록에서 지워야한다
        var removed = _sellItemIds.RemoveAll(id => !G.Uc.Items.ContainsKey(id)) > 0;
        // Slots and totals are redrawn only when at least one queued id was dropped.
        if (removed)
        {
            RefreshSellSlots();
            ShowInformation();
        }
    }

    public override void OnPageLoad()
    {
        BuildSellSlots();
    }

    public override void OnPageShow(object parameter)
    {
        // This page shows the character inventory and hides the soul stone inventory, which the
        // soul stone page toggles the other way.
        if (!Inventory.gameObject.activeSelf)
            Inventory.gameObject.SetActive(true);

        if (SoulStoneInventory.gameObject.activeSelf) 
            SoulStoneInventory.gameObject.SetActive(false);

        Inventory.Bind(OnItemSelected, OnItemShown, false, true);
        Inventory.SortDropDown.SetValue((int)Data.ItemSort.Criteria.Cost, "InventorySortValue_Sell");

        // The parameter must be a boxed int item id, or the cast throws; selecting it also calls
        // ShowInformation, so the else branch is needed only when nothing is preselected.
        if (parameter != null)
        {
            var id = (int) parameter;
            OnItemSelected(id);
        }
        else
        {
            ShowInformation();
        }
    }

	public override void OnPageHide(bool onDestroy)
    {
        Clear();
    }

    private void Clear()
    {
        _sellItemIds.Clear();
        RefreshSellSlots();
        ShowInformation();
        Inventory.RefreshItemAll();
    }

    private void BuildSellSlots()
    {
        // Rebuilds from scratch so repeated loads do not stack extra slots.
        Utility.DestroyChildAll(SellSlots);
        _sellSlots.Clear();
        for (var i = 0; i < 10; ++i)
        {
            var child = NGUITools.AddChild(SellSlots, SellSlotTemplate);
            // Lays the slots out in two rows of five, 96 units apart; for example i = 7 gives x =
            // 2 * 96 = 192 and y = -5 - 96 * 1 = -101.
            Utility.SetLocalPositionXY(child.transform, i % 5 * 96, -5 - 96 * (i / 5));
            child.SetActive(true);

            var slot = child.GetComponent<SellSlotTemplateAccessor>();
            _sellSlots.Add(slot);
        }
    }

    public void OnItemSelected(int itemId)
    {
        // A queued id acts as a toggle and is removed.
        if (_sellItemIds.Contains(itemId))
        {
            _sellItemIds.Remove(itemId);
            RefreshSellSlots();
            ShowInformation();
            Inventory.RefreshItem(itemId);
        }
        else
        {
            // The checks run in order: team member, then protected, then full queue. Each shows a
            // message, plays the alert sound and leaves the queue unchanged.
            if (G.Uc.IsItemInTeam(itemId))
            {
                UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("사용중인 캐릭터는 판매할 수 없습니다."), Core.Utility.Nls.Str("판매"));
                if(G.Config.Sound) AudioController.Play("CharacterAlert");
                return;
            }
            if (G.Uc.GetItem(itemId).IsProtected)
            {
                UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("좋아요 표시된 캐릭터는 판매할 수 없습니다."), Core.Utility.Nls.Str("판매"));
                if (G.Config.Sound) AudioController.Play("CharacterAlert");
                return;
            }
            // Ten matches the number of slots BuildSellSlots creates.
            if (_sellItemIds.Count >= 10) {
                UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("한번에 최대 10개의 캐릭터만\n판매할 수 있습니다."), Core.Utility.Nls.Str("판매"));
                if (G.Config.Sound) AudioController.Play("CharacterAlert");
                return;
            }

            if (G.Config.Sound) AudioController.Play("CharacterSelect");
            _sellItemIds.Add(itemId);
            Inventory.RefreshItem(itemId);
            RefreshSellSlots();
            ShowInformation();
        }
    }

    /// <summary>
    /// Called by the inventory for each card, and flags are combined with OR. Team membership is
    /// tested before the protected flag in the else-if, so a protected team member shows IsUse and
    /// not IsFavorite.
    /// </summary>
    private void OnItemShown(int itemId, ref Inventory.ItemShowFlags flags, ref string specialMessage, ref string bottomNumber, ref string iconNumberText)
    {
        if (G.Uc.IsItemInTeam(itemId))
            flags |= global::Inventory.ItemShowFlags.IsUse;

        if (_sellItemIds.Contains(itemId))
        {
            flags |= global::Inventory.ItemShowFlags.IsOverlay;
            flags |= global::Inventory.ItemShowFlags.ToggleVisible;
        }

        if (G.Uc.IsItemInTeam(itemId))
        {
            flags |= global::Inventory.ItemShowFlags.IsOverlay;
            flags |= global::Inventory.ItemShowFlags.IsUse;
        }
        else if (G.Uc.GetItem(itemId).IsProtected)
        {
            flags |= global::Inventory.ItemShowFlags.IsOverlay;
            flags |= global::Inventory.ItemShowFlags.IsFavorite;
        }

        // Gacha-only means the base character can come from the ruby gacha but from no stage;
        // RefreshSellSlots applies the same test to the slot labels.
        if (G.Uc.GetItem(itemId).Character.BaseCharacter != null && G.Uc.GetItem(itemId).Character.BaseCharacter.IsObtainableByRubyGacha() && !G.Uc.GetItem(itemId).Character.BaseCharacter.GetObtainableStages().Any())
        {
            flags |= global::Inventory.ItemShowFlags.IsGachaOnly;
        }
    }

    private void OnSellItemClick(CharacterSlot slot)
    {
        if (!_sellItemIds.Any())
            return;

        // The slot's InventoryItemId is the id passed to slot.Set in RefreshSellSlots.
        var itemId = slot.InventoryItemId;
        _sellItemIds.Remove(itemId);
        Inventory.RefreshItem(itemId);
        RefreshSellSlots();
        ShowInformation();
    }

    private void RefreshSellSlots()
    {
        // Filled slots get the item, the gacha-only labels, a click handler and a long press; the
        // rest are reset to an empty, frameless state.
        for (var i = 0; i < _sellSlots.Count; ++i)
        {
            var sellSlotAccessor = _sellSlots[i];
            if (i < _sellItemIds.Count)
            {
                var itemId = _sellItemIds[i];
                var item = G.Uc.GetItem(itemId);
                var desc = item.GetDescriptor();
                var slot = sellSlotAccessor.CharacterSlot;
                slot.Frame.SetActive(true);
                slot.Set(G.Uc.GetItem(itemId), itemId);

                var isGachaOnly = item.Character.BaseCharacter != null && item.Character.BaseCharacter.IsObtainableByRubyGacha() && !item.Character.BaseCharacter.GetObtainableStages().Any();
                sellSlotAccessor.GachaOnlyLabel.gameObject.SetActive(isGachaOnly);
                sellSlotAccessor.GachaOnlyLabelShadow.gameObject.SetActive(isGachaOnly);
                var widgets = sellSlotAccessor.gameObject.GetComponentsInChildren<UIWidget>(true);
                foreach (var w in widgets)
                {
                    // Adds i * 10 to the depth of every widget in slot i on this pass; for
                    // example, slot 3 gets +30.
                    w.depth += i * 10;
				}

				slot.Clicked = OnSellItemClick;
				slot.BindLongPressToDetailDialog(true);
            }
            else
            {
                var slot = sellSlotAccessor.CharacterSlot;
                slot.Set(null, 0);
                slot.Frame.SetActive(false);
                sellSlotAccessor.GachaOnlyLabel.gameObject.SetActive(false);
                sellSlotAccessor.GachaOnlyLabelShadow.gameObject.SetActive(false);
            }
            sellSlotAccessor.SlotCursor.Highlight = false;
            sellSlotAccessor.SlotCursor.Refresh();
        }

        // The first empty slot gets the highlight cursor. With 3 queued, slot 3 is lit; with 10
        // queued, no slot is lit.
        var openSlotCount = _sellItemIds.Count();
        if (openSlotCount < _sellSlots.Count)
        {
            _sellSlots[openSlotCount].SlotCursor.Highlight = true;
            _sellSlots[openSlotCount].SlotCursor.Refresh();
        }
    }

    private void ShowInformation()
    {
        // Sums SellGold and SellMedal over the queue's descriptors, so an empty queue shows 0 for
        // both.
        var totalGold = 0;
        var totalMedal = 0;

        foreach (var itemId in _sellItemIds)
        {
            var item = G.Uc.GetItem(itemId);
            var desc = item.GetDescriptor();

            totalGold += desc.SellGold;
            totalMedal += desc.SellMedal;
        }

        GoldLabel.text = Core.Utility.Nls.Format("골드 {0}", totalGold);
        MedalLabel.text = Core.Utility.Nls.Format("메달 {0}", totalMedal);
    }

    private void OnSellComplete()
    {
        // Clear empties the queue and redraws both the slots and the inventory once the sale
        // finishes.
        Clear();
		G.UiNoticeManager.ShowNotice();
	}

    public void OnSellButtonClick()
    {
        if (_sellItemIds.Count == 0)
        {
            UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("판매할 캐릭터를 선택해 주세요!"), Core.Utility.Nls.Str("판매"));
            return;
        }

        // Passes the queue list itself; OnSellComplete empties it after the sale.
        CharacterTaskProcessor.SellItems(_sellItemIds, OnSellComplete);
    }

    public void OnCharacterSellPriceInfoButtonClick()
    {
        G.UiManager.ShowModal(CharacterSellPricesInfoDialog, null, UiManager.ShowModalOption.BlackCurtain);
    }
}
