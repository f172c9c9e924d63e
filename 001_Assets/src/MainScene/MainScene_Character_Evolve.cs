/*
 * Runs the character evolution tab. The user picks a base character from the inventory, and the
 * page shows its evolved form, the gold cost and up to three material slots with owned and
 * required counts. The evolve button gathers material item ids, shows warning dialogs and sends
 * the request to the server. It then plays a cut scene and resets the page. `_baseItemId` is the
 * shared selection state, where 0 means nothing is selected, and item-change events re-render or
 * reset the page from it. When `G.Comm` is null, evolution runs with an empty material list and no
 * server call.
 */
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A TabPage whose OnPageLoad wires the slot callbacks; OnPageShow rebinds the inventory and
/// rebuilds the view each time the tab opens, and OnPageHide clears the selection.
/// </summary>
public class MainScene_Character_Evolve : TabPage
{
    /// <summary>
    /// Horizontal gap between material slots; starting from -DistanceX, the three slots land at x =
    /// -96, 0 and 96 under MaterialSlots.
    /// </summary>
    private const float DistanceX = 96f;
    /// <summary>
    /// Item id of the chosen base character; 0 means no selection, and IsBaseItem, ShowInformation
    /// and OnBaseItemClick all branch on that.
    /// </summary>
    private int _baseItemId;
    /// <summary>
    /// Empty shows the guide box and highlights the base slot cursor; TargetSelected hides the
    /// guide and drops the highlight.
    /// </summary>
    private enum LayoutType
    {
        Empty,
        TargetSelected
    }
    public bool IsBaseItem { get { return _baseItemId != 0; } }
    /// <summary>
    /// Reads the descriptor of the current base item, so it is only meaningful after a base item
    /// has been selected.
    /// </summary>
    public int MaterialCount { get { return G.Uc.GetItem(_baseItemId).GetDescriptor().EvolutionMaterials.Length; } }
    public MainScene_Character Scene;
    public SlotCursor BaseSlotCursor;
    public CharacterSlot BaseSlot;
    public CharacterSlot EvolveSlot;
    public GameObject MaterialBox;
    public GameObject MaterialSlots;
    public GameObject MaterialSlotTemplate;
    public Inventory Inventory;
    public SoulStoneInventory SoulStoneInventory;
    public GameObject EvolveButtonDisable;
    public UILabel EvolveButtonLabel;
    public UILabel EvolveButtonPriceLabel;
    public GameObject GuideBox;
    public GameObject EvolveDescription;
    public UILabel EvolveSlotPowerTitle;
    public UILabel EvolveSlotClassTitle;
    public UILabel EvolveSlotLeaderSkillTitle;
    public UILabel EvolveSlotActiveSkillTitle;

    public UILabel EvolveSlotPowerLabel;
    public UILabel EvolveSlotClassLabel;
    public UILabel EvolveSlotLeaderSkillLabel;
    public UITexture EvolveSlotActiveSkillIcon;
    public UILabel EvolveSlotActiveSkillLabel;

    protected void OnEnable()
    {
        // Registered on enable and removed in OnDisable, so item changes only re-render the page
        // while it is active.
        G.EventSystem.RegisterListener<UserItemChangeEvent>(OnUserItemChange);
    }

    protected void OnDisable()
    {
        // Removes every listener this component registered, not just the item-change one.
        G.EventSystem.UnregisterListenerAll(this);
    }

    /// <summary>
    /// If the base item still exists among the user's items, only the counts and labels are
    /// refreshed; if it is gone, for example consumed or evolved, the selection is dropped and
    /// placeholder slots are rebuilt.
    /// </summary>
    void OnUserItemChange()
    {
        if (G.Uc.Items.ContainsKey(_baseItemId))
        {
            ShowInformation();
        }
        else
        {
            Clear();
            ShowDefault();
        }
    }

    public override void OnPageLoad()
    {
        BaseSlot.Clicked = OnBaseItemClick;
        BaseSlot.BindLongPressToDetailDialog(true);
        EvolveSlot.BindLongPressToDetailDialog(true);
    }

    /// <summary>
    /// Forces the normal inventory visible and the soul stone inventory hidden, then rebinds the
    /// inventory callbacks to this page.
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

        Inventory.Bind(OnItemSelected, OnItemShown, false, true);
        Inventory.SortDropDown.SetValue(70, "InventorySortValue_Evolve");

