/*
 * Drives the team-editing page of the character screen. Four member slots, built from a template,
 * sit above an inventory list. The player assigns a character either by picking a slot and then an
 * item, or by picking an item and then a slot. The selection lives in _currentSlotIdx and
 * _currentItemId, where −1 means nothing is selected, together with _currentTeamId, and every
 * refresh reads G.Uc.Teams at that id. Edits go through ProcessTeamSetting, and the page's display
 * flags and sort order depend on which slot is selected.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Data;
using GameCommon;
using GameCommon.Data;
using static GameCommon.Data.GameRule;
using GameCommon.Model;
using GameCommon.Utility;
using Core.Utility;


public class MainScene_Character_Team : TabPage
{
    public TabController TeamTabController;
    public UIInput NameInput;
    public UILabel TitleLabel;
    public LeaderSkillInfo LeaderSkillInfo;
    public GameObject Members;
    public GameObject MemberTemplate;
    public UILabel TeamPowerLabel;
    public UILabel TeamPowerLabelShadow;
    public GameObject LeaderTip;
    public GameObject LeaderSkillTip;
    public GameObject InventoryTip;
    public GameObject SlotClickTip;
    public GameObject InventoryLeaderEffectTip;

    public Inventory Inventory;
    public SoulStoneInventory SoulStoneInventory;
    public UIButton ResetButton;
    public GameObject TagMainTeam;
    public UIButton SetMainTeamButton;    
    public CharacterTeamTabButtons TeamTabButtons;
    public CharacterTeamTeamModeAccessor TeamModeAccessor;

    /// <summary>
    /// Normal or Endless. Decides how a tab number maps to a team id in OnTabChanged and whether
    /// the main-team tag is shown.
    /// </summary>
    private UserTeamType _teamType;
    /// <summary>
    /// True while a ProcessTeamSetting coroutine runs. OnSlotClick, OnItemSelected, SetTeamMember,
    /// OnNameInputSubmit and OnResetButtonClick all return early while it is set.
    /// </summary>
    private bool _isTeamSettingProcessing;
    
    /// <summary>
    /// Filled by BuildMemberSlots with four accessors. Index i matches team member position i, and
    /// index 0 is the leader.
    /// </summary>
    private List<TeamMemberSlotAccessor> _slots = new List<TeamMemberSlotAccessor>();

    /// <summary>
    /// Key into G.Uc.Teams for the team on screen. It is set from the selected tab in OnTabChanged.
    /// </summary>
    private byte _currentTeamId = 0;
    /// <summary>
    /// Selected member slot, 0 to 3, or −1 for none. Clicking the selected slot again in
    /// OnSlotClick sets it back to −1.
    /// </summary>
    private int _currentSlotIdx = -1;
    /// <summary>
    /// Item picked before any slot through TeamAdd, or −1. While it is set, every slot not already
    /// holding that item is highlighted as a target.
    /// </summary>
    private int _currentItemId = -1;

    /// <summary>
    /// Power each character would have in the selected member slot, as rebuilt by
    /// TeamAttackPowerHelper.GetAttackPowers. Both comparisons and OnItemShown read it.
    /// </summary>
    private Dictionary<UserItem, int> _attackPowerCache = new Dictionary<UserItem, int>();

    /// <summary>
    /// Sets the inventory object inactive and then active again, so its components' Unity enable
    /// handlers run anew. The drop-down handler added here is removed again in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        G.EventSystem.RegisterListener<UserItemChangeEvent>(OnUserItemChange);
        Inventory.gameObject.SetActive(false);
        Inventory.gameObject.SetActive(true);
        Inventory.IsSortInfoVisible = true;
        Inventory.SortDropDown.ValueChanged += OnSortDropDownValueChanged;
        G.EventSystem.RegisterListener<UserTeamChangeEvent>(OnUserTeamChanged);
    }

    /// <summary>
    /// Undoes OnEnable: clears the comparison and sort info this page set, detaches the drop-down
    /// handler, and drops every event listener registered for this object.
    /// </summary>
    private void OnDisable()
    {
        Inventory.SortComparison = null;
        Inventory.IsSortInfoVisible = false;
        Inventory.SortDropDown.ValueChanged -= OnSortDropDownValueChanged;
        G.EventSystem.UnregisterListenerAll(this);
    }

    #region TabPage implementation
    
    /// <summary>
    /// Builds the four slots and subscribes OnTabChanged, so that selecting a tab switches the team
    /// being edited.
    /// </summary>
    public override void OnPageLoad()
    {
        BuildMemberSlots();
        TeamTabController.TabChanged += OnTabChanged;
    }
    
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

        // The selection is cleared on each show, so no slot or item stays picked from an earlier
        // visit.
        _currentItemId = -1;
        _currentSlotIdx = -1;

        // The inventory calls OnItemSelected when an item is picked and OnItemShown for each item
        // it draws.
        Inventory.Bind(OnItemSelected, OnItemShown, removeVisible: true);
        // Sort value 70 is what RefreshSort turns into the leader-effect attack power comparison
        // once a member slot is selected.
        Inventory.SortDropDown.SetValue(70, "InventorySortValue_Team");

        if (!GameRule.Data.EnableEndless) // 끝판요왕 사용중지
        {
            TeamModeAccessor.TeamChangeButton.gameObject.SetActive(false);
            SetNormalTeamMode();
        }
        else
        {
            // When CheckEnterableOrSetToolTip returns false, the mode switch button is disabled
            // and the normal teams are shown.
            if (!TeamModeAccessor.UnlockToolTip.CheckEnterableOrSetToolTip(GameRule.Data.CanUserPlayEndless, GameRule.Data.EndlessRequiredStageId))
            {
                UiUtility.SetButtonEnable(TeamModeAccessor.TeamChangeButton.gameObject, false);
                SetNormalTeamMode();
            }
            else
            {
                UiUtility.SetButtonEnable(TeamModeAccessor.TeamChangeButton.gameObject, true);

                // The mode follows the kind of team in G.MainContext.TeamId. If that id is neither
                // kind, _teamType keeps its previous value.
                if (GameRule.Data.IsEndlessTeam(G.MainContext.TeamId))
                {
                    SetEndlessTeamMode();
                }
                else if (GameRule.Data.IsNormalTeam(G.MainContext.TeamId))
                {
                    SetNormalTeamMode();
                }     
            }
        }

        // Only the first GetTeamMaxCount tab buttons are active. For example, a maximum of 3
        // leaves buttons 0 to 2 visible.
        for (int i = 0; i < TeamTabController.TabButtons.Length; i++)
        {
            TeamTabController.TabButtons[i].SetActive(i < G.Uc.User.GetTeamMaxCount());   
        }
        TeamTabController.NotifyShow();

        // Team numbers start at 1 and tab indices at 0, so team number 2 selects tab 1. SelectTab
        // is skipped when that tab is already current.
        int tabIndex = GameRule.Data.GetTeamNumber(G.MainContext.TeamId) - 1;
        if (tabIndex != TeamTabController.CurrentTabIndex)
        {
            TeamTabController.SelectTab(tabIndex);
        }
        // reset 버튼 처리
        if (!GameRule.Data.CanUserTeamRemove(G.Uc.User))
        {
            UiUtility.SetButtonEnable(ResetButton.gameObject, false);
        }

        // Each tip is shown until its button is pressed once. The PlayerPrefs flag then keeps it
        // hidden on later shows.
        if (PlayerPrefs.GetInt("IsInventoryTipShown", 0) == 0)
        {
            InventoryTip.SetActive(true);
            InventoryTip.GetComponentInChildren<UIButton>().BindOnClick(_ =>
            {
                InventoryTip.SetActive(false);
                PlayerPrefs.SetInt("IsInventoryTipShown", 1);
                PlayerPrefs.Save();
            });
        }

        // The slot-click tip itself is opened by OnMemberSlotChanged when a slot is selected; only
        // its close button is wired here. Closing it brings back the inventory tip if that tip has
        // not yet been dismissed.
        if (PlayerPrefs.GetInt("IsSlotClickTipShown", 0) == 0)
        {
            SlotClickTip.GetComponentsInChildren<UIButton>(true)[0].BindOnClick(_ =>
            {
                SlotClickTip.SetActive(false);
                PlayerPrefs.SetInt("IsSlotClickTipShown", 1);
                PlayerPrefs.Save();                

                if (PlayerPrefs.GetInt("IsInventoryTipShown", 0) == 0)
                {
                    InventoryTip.SetActive(true);
                }
            });
        }

        if (PlayerPrefs.GetInt("IsInventoryLeaderEffectTipShown", 0) == 0)
        {
            InventoryLeaderEffectTip.GetComponentsInChildren<UIButton>(true).First().BindOnClick(_ =>
            {
                InventoryLeaderEffectTip.SetActive(false);
                PlayerPrefs.SetInt("IsInventoryLeaderEffectTipShown", 1);
                PlayerPrefs.Save();                
            });
        }
        // The leader-effect tip starts hidden on every show. OnMemberSlotChanged and
        // OnItemSelected open it while the leader slot is selected.
        InventoryLeaderEffectTip.SetActive(false);

        // RefreshTeam draws the team and resets the highlights, RefreshMainTeam places the
        // main-team tag, and ShowItems redraws the list through the binding above.
        RefreshTeam();
        RefreshMainTeam();
        Inventory.ShowItems();
    }

    public override void OnPageShowDone()
    {
        TeamTabController.NotifyShowDone();
    }

    public override void OnPageHide(bool onDestroy)
    {
        TeamTabController.NotifyHide(onDestroy);
    }

    #endregion

    /// <summary>
    /// Returns −1 when no slot is selected.
    /// </summary>
    public int GetSelectedSlotIndex()
    {
        return _currentSlotIdx;
    }

    /// <summary>
    /// Index 0 is the leader slot. Indices 0 to 3 are valid once BuildMemberSlots has run.
    /// </summary>
    public CharacterSlot GetTeamCharacterSlot(int index)
    {
        return _slots[index].CharacterSlot;
    }

    /// <summary>
    /// Creates four slot objects from MemberTemplate under Members, 120 units apart starting at x =
    /// −225 (so at −225, −105, 15 and 135). It also wires their click and long-press handlers.
    /// Existing children are destroyed first, so a repeated call does not stack slots.
    /// </summary>
    private void BuildMemberSlots()
    {
        Utility.DestroyChildAll(Members);
        _slots.Clear();

        for (int i = 0; i < 4; ++i)
        {
            var go = NGUITools.AddChild(Members, MemberTemplate);
            go.transform.SetLocalPositionX(-225 + i * 120);
            go.transform.localScale = new Vector3(0.88f, 0.88f, 0.88f);
            go.SetActive(true);
            var slotAccessor = go.GetComponent<TeamMemberSlotAccessor>();
            slotAccessor.CharacterSlot.Clicked = OnSlotClick;
            slotAccessor.CharacterSlot.BindLongPressToDetailDialog(signalFullInfo: true);
            _slots.Add(slotAccessor);
        }
    }

    /// <summary>
    /// Starts the item-first flow. The item is remembered and any slot selection is dropped.
    /// OnMemberSlotChanged then highlights the slots, and the next OnSlotClick places the item
    /// through SetTeamMember.
    /// </summary>
    public void TeamAdd(int id)
    {
        _currentItemId = id;
        _currentSlotIdx = -1;
        OnMemberSlotChanged();
    }

    /// <returns>성공시 <c>true</c>, 실패시 <c>false</c>.</returns>
    public bool TeamRemove(int id)
    {
        // Empties the slot holding id in the current team. The main team's leader cannot be
        // removed, and an id not in the team is refused with a message; both cases return false.
        var srcTeam = G.Uc.Teams[_currentTeamId];

        if (_currentTeamId == G.Uc.User.MainTeamId && id == srcTeam.Member0)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("대표팀의 리더는 팀 해제 할 수 없습니다."), Nls.Str("대표팀설정"));
            return false;
        }

        if (!srcTeam.Members.Contains(id))
        {
            UiMessageBox.ShowMessageBox(Nls.Str("해당 캐릭터가 현재 팀에 소속\n") + Nls.Str("되어있지 않습니다."), Nls.Str("팀관리"));
            return false;
        }

        // MembersSet returns the changed team, which replaces the stored entry below. Only the
        // first matching slot, checked from 0 to 3, is cleared.
        var newSrcTeam = srcTeam;

        if (srcTeam.Member0 == id)
            newSrcTeam = newSrcTeam.MembersSet(0, 0);

        else if (srcTeam.Member1 == id)
            newSrcTeam = newSrcTeam.MembersSet(1, 0);

        else if (srcTeam.Member2 == id)
            newSrcTeam = newSrcTeam.MembersSet(2, 0);

        else if (srcTeam.Member3 == id)
            newSrcTeam = newSrcTeam.MembersSet(3, 0);

        // G.Uc.Teams is updated and redrawn at once, before the ProcessTeamSetting coroutine
        // completes.
        G.Uc.Teams[_currentTeamId] = newSrcTeam;
        RefreshTeam();

        Inventory.RefreshItemAll();

        StartCoroutine(ProcessTeamSetting(_currentTeamId, G.Uc.Teams[_currentTeamId].Name, newSrcTeam.Members));

        return true;
    }

    /// <summary>
    /// Animates each highlighted slot using RealTime.time rather than game time. The marker bobs
    /// between y = 118 and 135 in a one-second up-down cycle. The cursor border scale swings
    /// between 1 and 1.07 over two seconds.
    /// </summary>
    protected void Update()
    {
        foreach (var slot in _slots)
        {
            if (!slot.TeamSelectHighlight.activeSelf) continue;

            var t = Mathf.PingPong(2.0f * RealTime.time, 1f);
            slot.TeamSelectHighlight.transform.SetLocalPositionY(Mathf.SmoothStep(118f, 135f, t));

            var scale = 1 + Mathf.PingPong(0.07f * RealTime.time, 0.07f);
            slot.SlotCursor.Border.transform.localScale = new Vector3(scale, scale);
        }
    }

    /// <summary>
    /// Redraws the four slots, the leader skill panel, the team name and the total power from
    /// G.Uc.Teams[_currentTeamId]. GetAttackPowerItems receives the leader's skill items and the
    /// member items and returns one entry per slot. A slot whose AttackPower differs from
    /// BaseAttackPower is marked as receiving the leader effect.
    /// </summary>
    private void RefreshTeam()
    {
        var srcTeam = G.Uc.Teams[_currentTeamId];

        // Member id 0 means an empty slot, so an empty leader slot yields an empty skill array
        // instead of an item lookup.
        var leaderSkillItems = srcTeam.Member0 != 0 ? G.Uc.GetItem(srcTeam.Member0).LeaderSkillItems : new LeaderSkillItem[0];

        var teamItems = srcTeam.Members.Select((id) => G.Uc.GetItem(id)).ToArray();
        var attackPowerItems = GameRule.Data.GetAttackPowerItems(leaderSkillItems, teamItems);

        // The leader hint is visible only while the leader slot is empty.
        LeaderTip.SetActive(srcTeam.Member0 == 0);

        for (var slotIdx = 0; slotIdx < 4; ++slotIdx)
        {
            var charId = srcTeam.Members[slotIdx];
            var charItem = G.Uc.GetItem(charId);
            var descriptor = charItem != null ? charItem.GetDescriptor() : null;

            if (charItem != null)
            {
                _slots[slotIdx].CharacterSlot.Set(charItem, charId);
                _slots[slotIdx].CharacterSlot.Frame.SetActive(true);
                // Active skill id 0 clears the icon. Any other id builds the sprite name; for
                // example, id 12 gives SkillIconSmall_12.
                _slots[slotIdx].ActiveSkillIcon.spriteName = descriptor.ActiveSkillId != 0 ?
                    string.Format("SkillIconSmall_{0}", descriptor.ActiveSkillId) : string.Empty;

                var attackPowerItem = attackPowerItems[slotIdx];

                if (attackPowerItem.AttackPower != attackPowerItem.BaseAttackPower)
                {
                    _slots[slotIdx].LeaderEffect.color = new Color(0.8f, 0.54f, 1f);
                    _slots[slotIdx].LeaderEffect_Label.text = Nls.Str("리더효과 적용");
                }
                else
                {
                    _slots[slotIdx].LeaderEffect.color = new Color(1f, 1f, 1f, 0.92f);
                    _slots[slotIdx].LeaderEffect_Label.text = Nls.Str("리더효과 미적용");
                }

                _slots[slotIdx].LeaderEffect.gameObject.SetActive(true);
            }
            else
            {
                _slots[slotIdx].CharacterSlot.Clear();
                _slots[slotIdx].CharacterSlot.Frame.SetActive(false);
                _slots[slotIdx].ActiveSkillIcon.spriteName = string.Empty;

                _slots[slotIdx].LeaderEffect.gameObject.SetActive(false);
            }

            // Slot 0 is labelled as the leader and the other slots by their number.
            // OnMemberSlotChanged, called at the end, rewrites these labels with selection colour
            // tags.
            _slots[slotIdx].EmptyLabel.text = slotIdx == 0 ? Nls.Str("리더") : (_slots[slotIdx].EmptyLabel.text = Nls.Format("팀원{0}", slotIdx));

            if (slotIdx == 0)
            {
                LeaderSkillInfo.SetLeaderSkillItems(leaderSkillItems);
            }
        }

        NameInput.value = srcTeam.Name;
        var teamPower = GameRule.Data.GetTeamAttackPower(attackPowerItems);
        // The {0:#,###0} format groups thousands and still prints 0 for zero. For example, 1234567
        // becomes 1,234,567, using the current culture's separator.
        TeamPowerLabel.text = TeamPowerLabelShadow.text = string.Format("{0:#,###0}", teamPower);

        OnMemberSlotChanged();
    }

    /// <summary>
    /// In normal mode, the tag moves to x = −122 + 79 × MainTeamId; for example, MainTeamId 2 gives
    /// 36. The set-main button is hidden when the current team is already the main team or is an
    /// endless team.
    /// </summary>
    private void RefreshMainTeam()
    {
        if (_teamType == UserTeamType.Normal)
        {
            var x = -122.0f + G.Uc.User.MainTeamId * 79.0f;

            TagMainTeam.gameObject.SetActive(true);
            TagMainTeam.transform.SetLocalPositionX(x);
        }
        else
        {
            TagMainTeam.gameObject.SetActive(false);   // 그랑프리팀에서 대표팀 태그 비활성화.
        }

        if (_currentTeamId == G.Uc.User.MainTeamId || GameRule.Data.IsEndlessTeam(_currentTeamId))
        {
            SetMainTeamButton.gameObject.SetActive(false);
        }
        else
        {
            SetMainTeamButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Applies the selection state to the slots, giving the selected slot's label a different
    /// colour tag from the others. With an item picked first, every slot not holding it is
    /// highlighted as a target. Otherwise only the selected slot's cursor is highlighted. The
    /// method also swaps the slot and inventory tips, sets whether removal is offered, and shows
    /// the leader-skill tip.
    /// </summary>
    private void OnMemberSlotChanged()
    {
        for (int i = 0; i < 4; ++i)
        {
            _slots[i].EmptyLabel.text = (i == _currentSlotIdx ? "[ffffff]" : "[563b2b]") +
                                        (i == 0 ? Nls.Str("리더") : Nls.Format("팀원{0}", i)) + "[-]";
        }
        if (_currentItemId != -1)
        {
            var srcTeam = G.Uc.Teams[_currentTeamId];

            for (int i = 0; i < srcTeam.Members.Length; i++)
            {
                if (srcTeam.Members[i] != _currentItemId)
                {
                    _slots[i].TeamSelectHighlight.SetActive(true);
                    _slots[i].SlotCursor.Highlight = true;
                    _slots[i].SlotCursor.Refresh();
                }
                else
                {
                    _slots[i].TeamSelectHighlight.SetActive(false);
                    _slots[i].SlotCursor.Highlight = false;
                    _slots[i].SlotCursor.Refresh();
                }
            }
        }
        else
        {
            var srcTeam = G.Uc.Teams[_currentTeamId];

            for (int i = 0; i < srcTeam.Members.Length; i++)
            {
                if (_currentSlotIdx != i)
                {
                    _slots[i].TeamSelectHighlight.SetActive(false);
                    _slots[i].SlotCursor.Highlight = false;
                    _slots[i].SlotCursor.Refresh();
                }
                else
                {
                    _slots[i].SlotCursor.Highlight = true;
                    _slots[i].SlotCursor.Refresh();
                }
            }
        }

        if (_currentSlotIdx != -1)
        {
            if (PlayerPrefs.GetInt("IsSlotClickTipShown", 0) == 0)
            {
                SlotClickTip.SetActive(true);

                if (PlayerPrefs.GetInt("IsInventoryTipShown", 0) == 0)
                {
                    InventoryTip.SetActive(false);
                }
            }

            // Removal is offered only when the selected slot holds a character and
            // CanUserTeamRemove allows it.
            int memberId = G.Uc.Teams[_currentTeamId].Members[_currentSlotIdx];
            Inventory.RemoveEnable = memberId != 0 && GameRule.Data.CanUserTeamRemove(G.Uc.User);
        }
        else
        {
            if (PlayerPrefs.GetInt("IsSlotClickTipShown", 0) == 0)
            {
                SlotClickTip.SetActive(false);

                if (PlayerPrefs.GetInt("IsInventoryTipShown", 0) == 0)
                {
                    InventoryTip.SetActive(true);
                }
            }

            Inventory.RemoveEnable = false; 
        }

        int leaderCharId = G.Uc.Teams[_currentTeamId].Member0;
        // A LeaderSkills value of null marks a character with no leader effect. SetTeamMember uses
        // the same test to show its warning dialog.
        LeaderSkillTip.SetActive(leaderCharId != 0 && G.Uc.Items[leaderCharId].Character.LeaderSkills == null);

        if (PlayerPrefs.GetInt("IsInventoryLeaderEffectTipShown", 0) == 0
            && _currentSlotIdx == 0)
        {
            InventoryLeaderEffectTip.SetActive(true);
        }
    } 

    /// <summary>
    /// Toggles between normal and endless teams. Each Set method returns early if its mode is
    /// already active.
    /// </summary>
    public void OnTeamModeChangeButtonClicked()
    {
        if (_teamType == UserTeamType.Normal)
        {
            SetEndlessTeamMode();
        }
        else
        {
            SetNormalTeamMode();
        }
    }

    /// <summary>
    /// Switches _teamType, the title and the switch button's label and colours, then moves to the
    /// tab of G.MainContext.NormalTeamId. If that tab is already current, OnTabChanged is called
    /// directly, so the tab is reloaded through the new mode's team id mapping.
    /// </summary>
    private void SetNormalTeamMode()
    {
        if (_teamType == UserTeamType.Normal)
        {
            return;
        }

        _teamType = UserTeamType.Normal;
        TeamTabButtons.SetTeamType(_teamType);

        TitleLabel.text = Nls.Str("일반팀 설정");

        TeamModeAccessor.TeamChangeButton_Label.text = Nls.Str("그랑프리팀");
        TeamModeAccessor.TeamChangeButton.defaultColor = new Color(0.33f, 0.89f, 1f);
        TeamModeAccessor.TeamChangeButton.hover = new Color(0.48f, 1f, 1f);
        TeamModeAccessor.TeamChangeButton.pressed = new Color(0.48f, 1f, 1f);

        int currentTabIndex = TeamTabController.CurrentTabIndex;
        int mainTeamTabIndex = G.MainContext.NormalTeamId - 1;
        if (currentTabIndex != mainTeamTabIndex)
        {
            TeamTabController.SelectTab(mainTeamTabIndex);
        }
        else
        {
            OnTabChanged(mainTeamTabIndex);
        }
    }

    /// <summary>
    /// Mirror of SetNormalTeamMode for endless teams. The default tab comes from
    /// G.MainContext.EndlessTeamId through GetTeamNumber.
    /// </summary>
    private void SetEndlessTeamMode()
    {
        if (_teamType == UserTeamType.Endless)
        {
            return;
        }

        _teamType = UserTeamType.Endless;
        TeamTabButtons.SetTeamType(_teamType);
        TitleLabel.text = Nls.Str("그랑프리팀 설정");

        TeamModeAccessor.TeamChangeButton_Label.text = Nls.Str("일반팀");
        TeamModeAccessor.TeamChangeButton.defaultColor = new Color(0.47f, 1f, 0.33f);
        TeamModeAccessor.TeamChangeButton.hover = new Color(0.62f, 1f, 0.48f);
        TeamModeAccessor.TeamChangeButton.pressed = new Color(0.62f, 1f, 0.48f);

        int defaultTabIndex = GameRule.Data.GetTeamNumber(G.MainContext.EndlessTeamId) - 1;
        int currentTabIndex = TeamTabController.CurrentTabIndex;
        if (currentTabIndex != defaultTabIndex)
        {
            TeamTabController.SelectTab(defaultTabIndex);
        }
        else
        {
            OnTabChanged(defaultTabIndex);
        }
    }

    /// <summary>
    /// Maps the current mode and the tab number (tab index + 1) to a team id through GetTeamId. If
    /// that team is already shown, nothing happens. Otherwise the slot selection is cleared, the
    /// team and tag are redrawn, and the inventory is rebuilt with no custom comparison.
    /// </summary>
    private void OnTabChanged(int tabIndex)
    {
        var teamId = GameRule.Data.GetTeamId(_teamType, (byte)(tabIndex + 1));
        if (_currentTeamId == teamId)
        {
            return;
        }

        _currentTeamId = teamId;
        _currentSlotIdx = -1;

        RefreshTeam();
        RefreshMainTeam();
        
        Inventory.RefreshItemAll();
        Inventory.SortComparison = null;
        Inventory.ShowItems();
    }

    /// <summary>
    /// Handles UserTeamChangeEvent. It clears both selections and redraws the current team and the
    /// inventory.
    /// </summary>
    private void OnUserTeamChanged()
    {
        _currentItemId = -1;
        _currentSlotIdx = -1;
        
        RefreshTeam();
        
        Inventory.RefreshItemAll();
        Inventory.SortComparison = null;
        Inventory.ShowItems();
    }

    /// <summary>
    /// Handles UserItemChangeEvent. For a selected member slot other than the leader, it rebuilds
    /// the power cache so the values match the changed items.
    /// </summary>
    private void OnUserItemChange()
    {
        if (_currentSlotIdx > 0)
        {
            _attackPowerCache = TeamAttackPowerHelper.GetAttackPowers(G.Uc.Items.Values, _currentTeamId, _currentSlotIdx);
        }
    }

    /// <summary>
    /// With an item picked first, all highlights are cleared and the clicked slot receives the item
    /// through SetTeamMember. Otherwise, clicking the selected slot again deselects it, so clicking
    /// slot 2 twice leaves −1. Clicking a different slot selects it and rebuilds the power cache
    /// for it. The sort is refreshed afterwards because it depends on the slot.
    /// </summary>
    private void OnSlotClick(CharacterSlot slot)
    {
        if (_isTeamSettingProcessing)
        {
            return;
        }

        var lastSlot = _currentSlotIdx;
        _currentSlotIdx = _slots.FindIndex((a) => a.CharacterSlot == slot);
        if (_currentItemId != -1)
        {
            foreach (var accessor in _slots)
            {
                accessor.TeamSelectHighlight.SetActive(false);
                accessor.SlotCursor.Highlight = false;
            }

            SetTeamMember(_currentItemId);
        }
        else
        {
            if (_currentSlotIdx == lastSlot)
                _currentSlotIdx = -1;
            else _attackPowerCache = TeamAttackPowerHelper.GetAttackPowers(G.Uc.Items.Values, _currentTeamId, _currentSlotIdx);

            OnMemberSlotChanged();
            Inventory.RefreshItemAll();   
        }

        RefreshSort();
    }

    private void OnSortDropDownValueChanged(int value)
    {
        RefreshSort();
    }

    /// <summary>
    /// Chooses the inventory comparison from the drop-down value and the slot. With a member slot
    /// other than the leader selected, value 70 uses GetLeaderSkillAttackPowerComparison and value
    /// 80 uses GetLeaderSkillApplyComparison. Every other case clears the comparison.
    /// </summary>
    private void RefreshSort()
    {
        if (Inventory.SortDropDown.Value == 70)
        {
            if (_currentSlotIdx > 0)
            {
                Inventory.SortComparison = GetLeaderSkillAttackPowerComparison();
            }
            else if (_currentSlotIdx == 0)
            {
                Inventory.SortComparison = null;
            }
            else
            {
                Inventory.SortComparison = null;
            }
        }
        else if (Inventory.SortDropDown.Value == 80)
        {
            if (_currentSlotIdx > 0)
            {
                Inventory.SortComparison = GetLeaderSkillApplyComparison();
            }
            else
            {
                Inventory.SortComparison = null;
            }
        }
        else
        {
            Inventory.SortComparison = null;
        }

        Inventory.ShowItems();
    }

    /// <summary>
    /// Sorts in descending order because it returns y minus x. For example, x at 900 and y at 700
    /// gives −200, so x comes first. When CheckParameter returns false, its own value decides the
    /// pair. Materials are compared by base attack power and all other items by the cache, which
    /// must hold both items or the indexer throws.
    /// </summary>
    public System.Comparison<int> GetLeaderSkillAttackPowerComparison()
    {
        return (int x, int y) =>
        {
            int value;
            if (!Data.ItemSort.CheckParameter(x, y, out value))
            {
                return value;
            }

            UserItem itemX = G.Uc.Items[x];
            UserItem itemY = G.Uc.Items[y];

            if (itemX.Character.IsMaterial || itemY.Character.IsMaterial)
            {
                return GameRule.Data.GetBaseAttackPower(itemY) - GameRule.Data.GetBaseAttackPower(itemX);
            }
            else
            {
                return _attackPowerCache[itemY] - _attackPowerCache[itemX];
            }
        };
    }

    /// <summary>
    /// After CheckParameter and Compare_Base_Protected, items whose cached power exceeds their base
    /// power come before items whose power does not. Two items in the same group compare as 0.
    /// </summary>
    public System.Comparison<int> GetLeaderSkillApplyComparison()
    {
        return (int x, int y) =>
        {
            int value;
            if (!Data.ItemSort.CheckParameter(x, y, out value))
            {
                return value;
            }
                    
            value = Data.ItemSort.Compare_Base_Protected(x, y);
            if (value != 0)
            {
                return value;
            }

            bool isApplyX = _attackPowerCache[G.Uc.Items[x]] > GameRule.Data.GetBaseAttackPower(G.Uc.Items[x]);
            bool isApplyY = _attackPowerCache[G.Uc.Items[y]] > GameRule.Data.GetBaseAttackPower(G.Uc.Items[y]);

            if (isApplyX == isApplyY)
            {
                return 0;
            }

            if (isApplyX)
            {
                return -1;
            }

            return 1;
        };
    }

    /// <summary>
    /// Item id 0 is the remove entry and clears the selected slot's member. Materials are ignored.
    /// With no slot selected, the item's detail dialog opens instead. Picking the character already
    /// in the selected slot empties that slot, unless it is the main team's leader; any other
    /// character is placed through SetTeamMember.
    /// </summary>
    private void OnItemSelected(int itemId)
    {
        if (_isTeamSettingProcessing)
        {
            return;
        }

        if (itemId == 0) // 캐릭터 해제
        {
            // The slot is deselected only when TeamRemove reports success.
            if (TeamRemove(G.Uc.Teams[_currentTeamId].Members[_currentSlotIdx]))
            {
                _currentSlotIdx = -1;
            }

            return;
        }

        if (G.Uc.Items[itemId].Character.IsMaterial)
        {
            return;
        }

        if (_currentSlotIdx == -1)
        {
            var result = G.UiManager.ShowModalRoot<CharacterDetailDialog>();
            if (result != null)
            {
                ((CharacterDetailDialog)result.Dialog).SetItem(G.Uc.GetItem(itemId), itemId);
            }

            return;
        }

        var teamInfo = G.Uc.Teams[_currentTeamId];

        // MembersIndexOf gives the slot already holding the item. A match with the selected slot
        // makes this pick a removal.
        var srcSlot = teamInfo.MembersIndexOf(itemId);
        
        if (srcSlot == _currentSlotIdx)
        {
            // 동일 슬롯에 동일 캐릭터 설정시 해제시킴.
            if (_currentTeamId == G.Uc.User.MainTeamId && _currentSlotIdx == 0)
            {
                UiMessageBox.ShowMessageBox(Nls.Str("대표팀의 리더는 팀 해제 할 수 없습니다."), Nls.Str("대표팀설정"));
                return;
            }

            var newMembers = G.Uc.Teams[_currentTeamId].Members;
            newMembers[srcSlot] = 0;

            StartCoroutine(ProcessTeamSetting(_currentTeamId, G.Uc.Teams[_currentTeamId].Name, newMembers));
        }
        else
        {
            SetTeamMember(itemId);
        }

        if (PlayerPrefs.GetInt("IsInventoryLeaderEffectTipShown", 0) == 0
            && G.Uc.Teams[_currentTeamId].Member0 != 0
            && _currentSlotIdx == 0)
        {
            InventoryLeaderEffectTip.SetActive(true);
        }
    }

    /// <summary>
    /// Places itemId into the selected slot. For the leader slot, a character without leader skills
    /// first opens a confirmation dialog; on Ok, the method calls itself with leaderCheck false to
    /// skip that check. The item is cleared from any other slot first, so moving a member from slot
    /// 3 to slot 1 leaves slot 3 empty. Both selections are then reset and the member array is sent
    /// through ProcessTeamSetting.
    /// </summary>
    private void SetTeamMember(int itemId, bool leaderCheck = true)
    {
        if (_isTeamSettingProcessing)
        {
            return;
        }
        var srcMembers = G.Uc.Teams[_currentTeamId].Members;

        if (_currentSlotIdx == 0 && G.Uc.Items[itemId].Character.LeaderSkills == null && leaderCheck)
        {
          var argument = new CharacterMessageDialog.Argument
            {
                WarningMessage = Nls.Str("리더 효과가 없는 캐릭터입니다."),
                Message = Nls.Str("이 캐릭터를 리더로 세울 경우 팀 공격력이 낮아집니다."),
                Caption = Nls.Str("팀 배치"),
                ItemIds =new List<int>() { itemId }  
            };            
            CharacterMessageDialog.Show(argument, result =>
            {
                if (result == UiMessageBox.QuestionResult.Ok)
                {
                    SetTeamMember(itemId, false);
                }                
            });
                        
            return;
        }

        for (int i = 0; i < srcMembers.Length; ++i)
        {
            if (srcMembers[i] == itemId)
                srcMembers[i] = 0; // 다른 슬롯에 베치되어 있던 것은 제거.
        }
        srcMembers[_currentSlotIdx] = itemId;
        _currentSlotIdx = -1;
        _currentItemId = -1;
        // The select sound plays only when G.Config.Sound is set.
        if (G.Config.Sound) AudioController.Play("CharacterSelect");

        StartCoroutine(ProcessTeamSetting(_currentTeamId, G.Uc.Teams[_currentTeamId].Name, srcMembers));
        Inventory.RefreshItemAll();
    }
    
    /// <summary>
    /// Fills the display flags and texts for one inventory item. Items in any team get IsUse, and a
    /// current team id of 0 stops here. Materials get Invincible. With a slot selected, members of
    /// the current team get an overlay and either the leader flag or their slot number. Leader
    /// candidates with leader skills glow, and for member slots, items whose cached power beats
    /// their base power glow.
    /// </summary>
    private void OnItemShown(int itemId, ref Inventory.ItemShowFlags flags, ref string specialMessage, ref string bottomNumber, ref string iconNumberText)
    {
        // 정렬타입이 공격력일때 노란색 레이블에 공격력 출력
        if(Inventory.SortDropDown.Value == 70)
        {
            specialMessage = "[e9d59f]" + Nls.Str("공격력") + "[-]";
            // Under sort value 70, every item shows its base attack power. The leader-effect
            // branch below may replace this text for a selected member slot.
            bottomNumber = string.Format("[ff8400]{0}[-]", string.Format("{0:#,###0}", GameRule.Data.GetBaseAttackPower(G.Uc.Items[itemId])));
        }

        if(G.Uc.IsItemInTeam(itemId))
        {
            flags |= Inventory.ItemShowFlags.IsUse;
        }


        if (_currentTeamId == 0)
        {
            return;
        }

        var item = G.Uc.GetItem(itemId);
        if (item.Character.IsMaterial)
        {
            flags |= Inventory.ItemShowFlags.Invincible;
            return;
        }

        if (_currentSlotIdx != -1)
        {
            var teamInfo = G.Uc.Teams[_currentTeamId];
            if(teamInfo.MembersContains(itemId))
            {
                flags |= Inventory.ItemShowFlags.IsOverlay;
                if (itemId == teamInfo.Member0)
                {
                    flags |= Inventory.ItemShowFlags.IsLeader;
                }
                else if (itemId == teamInfo.Member1)
                {
                    iconNumberText = "1";
                }
                else if (itemId == teamInfo.Member2)
                {
                    iconNumberText = "2";
                }
                else
                {
                    iconNumberText = "3";
                }
            }

            var descriptor = item.GetDescriptor();
            if (_currentSlotIdx == 0 && descriptor.LeaderSkills != null)
            {
                flags |= Inventory.ItemShowFlags.HasLeaderEffect;
                flags |= Inventory.ItemShowFlags.Glow;
            }

            if (_currentSlotIdx > 0)
            {
                // An item missing from the cache triggers a full rebuild for the current team and
                // slot, so the lookup below can find it.
                if (_currentSlotIdx > 0 && !_attackPowerCache.ContainsKey(item))
                    _attackPowerCache = TeamAttackPowerHelper.GetAttackPowers(G.Uc.Items.Values, _currentTeamId, _currentSlotIdx);

                int baseAttackPower = GameRule.Data.GetBaseAttackPower(item);
                int ap = _attackPowerCache[item];

                if (ap > baseAttackPower)
                {
                    flags |= Inventory.ItemShowFlags.Glow;
                    
                    if(Inventory.SortDropDown.Value == 70)
                    {
                        specialMessage = "[d8a600]" + Nls.Str("리더효과 공격력") + "[-]";
                        bottomNumber = string.Format("[9b14bc]{0}[-]", string.Format("{0:#,###0}", ap));
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Refuses names that WordChecker.IsValid rejects, then saves the name together with the
    /// current members.
    /// </summary>
    public void OnNameInputSubmit()
    {
        if (_isTeamSettingProcessing)
        {
            return;
        }

        if (!WordChecker.IsValid(NameInput.value))
        {
            UiMessageBox.ShowMessageBox(Nls.Str("사용할 수 없는 팀 이름입니다."), Nls.Str("팀 이름"));
            return;
        }

        StartCoroutine(ProcessTeamSetting(_currentTeamId, NameInput.value, G.Uc.Teams[_currentTeamId].Members));
    }

    public void OnNameChangeButtonClick()
    {
        NameInput.isSelected = true;
    }

    /// <summary>
    /// The guards match the button's visibility in RefreshMainTeam: the current main team and
    /// endless teams cannot be set. A team without a leader is refused with a message.
    /// </summary>
    public void OnSetMainTeamButtonClick()
    {
        if (_currentTeamId == G.Uc.User.MainTeamId || GameRule.Data.IsEndlessTeam(_currentTeamId))
        {
            return;
        }

        if (G.Uc.Teams[_currentTeamId].Member0 == 0)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("대표팀의 리더가 있어야 합니다."), Nls.Str("대표팀설정"));
            return;
        }

        StartCoroutine(ProcessSetMainTeam());
    }

    /// <summary>
    /// Waits for CharacterTaskProcessor.ProcessSetMainTeam to finish before RefreshMainTeam runs,
    /// so the tag is placed from MainTeamId as it stands after the task.
    /// </summary>
    private System.Collections.IEnumerator ProcessSetMainTeam()
    {
        yield return StartCoroutine(CharacterTaskProcessor.ProcessSetMainTeam(_currentTeamId));
        RefreshMainTeam();

        if (G.Uc.Teams[_currentTeamId].Member0 == 0)
        {
            UiMessageBox.ShowMessageBox(Nls.Format("팀{0}가 대표팀으로 설정되었습니다.", _currentTeamId) + "\n" +
                                        Nls.Format("팀{0}의 리더캐릭터가 대표캐릭터로 설정됩니다.", _currentTeamId), Nls.Str("대표팀설정"));
        }
    }

    /// <summary>
    /// The main team cannot be reset, matching the message that its leader cannot be removed. Any
    /// other team is saved with new int[4], which is four zero ids, so every slot becomes empty.
    /// </summary>
    public void OnResetButtonClick()
    {
        if (_isTeamSettingProcessing)
        {
            return;
        }

        if (_currentTeamId == G.Uc.User.MainTeamId)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("대표팀의 리더는 팀 해제 할 수 없습니다."), Nls.Str("대표팀설정"));
            return;
        }

        _currentSlotIdx = -1;
        _currentItemId = -1;
        StartCoroutine(ProcessTeamSetting(_currentTeamId, G.Uc.Teams[_currentTeamId].Name, new int[4]));
        Inventory.RefreshItemAll();
    }

    /// <summary>
    /// Keeps _isTeamSettingProcessing true until CharacterTaskProcessor.ProcessTeamSetting
    /// finishes. The guarded handlers therefore ignore new edits while a save is in progress.
    /// </summary>
    private System.Collections.IEnumerator ProcessTeamSetting(byte teamId, string name, int[] members)
    {
        _isTeamSettingProcessing = true;
        yield return StartCoroutine(CharacterTaskProcessor.ProcessTeamSetting(teamId, name, members));
        _isTeamSettingProcessing = false;
    }
}
