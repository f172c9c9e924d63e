/*
 * A tab page that crafts a character from soul stones. The player picks one stone from
 * SoulStoneInventory as the base, and the page shows the character that stone maps to, its leader
 * effect and the owned/required count. The craft button asks for confirmation before starting
 * CharacterTaskProcessor.ProcessCraft. The selected stone id is kept in _baseItemId, with 0
 * meaning none. OnItemSelected sets it and Clear resets it, and both then redraw the slot, the
 * layout and the inventory cards. A soul stone change event clears the page when the base stone is
 * gone and otherwise refreshes the count.
 */
using System.Collections;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class MainScene_Character_SoulStone : TabPage
{
    public SlotCursor BaseSlotCursor;
    public SoulStoneSlot BaseSlot;

    public UIButton CraftButton;
    public GameObject CraftButtonDisable;

    public GameObject GuideBox1;
    public GameObject GuideBox2;

    public CraftCharacterInfoAccessor Accessor;

    public Inventory Inventory;
    public SoulStoneInventory SoulStoneInventory;
    public CharacterRaiseResultDialog ResultDialog;
    public CharacterUpgradeEffect RaiseEffect;

    /// <summary>
    /// default(int) is 0, so this is true once a stone has been chosen.
    /// </summary>
    public bool IsBaseItem { get { return _baseItemId != default(int); } }

    private int _baseItemId;

    /// <summary>
    /// Empty shows the guide and the disabled-button cover; TargetSelected shows the character info
    /// panel instead.
    /// </summary>
    private enum LayoutType
    {
        Empty,
        TargetSelected
    }

    protected void OnEnable()
    {
        G.EventSystem.RegisterListener<UserSoulStoneChangeEvent>(OnUserSoulStoneChange);
    }

    protected void OnDisable()
    {
        G.EventSystem.UnregisterListenerAll(this);
    }

    private void OnUserSoulStoneChange()
    {
        // Once the base stone is no longer owned, for example after a craft consumed it, the page
        // resets instead of showing stale data.
        if (!G.Uc.SoulStones.ContainsKey(_baseItemId))
        {
            Clear();
            return;
        }
        ShowInformation();
    }

    public override void OnPageLoad()
    {
        BaseSlot.Clicked = OnBaseItemClick;
        BaseSlot.BindLongPressToDetailDialog(true);
    }

    public override void OnPageShow(object parameter)
    {
        // This page hides the character inventory and shows the soul stone inventory, the reverse
        // of the sell page.
        if (Inventory.gameObject.activeSelf)
            Inventory.gameObject.SetActive(false);

        if (!SoulStoneInventory.gameObject.activeSelf)
            SoulStoneInventory.gameObject.SetActive(true);

        SoulStoneInventory.Bind(OnItemSelected, OnItemShown, false, false);
        SoulStoneInventory.SortDropDown.SetValue(10, "SoulStoneInventorySortValue");

        if (parameter != null)
        {
            var id = (int) parameter;
            OnItemSelected(id);
        }
    }

	public override void OnPageHide(bool onDestroy)
    {
        // Reset and effect cleanup are skipped when the page is being destroyed.
        if (!onDestroy)
        {
            Clear();
            RaiseEffect.DestroyEffects();
        }
    }

    public void Clear()
    {
        _baseItemId = 0;
        BaseSlot.Clear();
        BaseSlot.gameObject.SetActive(false);

        ShowInformation();
        SoulStoneInventory.RefreshItemAll();
        SetLayout(LayoutType.Empty);
    }

    private void SetLayout(LayoutType layout)
    {
        // The cursor points at the base slot only while nothing is chosen.
        BaseSlotCursor.Highlight = layout == LayoutType.Empty;
        BaseSlotCursor.Refresh();

        GuideBox1.SetActive(layout == LayoutType.Empty);
        CraftButtonDisable.SetActive(layout == LayoutType.Empty);

        Accessor.gameObject.SetActive(layout != LayoutType.Empty);
        // The guide label sits at y = -60 once a stone is chosen and at -80 otherwise.
        Utility.SetLocalPositionY(GuideBox2.GetComponentInChildren<UILabel>().transform, layout == LayoutType.TargetSelected ? -60 : -80);
    }

    public void OnItemSelected(int itemId)
    {
        // Picking the current base stone again deselects it.
        if (itemId == _baseItemId)
        {
            Clear();
            return;
        }

        var stone = G.Uc.GetSoulStone(itemId);

        _baseItemId = itemId;
        // Every card is redrawn so the previous base stone loses its CraftTarget overlay.
        SoulStoneInventory.RefreshItemAll();

        BaseSlot.Set(itemId, stone, itemId);
        BaseSlot.gameObject.SetActive(true);

        SetLayout(LayoutType.TargetSelected);
        if (G.Config.Sound) AudioController.Play("CharacterSelect");

        ShowInformation();
    }

    private void OnItemShown(int itemId, ref SoulStoneInventory.StoneShowFlags flags, ref string specialMessage, ref string bottomNumber)
    {
        if (_baseItemId == itemId)
        {
            flags |= SoulStoneInventory.StoneShowFlags.CraftTarget;
            flags |= SoulStoneInventory.StoneShowFlags.IsOverlay;
        }

        UserSoulStone stone = G.Uc.GetSoulStone(itemId);

        // A stone glows once its owned count reaches the table's requirement; for example, 30 of
        // 30 glows and 29 of 30 does not.
        if (stone != null && stone.Count >= SoulStone.Table[itemId].Required)
        {
            flags |= SoulStoneInventory.StoneShowFlags.Glow;
        }
    }

    private float _blinkUpdateTime;
    private int _blinkPhase;

    /// <summary>
    /// Accumulates unscaled frame time, and once it passes one second flips _blinkPhase between 0
    /// and 1 and restarts the count.
    /// </summary>
    protected void Update()
    {
        _blinkUpdateTime += RealTime.deltaTime;

        if (_blinkUpdateTime > 1.0f)
        {
            _blinkPhase = 1 - _blinkPhase;
            _blinkUpdateTime = 0.0f;
        }
    }

    private void ShowInformation()
    {
        var baseStone = G.Uc.GetSoulStone(_baseItemId);

        if (baseStone != null)
        {
            BaseSlot.gameObject.SetActive(true);
            // The character id is derived from the soul stone id; TryGet can return null, and then
            // only the text fields are blanked.
            var descriptor = Character.Table.TryGet(EidHelper.GetCharacterIdFromSoulStoneId(_baseItemId));
            if (descriptor != null)
            {
                Accessor.Name.text = descriptor.Name;
                Accessor.Class_Description.text = descriptor.Element.ToColoredLocaleString() + "[41321C]" + descriptor.GetClassString();


                var sub = descriptor.LeaderSkills != null ? descriptor.LeaderSkills.GetTargetEffectString(true) : Core.Utility.Nls.Str("없음");
                var required = SoulStone.Table[_baseItemId].Required;

                Accessor.LeaderEffect_Description.text = "[41321C]" + sub;
                // The owned count is tinted FF2222 when below the requirement and otherwise
                // matches the brown text; for example, 12 of 30 shows a red 12.
                Accessor.CountLabel.text = Core.Utility.Nls.Format("[9F470A]보유한 소환석 개수 : [{0}]{1}[9F470A]/{2}", baseStone.Count < required ? "FF2222" : "9F470A", baseStone.Count, required);
                // Runs after SetLayout in OnItemSelected, so the count decides the final state of
                // the disabled-button cover.
                CraftButtonDisable.gameObject.SetActive(baseStone.Count < required);

            }
            else
            {
                Accessor.Class_Description.text = string.Empty;
                Accessor.LeaderEffect_Description.text = string.Empty;
            }
        }
        else
        {
            BaseSlot.gameObject.SetActive(false);
            Accessor.Class_Description.text = string.Empty;
            Accessor.LeaderEffect_Description.text = string.Empty;
        }
    }

    private void OnBaseItemClick(SoulStoneSlot slot)
    {
        // Clicking the empty base slot does nothing.
        if (_baseItemId == 0) return;

        Clear();
    }

    public void OnCraftButtonClick()
    {
        // The target is read from the slot, and nothing happens if that id has no owned stone.
        var targetItemId = BaseSlot.InventoryItemId;
		var stone = G.Uc.GetSoulStone(targetItemId);
		if (stone == null) return;

		StartCoroutine(ProcessWarnAndCraft(targetItemId));
    }

    IEnumerator ProcessWarnAndCraft(int targetItemId)
    {
		// The coroutine waits for the question box to hide. Only a Yes answer starts the craft,
		// and Clear is passed as the callback for when it finishes.
		var dlg = UiMessageBox.ShowQuestionBox(
			Core.Utility.Nls.Str("합성에 사용된 소환석은 사라집니다.")+"\n"+Core.Utility.Nls.Str("정말 소환석을 합성하시겠습니까??"),
			Core.Utility.Nls.Str("소환석 합성 경고"), UiMessageBox.QuestionType.YesNo);

		yield return StartCoroutine(dlg.WaitForHide());

		// ReturnValue is compared through object.Equals rather than with ==.
		if(!object.Equals(dlg.ReturnValue, UiMessageBox.QuestionResult.Yes))
		{	// 다시 생각
			yield break;
		}

		StartCoroutine(CharacterTaskProcessor.ProcessCraft(targetItemId, Clear));
	}
}