        // ShowDefault builds the three empty material slots; ShowInformation then redraws them
        // only when a base item is already selected.
        ShowDefault();
        ShowInformation();

        if (parameter != null)
        {
            // The parameter must be a boxed int item id; any other boxed type makes this unboxing
            // cast throw.
            var itemId = (int)parameter;
            OnItemSelected(itemId);
        }
        else
        {
            SetLayout(LayoutType.Empty);
        }
    }

    /// <summary>
    /// Called by the inventory for each item cell; it only adds flags through the ref parameter and
    /// leaves the text outputs untouched.
    /// </summary>
    void OnItemShown(int itemId, ref Inventory.ItemShowFlags flags, ref string specialMessage, ref string bottomNumber, ref string iconNumberText)
    {
        if (_baseItemId == itemId)
        {
            flags |= Inventory.ItemShowFlags.IsOverlay;
        }

        if (G.Uc.IsItemInTeam(itemId))
        {
            flags |= Inventory.ItemShowFlags.IsUse;
        }

        var item = G.Uc.GetItem(itemId);
        var descriptor = item.GetDescriptor();

        // Items without an evolution target get the Invincible flag instead of being checked for
        // materials.
        if (descriptor.EvolutionTarget != null)
        {
            var evolvable = true;
            // 재료가 부족해서 진화 못하는 것들 필터링
            for (var i = 0; i < descriptor.EvolutionMaterialIds.Length; ++i)
            {
                var evolutionMaterialId = descriptor.EvolutionMaterialIds[i].Id;
                var evolutionMaterialIdCount = descriptor.EvolutionMaterialIds[i].Count;

                // Counts every owned item of the material's character, including the shown item
                // itself, so each cell scans the whole item list once per material entry.
                var materialItems = G.Uc.Items.Where(p => G.Uc.GetItem(p.Key).CharacterId == evolutionMaterialId);

                // When a material has the same id as the shown item's descriptor, the shown item
                // is among the matches, so one extra copy is required; needing 2 and owning 3
                // copies including this one gives 3 >= 3, so the item glows.
                if (descriptor.Id == evolutionMaterialId)
                {
                    evolutionMaterialIdCount++;
                }

                if (materialItems.Count() < evolutionMaterialIdCount)
                {
                    evolvable = false;
                    break;
                }
            }

            if (evolvable)
            {
                flags |= Inventory.ItemShowFlags.Glow;
            }
        }
        else
        {
            flags |= Inventory.ItemShowFlags.Invincible;
        }

        // Marks the currently selected base item in the grid.
        if (itemId == _baseItemId)
        {
            flags |= Inventory.ItemShowFlags.IsOverlay;
            flags |= Inventory.ItemShowFlags.EvolveTarget;
        }
    }

    public override void OnPageHide(bool onDestroy)
    {
        Clear();
    }

    /// <summary>
    /// Destroys the material slots without rebuilding them, so callers follow this with ShowDefault
    /// to restore the placeholders.
    /// </summary>
    void Clear()
    {
        _baseItemId = 0;

        BaseSlot.Clear();
        BaseSlot.gameObject.SetActive(false);

        EvolveSlot.Clear();
        EvolveSlot.gameObject.SetActive(false);
        ClearEvolveSlotDescription();

        EvolveDescription.gameObject.SetActive(false);

        Utility.DestroyChildAll(MaterialSlots);

        // Cursor 0 clears the inventory's selection marker, matching _baseItemId = 0.
        Inventory.Cursor = 0;
        SetLayout(LayoutType.Empty);
    }

    void SetLayout(LayoutType layout)
    {
        GuideBox.SetActive(layout == LayoutType.Empty);
        BaseSlotCursor.Highlight = (layout == LayoutType.Empty);
        BaseSlotCursor.Refresh();
        BaseSlotCursor.AddSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-selecting the current base item does nothing. An item with no evolution target plays an
    /// alert sound and leaves the selection unchanged.
    /// </summary>
    void OnItemSelected(int itemId)
    {
        if (_baseItemId == itemId)
        {
            return;
        }

        var chc = G.Uc.GetItem(itemId).GetDescriptor();

        if (chc.EvolutionTarget == null)
        {
            if (G.Config.Sound)
            {
                AudioController.Play("CharacterAlert");
            }
            return;
        }

        // State is set before ShowInformation, which reads _baseItemId to fill the slots.
        _baseItemId = itemId;
        Inventory.Cursor = itemId;

        BaseSlot.Set(G.Uc.GetItem(itemId), itemId);
        BaseSlot.gameObject.SetActive(true);

        EvolveSlot.gameObject.SetActive(true);
        EvolveDescription.gameObject.SetActive(true);

        SetLayout(LayoutType.TargetSelected);

        if (G.Config.Sound)
        {
            AudioController.Play("CharacterSelect");
        }

        ShowInformation();
    }

    /// <summary>
    /// Resets the button to its disabled look and replaces the material row with three blank slots
    /// with no frame, overlay or count.
    /// </summary>
    void ShowDefault()
    {
        EvolveButtonDisable.SetActive(true);
        EvolveButtonPriceLabel.text = string.Empty;

        ClearEvolveSlotDescription();

        Utility.DestroyChildAll(MaterialSlots);

        // The number of slots is fixed at three; with i = 0, 1, 2 the x positions are -96, 0 and
        // 96.
        for (var i = 0; i < 3; ++i)
        {
            float init = -DistanceX;
            var go = NGUITools.AddChild(MaterialSlots, MaterialSlotTemplate);
            go.SetActive(true);
            Utility.SetLocalPositionX(go.transform, init + DistanceX * i);
            var c = go.GetComponent<EvolveMaterialSlotTemplateAccessor>();
            c.Overlay.gameObject.SetActive(false);
            c.CharacterSlot.Frame.SetActive(false);
            c.SlotCursor.AddSprite.gameObject.SetActive(false);
            c.CountLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Uses two button layouts. With no base item, the label is large and centered. With a base
    /// item, the label is smaller and raised by 18 to leave room for the price.
    /// </summary>
    void ShowInformation()
    {
        if ( _baseItemId == 0 )
        {
            EvolveButtonLabel.fontSize = 34;
            EvolveButtonLabel.height = 60;
            Utility.SetLocalPositionY(EvolveButtonLabel.transform, 0f);
            EvolveButtonDisable.gameObject.SetActive(true);
            EvolveButtonPriceLabel.text = string.Empty;

            // 캐릭터 설명 숨김
            EvolveDescription.gameObject.SetActive(false);

            return;
        }

        var target = G.Uc.GetItem(_baseItemId);
        var ev = target.GetDescriptor();

        EvolveButtonLabel.fontSize = 22;
        EvolveButtonLabel.height = 26;
        Utility.SetLocalPositionY(EvolveButtonLabel.transform, 18f);

        EvolveButtonDisable.gameObject.SetActive(false);
        // Custom format with group separators, so 12500 shows as 12,500, while a cost of 0 yields
        // an empty string.
        EvolveButtonPriceLabel.text = string.Format("{0:###,###}", ev.EvolutionCost);

        // The evolve slot shows the target character at the base item's current level.
        EvolveSlot.CharacterId = ev.EvolutionTarget != null ? ev.EvolutionTarget.Id : 0;
        EvolveSlot.Level = target.Level;

        if (EvolveSlot != null)
        {
            ShowEvolveInformation();
        }

        // Slots are destroyed and recreated on every call, so click and long-press bindings never
        // pile up on old objects.
        Utility.DestroyChildAll(MaterialSlots);

        if (ev.EvolutionMaterialIds != null)
        {
            for (var i = 0; i < 3; ++i)
            {
                float init = -DistanceX;
                var go = NGUITools.AddChild(MaterialSlots, MaterialSlotTemplate);
                go.SetActive(true);
                Utility.SetLocalPositionX(go.transform, init + DistanceX * i);
                var acc = go.GetComponent<EvolveMaterialSlotTemplateAccessor>();

                if (i < ev.EvolutionMaterialIds.Length)
                {
                    var evolutionMaterialId = ev.EvolutionMaterialIds[i].Id;
                    var evolutionMaterialIdCount = ev.EvolutionMaterialIds[i].Count;


                    // Counts owned copies of the material character while excluding the base item.
                    // Needing 2 and owning 3 copies, one of which is the base, gives 2, which
                    // satisfies the requirement.
                    var materialIds = G.Uc.Items.Count(p => p.Key != _baseItemId && p.Value.CharacterId == evolutionMaterialId);

                    // The bound value is the material's character id, which OnMaterialItemClick
                    // reads back.
                    Utility.SetBoundParameter(acc.CharacterSlot.gameObject, evolutionMaterialId);
                    Utility.BindOnClick(acc.CharacterSlot, OnMaterialItemClick);
                    acc.CharacterSlot.BindLongPressToDetailDialog(true);

                    // The dark overlay marks a material the user does not have enough of.
                    acc.Overlay.gameObject.SetActive(materialIds < ev.EvolutionMaterialIds[i].Count);
                    acc.CharacterSlot.CharacterId = evolutionMaterialId;

                    if (materialIds >= evolutionMaterialIdCount)
                    {
                        // NGUI color tags; in the shortfall branch [-] closes the first tag so
                        // only the owned count takes the other color.
                        acc.CountLabel.text = string.Format("[296245]{0} / {1}", materialIds, evolutionMaterialIdCount);
                        acc.Glow.gameObject.SetActive(true);
                    }
                    else
                    {
                        acc.CountLabel.text = string.Format("[e2390e]{0}[-] [296245]/ {1}", materialIds, evolutionMaterialIdCount);
                    }
                }
                else
                {
                    // Unused slot positions are still created but left blank, so the row always
                    // keeps three evenly spaced slots.
                    acc.Overlay.gameObject.SetActive(false);
                    acc.CharacterSlot.Frame.SetActive(false);
                    acc.CountLabel.text = string.Empty;
                    acc.Glow.gameObject.SetActive(false);
                }
            }
        }
    }
    /// <summary>
    /// Hides all nine title and value widgets of the evolved character's description;
    /// ActiveEvolveSlotDescription below shows the same nine.
    /// </summary>
    public void ClearEvolveSlotDescription()
    {
        EvolveSlotPowerTitle.gameObject.SetActive(false);
        EvolveSlotClassTitle.gameObject.SetActive(false);
        EvolveSlotLeaderSkillTitle.gameObject.SetActive(false);
        EvolveSlotActiveSkillTitle.gameObject.SetActive(false);

        EvolveSlotPowerLabel.gameObject.SetActive(false);
        EvolveSlotClassLabel.gameObject.SetActive(false);
        EvolveSlotLeaderSkillLabel.gameObject.SetActive(false);
        EvolveSlotActiveSkillIcon.gameObject.SetActive(false);
        EvolveSlotActiveSkillLabel.gameObject.SetActive(false);
    }

    public void ActiveEvolveSlotDescription()
    {
        EvolveSlotPowerTitle.gameObject.SetActive(true);
        EvolveSlotClassTitle.gameObject.SetActive(true);
        EvolveSlotLeaderSkillTitle.gameObject.SetActive(true);
        EvolveSlotActiveSkillTitle.gameObject.SetActive(true);

        EvolveSlotPowerLabel.gameObject.SetActive(true);
        EvolveSlotClassLabel.gameObject.SetActive(true);
        EvolveSlotLeaderSkillLabel.gameObject.SetActive(true);
        EvolveSlotActiveSkillIcon.gameObject.SetActive(true);
        EvolveSlotActiveSkillLabel.gameObject.SetActive(true);
    }

    /// <summary>
    /// If the evolved character id is not found in the table, the widgets are shown but keep
    /// whatever text they last had.
    /// </summary>
    void ShowEvolveInformation()
    {
        ActiveEvolveSlotDescription();

        var target = G.Uc.GetItem(_baseItemId);
        var character = Character.Table.TryGet(EvolveSlot.CharacterId);

        if (character != null)
        {
            var leaderSkillTarget = character.GetLeaderSkillItems(target.AwakeningData);

            var setting = GameRule.Data;
            var baseAttackPower = 0;
            var power = 0;

            // Attack power is computed by building a temporary UserItem of the evolved character
            // at the base item's level (at least 1) with the same awakening data.
            baseAttackPower = setting.GetBaseAttackPower(new UserItem(Core.Utility.Clock.ServiceNow, EvolveSlot.CharacterId, 0, (short)Mathf.Max(1, target.Level), 0, 0, 0, 0, target.AwakeningData));
            // Bonus from power enhancement; with PowerLevel 3 and a factor of 10 the label ends
            // with (+30).
            power = target.PowerLevel * GameRule.Data.PowerLevelFactor;

            // A value of 1234 shows as 1,234 and 0 shows as 0, because of the trailing 0 in the
            // format.
            EvolveSlotPowerLabel.text = string.Format("{0:#,###0} (+{1:#,###0})", baseAttackPower, power);
            EvolveSlotClassLabel.text = string.Format("{0} {1}", character.Element.ToColoredLocaleString(), character.GetClassString());
            EvolveSlotClassLabel.text += Core.Utility.Nls.Format("(직업Lv.{0})", character.ShootingLevel);

            if (character.LeaderSkills != null)
            {
                EvolveSlotLeaderSkillLabel.text = string.Format("{0}", leaderSkillTarget.GetTargetEffectString(true, true, true));
            }
            else
            {
                EvolveSlotLeaderSkillLabel.text = Core.Utility.Nls.Str("없음");
            }

            if (character.ActiveSkill != null)
            {
                EvolveSlotActiveSkillIcon.gameObject.SetActive(true);
                // The label sits at x 123 beside the icon, or at 83 in the icon's place when there
                // is no active skill.
                Utility.SetLocalPositionX(EvolveSlotActiveSkillLabel.transform, 123f);

                // The icon texture loads asynchronously in a coroutine, so it may appear after the
                // text.
                StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(EvolveSlotActiveSkillIcon, string.Format("SkillIcon/{0}", character.ActiveSkill.Id), true));

                EvolveSlotActiveSkillLabel.text = string.Format("{0}", character.ActiveSkill.Name);
            }
            else
            {
                EvolveSlotActiveSkillIcon.gameObject.SetActive(false);
                Utility.SetLocalPositionX(EvolveSlotActiveSkillLabel.transform, 83f);
                EvolveSlotActiveSkillLabel.text = Core.Utility.Nls.Str("없음");
            }
        }
    }

    /// <summary>
    /// Tapping a filled base slot deselects it and restores the empty layout; tapping the empty
    /// slot is ignored.
    /// </summary>
    void OnBaseItemClick(CharacterSlot slot)
    {
        if (_baseItemId == 0)
        {
            return;
        }

        Clear();
        ShowDefault();
    }

    /// <summary>
    /// The bound parameter comes from ShowInformation and is the material's character id, which is
    /// passed to the dialog.
    /// </summary>
    void OnMaterialItemClick(GameObject go)
    {
        var itemId = Utility.GetBoundParameter<int>(go);
        MaterialInfoDialog.Show(itemId);
    }

    /// <summary>
    /// Returns item ids to spend as materials, or null after showing a dialog. Copies are picked in
    /// sort order. If a picked copy is in a team or protected, the free copies ran out, because the
    /// sort puts those last.
    /// </summary>
    public List<int> GetValidMaterialItemIds(int targetItemId)
    {
        var target = G.Uc.GetItem(_baseItemId);
        var ev = target.GetDescriptor();

        var evolutionMaterialIds = new List<int>();
        var needCounts = new List<int>();

        for (var i = 0; i < target.Character.EvolutionMaterialIds.Length; ++i)
        {
            var idAndCount = target.Character.EvolutionMaterialIds[i];
            var evolutionMaterialId = idAndCount.Id;
            // Candidates are every owned non-base item of the material character, whether or not
            // they are free to use.
            var items = G.Uc.Items.Where(p => p.Key != _baseItemId && p.Value.CharacterId == evolutionMaterialId).ToList();

            // Records how many copies exist for each entry; the shortage check below compares this
            // to the required count.
            needCounts.Add(items.Count);

            // Sort order puts non-team items first, then unprotected items, then lower level, then
            // lower experience, so the least valuable free copies are consumed first.
            items.Sort(delegate(KeyValuePair<int, UserItem> lhs, KeyValuePair<int, UserItem> rhs)
            {
                UserItem left = lhs.Value;
                UserItem right = rhs.Value;

                if (G.Uc.IsItemInTeam(lhs.Key) && !G.Uc.IsItemInTeam(rhs.Key))
                {
                    return 1;
                }

                if (!G.Uc.IsItemInTeam(lhs.Key) && G.Uc.IsItemInTeam(rhs.Key))
                {
                    return -1;
                }

                if (left.IsProtected && !right.IsProtected)
                {
                    return 1;
                }

                if (!left.IsProtected && right.IsProtected)
                {
                    return -1;
                }

                if (left.Level < right.Level)
                {
                    return -1;
                }
                if (left.Level > right.Level)
                {
                    return 1;
                }

                if (left.Exp < right.Exp)
                {
                    return -1;
                }

                if (left.Exp > right.Exp)
                {
                    return 1;
                }

                return 0;
            });

            var count = 0;
            foreach (var item in items)
            {
                // Needing 2 with one free copy and one team copy, the sorted team copy is reached
                // second, so the team message shows and null is returned.
                if (G.Uc.IsItemInTeam(item.Key))
                {
                    UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("팀에 참가중인 상태의 캐릭터는 진화재료로 사용될 수 없습니다.") + string.Format("\n({0})", item.Value.Character.Name), Core.Utility.Nls.Str("진화"));
                    return null;
                }

                if (item.Value.IsProtected)
                {
                    UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("팀에 좋아요 상태의 캐릭터는 진화재료로 사용될 수 없습니다.") + string.Format("\n({0})", item.Value.Character.Name), Core.Utility.Nls.Str("진화"));
                    return null;
                }

                evolutionMaterialIds.Add(item.Key);

                // Stops once the required count for this entry has been taken.
                if (++count == idAndCount.Count)
                {
                    break;
                }
            }
        }

        var notEnoughIds = new List<int>();
        var notEnoughMessages = new List<string>();
        // Collects every entry whose copy count is below the requirement; needing 3 and having 1
        // adds a line saying 2 more are needed.
        for (var i = 0; i < ev.EvolutionMaterials.Length; ++i)
        {
            var requiredCount = ev.EvolutionMaterialIds[i].Count;
            var needCount = needCounts[i];

            if (requiredCount > needCount)
            {
                notEnoughIds.Add(ev.EvolutionMaterialIds[i].Id);
                notEnoughMessages.Add(Core.Utility.Nls.Format("{0}개", requiredCount - needCount));
            }
        }

        if (notEnoughIds.Any())
        {
            CharacterMessageDialog.Show(new CharacterMessageDialog.Argument
            {
                WarningMessage = Core.Utility.Nls.Str("다음 진화 재료가 부족하여\n진화를 진행 할 수 없습니다."),
                Caption = Core.Utility.Nls.Str("진화"),
                CharacterIds = notEnoughIds,
                ItemMessages = notEnoughMessages,
                IsOkOnly = true
            });
            return null;
        }

        return evolutionMaterialIds;
    }

    /// <summary>
    /// Checks run in a fixed order: target exists, evolution is defined, gold is sufficient, then
    /// materials are gathered and warnings shown. After a successful gold purchase the whole
    /// handler runs again.
    /// </summary>
    public void OnEvolveButtonClick()
    {
        var target = G.Uc.GetItem(_baseItemId);
        if (target == null)
        {
            return;
        }

        var descriptor = target.GetDescriptor();
        var evolutionTarget = descriptor.EvolutionTarget;
        if (evolutionTarget == null || descriptor.EvolutionMaterials == null)
        {
            UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("진화할 대상이 없습니다"), Core.Utility.Nls.Str("진화"));
            return;
        }

        if (G.Comm != null && descriptor.EvolutionCost > G.Uc.User.Gold)
        {
            PurchaseInductionDialog.AskAndShow(EidTable.ShopProduct.Gold, (result) => { if (result) OnEvolveButtonClick(); } );
            return;
        }

        // Without a communicator, the evolution runs directly with no materials, skipping gold and
        // material checks.
        if (G.Comm == null)
        {
            StartCoroutine(ProcessEvolve(_baseItemId, new List<int>()));
            return;
        }

        var evolutionMaterialIds = GetValidMaterialItemIds(_baseItemId);
        if (evolutionMaterialIds == null)
        {
            return;
        }

        StartCoroutine(ProcessWarnEvolve(_baseItemId, evolutionMaterialIds));
    }

    /// <summary>
    /// Gives two chances to cancel before ProcessEvolve runs. First, if the power levels would
    /// exceed the cap, a yes/no question appears; a base of 5 with materials of 3 and 4 gives 12,
    /// which is over a cap of 10. Second, a confirmation appears when any material is grade 3 or
    /// higher.
    /// </summary>
    IEnumerator ProcessWarnEvolve(int targetItemId, List<int> materialItemIds)
    {
        var item = G.Uc.GetItem(targetItemId);

        // 공격력 강화 체크
        {
            int materialTotalPowerLevel = 0;
            foreach (var material in materialItemIds.Select(i => G.Uc.GetItem(i)))
            {
                materialTotalPowerLevel += material.PowerLevel;
            }

            if (item.PowerLevel + materialTotalPowerLevel > GameRule.Data.CharacterPowerLevelMax)
            {
                UiDialogHandle dlg = UiMessageBox.ShowQuestionBox(Core.Utility.Nls.Format("공격력 강화는 +{0}를 초과 할 수 없습니다.", GameRule.Data.CharacterPowerLevelMax) + "\n" + Core.Utility.Nls.Str("정말 진행 하시겠습니까?"),
                    Core.Utility.Nls.Str("경고"),
                    UiMessageBox.QuestionType.YesNo);
                // Waits for the dialog to close; any answer other than Yes stops the evolution.
                yield return StartCoroutine(dlg.WaitForHide());

                if (!object.Equals(dlg.ReturnValue, UiMessageBox.QuestionResult.Yes)) yield break;
            }
        }

        // 경고 체크
        var itemIds = item.Character.EvolutionMaterialIds
            .Select(materialIdAndCount => materialItemIds.First(p => G.Uc.GetItem(p).CharacterId == materialIdAndCount.Id));
            
        var warningItemIds = itemIds.Where(i => G.Uc.GetItem(i).GetDescriptor().Grade >= 3).ToList();

        // The grade warning is skipped while a tutorial sequence is running, meaning a nonzero id.
        if (warningItemIds.Any() && (int)(G.MainContext.TutorialSequenceId) == 0)
        {
            CharacterMessageDialog.Show(new CharacterMessageDialog.Argument
            {
                WarningMessage = Core.Utility.Nls.Str("진화재료로 사용되는 캐릭터는 사라집니다."),
                Message = Core.Utility.Nls.Str("진화 재료 캐릭터에 3성 이상의 캐릭터가 포함되어 있습니다.") + "\n" + Core.Utility.Nls.Str("정말 진화하시겠습니까?"),
                Caption = Core.Utility.Nls.Str("진화 경고"),
                ItemIds = warningItemIds
            }, (result) =>
            {
                // Only Ok continues; closing the dialog any other way drops the evolution.
                if (result != UiMessageBox.QuestionResult.Ok) return;
                StartCoroutine(ProcessEvolve(targetItemId, materialItemIds));
            });
            
            yield break;
        }


        StartCoroutine(ProcessEvolve(targetItemId, materialItemIds));
    }

    IEnumerator ProcessEvolve(int targetItemId, List<int> materialItemIds)
    {
        // The character id and level are read before the request, so the cut scene shows the
        // pre-evolution character even after the server changes the item.
        var targetItem = G.Uc.Items[targetItemId];
        var characterId = targetItem.CharacterId;

        if (G.Comm != null)
        {
            G.ClearNewlyAddedItemList();
            G.ClearNewlyCollectedCardList();

            var call = new Communicator.Call(new PqEvolveItem
            {
                TargetItemId = targetItemId,
                MaterialItemIds = materialItemIds
            });

            yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

            // A negative reply code ends the coroutine without the cut scene or the page reset.
            if (call.Reply.Code < 0)
            {
                yield break;
            }
        }

        yield return StartCoroutine(G.CutSceneManager.ProcessPlayCutScene(new CutSceneArgument { Id = "Evolve", Data = new CutSceneEvolve.Argument
        { 
            CharacterId = characterId, 
            CharacterLevel = targetItem.Level, 
            PowerLevel = EvolveSlot.PowerLevel,
            AwakeningData = targetItem.AwakeningData }}));

        G.ActivityLogger.LogEvent("Character", "Evolve", null, characterId);

        // Resets the selection after the cut scene, so the page returns to its empty layout.
        Clear();
        ShowDefault();

        G.UiNoticeManager.ShowNotice();

        // The review prompt runs on the active scene object's coroutine rather than this page's.
        yield return G.ActiveSceneObject.StartCoroutine(TutorialTutor_Main.ProcessAppReviewByEvolution(targetItem));
    }

    /// <summary>
    /// Public entry that applies the same checks as an inventory tap.
    /// </summary>
    public void SelectItem(int evolvedItemId)
    {
        OnItemSelected(evolvedItemId);
    }
}
