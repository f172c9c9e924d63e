/*
 * Builds the scrollable list of co-play partners for a team screen, with a friend tab (friends,
 * NPC uids and recommended adventurers) and a guild tab (guild members). Show stores the Argument
 * and sets up the guild tab. A coroutine then refreshes friend, guild and adventurer data before
 * the first build, and _listReady keeps tab and sort changes from rebuilding until that refresh is
 * done. ShowFriendList fills _friendList and _uidToLeftTimeMap, sorts them and registers one
 * virtual-view item per entry, with ids starting at 1. The view then calls OnShowItem and
 * OnHideItem to create and destroy slot objects, which are tracked in _slotIdToSlotAcceossrMap.
 * Select and wait clicks pass a Coplayer to MainSceneAdventureTeam and move the selected
 * highlight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Core.Utility;
using UnityEngine;
using Data;
using TemplateTable;
using static TutorialToolkit;

public class TeamCoplayFrame : MonoBehaviour
{
    #region Member variables

    /// <summary>
    /// Rows in display order; virtual-view item id i shows _friendList[i - 1]. One user can appear
    /// twice, once for the main item and once for a distinct secondary item.
    /// </summary>
    private readonly List<FriendEntity> _friendList = new List<FriendEntity>();
    public TabController TypeTabController;
    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;
    public UnlockToolTip GuildUnlockToolTip;
    public GameObject GuildCoplayCountToolTip;
    public UILabel GuildCoplayCountLabel;
    public MainScene_Adventure_Team MainSceneAdventureTeam;
    /// <summary>
    /// Holds only slots the virtual view currently shows: entries are added in OnShowFriendItem,
    /// removed in OnHideItem and cleared on each rebuild.
    /// </summary>
    private Dictionary<int, TeamCoplaySlotAccessor> _slotIdToSlotAcceossrMap = new Dictionary<int, TeamCoplaySlotAccessor>();
    /// <summary>
    /// Stays false until ProcessShowFriendList has finished its refreshes, so tab and drop-down
    /// handlers do nothing before then.
    /// </summary>
    private bool _listReady;
    private CoplayType _listType;
    public SortDropDown SortDropDown;
    public SortDropDown ViewTypeDropDown;
    /// <summary>
    /// Remaining cooldown per uid, rebuilt by every ShowFriendList call. OnShowFriendItem reads it
    /// with the indexer, so every uid added to _friendList needs an entry here.
    /// </summary>
    private Dictionary<int, int> _uidToLeftTimeMap;
    /// <summary>
    /// Uid whose select button gets the tutorial indicator; null means no row is marked.
    /// </summary>
    private int? _guideRequiredUid;
    /// <summary>
    /// Slot currently drawn with the selected button and background, so the next selection can
    /// switch it back.
    /// </summary>
    private TeamCoplaySlotAccessor _currentSlotAccessor;
    /// <summary>
    /// Must be set before ShowFriendList runs, because both the list build and slot setup read
    /// TeamArgument from it.
    /// </summary>
    private Argument _argument;

    #endregion

    #region Unity events

    protected void Awake()
    {
        // Handlers are wired in Awake so they exist before the first Show triggers tab
        // notifications or virtual-view callbacks.
        TypeTabController.TabChanged += OnTabChange;
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;
        SortDropDown.ValueChanged = OnSortDropDownValueChanged;
        ViewTypeDropDown.ValueChanged = OnViewTypeDropDownValueChanged;
        // Both drop-downs are set up with 10 and a PlayerPrefs key name. Later code reads the
        // resulting Value on every rebuild and slot creation.
        SortDropDown.SetValue(10, PlayerPrefs_String_Enum.TeamCoplayDialogSortValue.ToString());
        ViewTypeDropDown.SetValue(10, PlayerPrefs_Int.TeamCoplayDialogViewTypeValue.ToString());
        
    }

    #endregion

    #region Methods

    /// <summary>
    /// param must be an Argument, or the cast throws. Guild tab availability is decided here from
    /// the current guild id, before the list is built.
    /// </summary>
    public void Show(object param)
    {
        // A guild id of 0 is treated as having no guild, so tab index 1 is disabled and the unlock
        // tooltip is shown instead of the remaining-count label.
        if (G.Guild.GuildId == 0)
        {
            UiUtility.SetTabButtonEnable(TypeTabController.TabButtons[1], false);
            GuildUnlockToolTip.SetTextAndActivate(Nls.Str("길드에 가입해야 사용 가능합니다."));
        }
        else
        {
            GuildUnlockToolTip.gameObject.SetActive(false);
            UiUtility.SetTabButtonEnable(TypeTabController.TabButtons[1], true);
            GuildCoplayCountToolTip.SetActive(true);
            GuildCoplayCountLabel.text = Nls.Format("오늘의 남은 길드원 동행 횟수 : {0}", G.Uc.GetRemainingGuildCoplayCount());
        }
        // Assigned before the tab notifications, so that a tab change reaching ShowFriendList
        // while _listReady is still true from an earlier Show finds a current argument.
        _argument = (Argument)param;

        TypeTabController.NotifyShow();
        TypeTabController.NotifyShowDone();

        // Cleared so that tab or sort changes made during the refresh don't build a list from
        // stale data; the coroutine builds once it sets this back to true.
        _listReady = false;
        StartCoroutine(ProcessShowFriendList());
    }

    public void HideGuildCoplayCountToolTip()
    {
        GuildCoplayCountToolTip.SetActive(false);
    }

    public void OnHide()
    {
        Toolkit.HideIndicator();
        TypeTabController.NotifyHide(false);
    }

    /// <summary>
    /// Tab 0 is the friend list and tab 1 the guild list. Any other index yields None, which
    /// ShowFriendList leaves untouched.
    /// </summary>
    private void OnTabChange(int tabIdx)
    {
        if (tabIdx == 0)
        {
            _listType = CoplayType.Friend;
        }
        else if (tabIdx == 1)
        {
            _listType = CoplayType.Guild;
        }
        else
        {
            _listType = CoplayType.None;
        }

        if (_listReady)
            ShowFriendList();
    }

    private IEnumerator ProcessShowFriendList()
    {
        // The three refreshes run one after another, each fully awaited, so the digests and the
        // adventurer list are current when the build starts.
        yield return StartCoroutine(G.ProcessRefreshFriendInfo());
        yield return StartCoroutine(G.ProcessRefreshGuildMemberInfo());
        yield return StartCoroutine(G.ProcessRefreshAdventurerInfo());
        _listReady = true;
        ShowFriendList();
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "NotYet")]
    private void ShowFriendList()
    {
        Toolkit.HideIndicator();

        // Returns before anything is cleared, so the rows already shown stay in place.
        if (_listType == CoplayType.None)
            // 잠금 탭이 선택된 경우에는 아무것도 하지 않음
            return;
        
        Slots.Clear();
        _friendList.Clear();
        // Cooldowns, the row list and the guide target are all rebuilt from scratch, so nothing
        // carries over from the previous tab or sort order.
        _uidToLeftTimeMap = new Dictionary<int, int>();
        _guideRequiredUid = null;
        
        if (_listType == CoplayType.Friend)
        {
            // Counts friends that are not NPC uids and whose cooldown is zero; only the rank-2
            // tutorial check reads it.
            int npcCount = 0;

            // 친구 + npc
            var sroted = G.Uc.Friends.ToArray();
            // Friends without a cached digest or with no main character are skipped. Each kept
            // friend adds a main row and possibly a secondary row, and both rows share one
            // cooldown entry.
            foreach (var kvp in sroted)
            {
                var friendInfo = G.UserDigestCache.Get(kvp.Key);
                if (friendInfo == null)
                    continue;
                if (friendInfo.MainItemCharacterId == 0)
                    continue;
                int uid = friendInfo.Uid;
                var friend = kvp.Value;
                int leftTime = G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, friend.CoplayLastTime, friend.CoplayCoolTime);
                if (leftTime == 0 && Npc.IsNotNpcUid(uid))
                    npcCount++;
                _friendList.Add(new FriendEntity
                {
                    Info = friendInfo,
                    Friend = friend
                });
                // A secondary row is added only when the secondary character id is nonzero and
                // differs from the main one, so the same character never appears twice for one
                // user.
                if (friendInfo.SecondaryItemCharacterId != 0 && friendInfo.SecondaryItemCharacterId != friendInfo.MainItemCharacterId)
                {
                    _friendList.Add(new FriendEntity
                    {
                        Info = friendInfo,
                        Friend = friend,
                        UseSecondaryItem = true
                    });
                }
                _uidToLeftTimeMap[uid] = leftTime;
            }

            // 용병
            if (G.AdventurerList != null)
            {
                // Takes the smallest of the group-size room, the recommended count and the list
                // length. Example: group size 30, 27 friends, recommend 5, list of 10 gives min(3,
                // 5) = 3, then min(3, 10) = 3. sroted.Length counts skipped friends too, and a
                // negative result runs no iterations.
                int adventurerCount =
                    Mathf.Min(G.Uc.User.GetGroupSize() - sroted.Length, GameRule.Data.AdventurerRecommendCount);
                adventurerCount = Mathf.Min(adventurerCount, G.AdventurerList.Count);
                // Only the first adventurerCount list entries are tried; entries skipped for a
                // missing digest or character are not replaced by later ones.
                for (int i = 0; i < adventurerCount; ++i)
                {
                    int uid = G.AdventurerList[i];
                    var advInfo = G.UserDigestCache.Get(uid);
                    if (advInfo == null)
                        continue;
                    if (advInfo.MainItemCharacterId == 0)
                        continue;
                    _friendList.Add(new FriendEntity
                    {
                        Info = advInfo,
                        IsAdventurer = true
                    });
                    // Adventurer rows get no cooldown, so their select button is always available
                    // unless another branch changes it.
                    _uidToLeftTimeMap[uid] = 0;
                }
            }

            // At rank 1 or below, the loop overwrites the guide uid on each match, so it ends on
            // the last NPC uid in insertion order (before sorting).
            if (G.Uc.User.Rank <= 1)
            {
                foreach (var uid in _friendList.Select(i => i.Info.Uid))
                {
                    if (Npc.IsNpcUid(uid))
                        _guideRequiredUid = uid;
                }
            }

            // At rank 2 with at least one non-NPC friend ready and sort value 10, the guide goes
            // to the row that is first before sorting; npcCount > 0 ensures index 0 exists.
            if (G.Uc.User.Rank == 2)
            {
                if (npcCount > 0)
                {
                    if (SortDropDown.Value == 10)
                    {
                        _guideRequiredUid = _friendList[0].Info.Uid;
                    }
                }
            }

            // Sort value 130 selects Compare_CoplayBonus; any other value is cast to
            // UserSort.Criteria and resolved by UserSort.
            Comparison<Tuple<UserDigestData, UserItem>> comparison = SortDropDown.Value != 130
                ? Data.UserSort.GetComparison((UserSort.Criteria)SortDropDown.Value)
                : Compare_CoplayBonus;

            // Rows are ordered by Compare_CoplayActivate first. Only ties fall through to the
            // chosen comparison, which sees the row's own item (main or secondary).
            _friendList.Sort((x, y) =>
            {
                int result = UserSort.Compare_CoplayActivate(x.Info, y.Info);
                if (result != 0)
					return result;
                return comparison.Invoke(Tuple.Create(x.Info, x.Item), Tuple.Create(y.Info, y.Item));
            });
        }
        else if (_listType == CoplayType.Guild)
        {
            // Guild rows skip the local user, carry no Friend record and get zero cooldown. Their
            // availability depends only on the remaining guild co-play count checked in
            // OnShowFriendItem.
            if (G.Guild.GuildMembers != null)
            {
                foreach (var member in G.Guild.GuildMembers)
                {
                    if (member.Uid == G.Uid)
                        continue;

                    var memberInfo = G.UserDigestCache.Get(member.Uid);
                    if (memberInfo == null)
                        continue;
                    if (memberInfo.MainItemCharacterId == 0)
                        continue;
                    _friendList.Add(new FriendEntity
                    {
                        Info = memberInfo
                    });
                    if (memberInfo.SecondaryItemCharacterId != 0 && memberInfo.SecondaryItemCharacterId != memberInfo.MainItemCharacterId)
                    {
                        _friendList.Add(new FriendEntity
                        {
                            Info = memberInfo,
                            UseSecondaryItem = true
                        });
                    }
                    _uidToLeftTimeMap[member.Uid] = 0;
                }
            }

            Comparison<Tuple<UserDigestData, UserItem>> comparison = SortDropDown.Value != 130
                ? Data.UserSort.GetComparison((UserSort.Criteria)SortDropDown.Value)
                : Compare_CoplayBonus;

            // Unlike the friend tab, guild rows are sorted by the chosen comparison alone, with no
            // activation key first.
            _friendList.Sort((x, y) =>
            {
                return comparison.Invoke(Tuple.Create(x.Info, x.Item), Tuple.Create(y.Info, y.Item));
            });
        }

        // The selection and slot map are reset before items are registered, because the new ids
        // refer to the re-sorted list. Each row gets an id from 1 to Count and a height of 72.
        _currentSlotAccessor = null;
        _slotIdToSlotAcceossrMap.Clear();
        for (int i = 1; i <= _friendList.Count; ++i)
        {
            Slots.AddItem(i, 72f);
        }

        // An adventurer selection is shown in the friend tab, so Adventurer is mapped to Friend
        // when deciding whether this tab holds the preselected partner.
        var useFriendTab = _argument.TeamArgument.CoplayType == CoplayType.Adventurer ? CoplayType.Friend : _argument.TeamArgument.CoplayType;
        if (_argument.TeamArgument.CoplayFriendUid != 0 && _listType == useFriendTab)
        {
            // Matches both the uid and the secondary flag, so the right one of a user's two rows
            // is found. Only an index above 0 scrolls; -1 (not found) and 0 do not.
            int index = _friendList.FindIndex(0, f => f.Info.Uid == _argument.TeamArgument.CoplayFriendUid && f.UseSecondaryItem == _argument.TeamArgument.CoplayFriendSecondaryItem);
            if (index > 0)
            {
                Slots.SetViewPositionToItem(index);
            }
        }
    }

    /// <summary>
    /// Slots are created lazily as they scroll into view. The indicator is attached only outside a
    /// tutorial sequence, and a null guide uid never matches a row.
    /// </summary>
    private GameObject OnShowItem(int id)
    {
        var slot = OnShowFriendItem(id);
        if (G.MainContext.TutorialSequenceId == 0)
        {
            var guideEntity = _friendList.ElementAtOrDefault(id - 1);
            if (guideEntity != null && guideEntity.Info.Uid == _guideRequiredUid)
            {
                var go = slot.GetComponent<TeamCoplaySlotAccessor>().SelectButton.gameObject;
                Toolkit.PlayIndicator(go, Slots.GetComponent<UIPanel>(), TutorialIndicator.Type.Upper);
            }
        }

        return slot;
    }

    private GameObject OnShowFriendItem(int id)
    {
        // The new slot stays inactive while it is filled in. An id outside the list returns the
        // empty inactive object.
        var go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
        go.SetActive(false);

        var info = _friendList.ElementAtOrDefault(id - 1);
        if (info == null)
            return go;

        int uid = info.Info.Uid;

        var sa = go.GetComponent<TeamCoplaySlotAccessor>();

        sa.CharacterSlot.Set(info.Item);
        sa.CharacterSlot.UserId = uid;
        sa.Name.text = info.Info.Name;

        // Friend rows give GroupFriendCoplayFameReward while RewardCount is below
        // FriendRewardMaxCount, adventurers give FriendCoplayFameReward, and guild rows give 0.
        // NPC uids never show the text.
        int friendPoint = 0;
        if (info.Friend != null)
        {
            if (info.Friend.RewardCount < GameRule.Data.FriendRewardMaxCount)
            {
                friendPoint = GameRule.Data.GroupFriendCoplayFameReward;
            }
        }
        else if (info.IsAdventurer)
        {
            friendPoint = GameRule.Data.FriendCoplayFameReward;
        }
        if (Npc.IsNotNpcUid(uid) && friendPoint > 0)
        {
            sa.Fame.text = Nls.Format("{0} 우정포인트!", friendPoint);
        }
        sa.LeaderEffect.text = info.Item.LeaderSkillItems.GetTargetEffectString(false, false, true);

        // A character with no active skill hides the skill icon's MainIcon sprite and shows a grey
        // no-skill label instead.
        var ch = Character.Table[info.Item.CharacterId];
        if (ch.ActiveSkillId != 0)
        {
            sa.Skill_ActiveSkillIcon.SetIcon(ch.ActiveSkill);
            sa.Skill_Name.text = ch.ActiveSkill.Name;
        }
        else
        {
            sa.Skill_ActiveSkillIcon.FindChildComponent<UISprite>("MainIcon").gameObject.SetActive(false);
            sa.Skill_Name.text = Nls.Str("스킬 없음");
            sa.Skill_Name.color = new Color32(199, 179, 166, 255);            
        }

        var userInfo = G.UserDigestCache.Get(uid);
        sa.Adventurer.SetActive(info.IsAdventurer);
        // The bonus badge uses the same rule Compare_CoplayBonus ranks by: a non-NPC,
        // non-adventurer row, one of the four listed regions, and a stage id equal to the user's
        // MainStage.
        sa.Bonus.SetActive(Npc.IsNotNpcUid(uid) && // 길드원
                           !info.IsAdventurer && // 용병은 제외
                           // 길드원의 마스터 스테이지가 해당 지역의 마스터 스테이지일 경우
                           (MainSceneAdventureTeam.Arg.RegionType == RegionType.Riukirchen || 
                               MainSceneAdventureTeam.Arg.RegionType == RegionType.Imperion || 
                               MainSceneAdventureTeam.Arg.RegionType == RegionType.FantasyIsland || 
                               MainSceneAdventureTeam.Arg.RegionType == RegionType.Chancirine) && 
                           userInfo != null && MainSceneAdventureTeam.Arg.StageId == userInfo.MainStage);
        // The selected button is bound with a null entry, so clicking an already selected row
        // clears the partner (uid 0, type None).
        sa.SelectButton.gameObject.BindOnClick(OnFriendSelectButtonClick, info);
        sa.SelectedButton.gameObject.BindOnClick<FriendEntity>(OnFriendSelectButtonClick, null);
        sa.WaitButton.gameObject.BindOnClick(OnFriendScreenSelectButtonClick, info);

        // Dictionary.Add throws on a duplicate id, so OnHideItem must remove the id before the
        // view shows it again.
        _slotIdToSlotAcceossrMap.Add(id, sa);

        // 10 shows the fame label, 20 the leader effect and 30 the skill block; any other value
        // hides all three.
        var viewType = ViewTypeDropDown.Value;
        var viewFame = viewType == 10;
        var viewLeader = viewType == 20;
        var viewActive = viewType == 30;
        sa.Fame.gameObject.SetActive(viewFame);
        sa.LeaderEffect.gameObject.SetActive(viewLeader);
        sa.Skill.SetActive(viewActive);

        sa.BindOnClick(OnFriendCharacterClick, info);

        int remainingTime = _uidToLeftTimeMap[uid];
        var useFriendTab = _argument.TeamArgument.CoplayType == CoplayType.Adventurer ? CoplayType.Friend : _argument.TeamArgument.CoplayType;
        UiUtility.SetButtonEnable(sa.SelectButton.gameObject, true);
        // Cooldown takes priority over the other states. Under 60 the value is shown with the
        // minute label; otherwise it is divided by 60 and rounded for the hour label, e.g. 130
        // becomes 2.17 and then 2.
        if (remainingTime > 0)
        {
            sa.SelectButton.gameObject.SetActive(false);
            sa.WaitButton.gameObject.SetActive(true);
            sa.WaitButton_Label.text = remainingTime < 60
                ? Nls.Format("{0}분 후", Mathf.RoundToInt(remainingTime))
                : Nls.Format("{0}시간 후", Mathf.RoundToInt(remainingTime / 60f));
        }
        else if (_listType == CoplayType.Guild && G.Uc.GetRemainingGuildCoplayCount() <= 0)
        {
            UiUtility.SetButtonEnable(sa.SelectButton.gameObject, false);
            sa.WaitButton.gameObject.SetActive(false);
        }
        else if (uid == _argument.TeamArgument.CoplayFriendUid && _listType == useFriendTab && info.UseSecondaryItem == _argument.TeamArgument.CoplayFriendSecondaryItem)
        {
            sa.SelectButton.gameObject.SetActive(false);
            sa.SelectedButton.gameObject.SetActive(true);
            sa.Background.gameObject.SetActive(false);
            sa.SelectedBackground.gameObject.SetActive(true);
            _currentSlotAccessor = sa;
        }

        // drag 처리
        var forwarders = go.GetComponentsInChildren<UIDragForwarder>(true);
        foreach (var forwarder in forwarders)
        {
            forwarder.Target = Slots;
        }

        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// The indicator is hidden when the guide row scrolls out; OnShowItem attaches it again if the
    /// row returns.
    /// </summary>
    private void OnHideItem(int id, GameObject go)
    {
        var guideEntity = _friendList.ElementAtOrDefault(id - 1);
        if (guideEntity != null && guideEntity.Info.Uid == _guideRequiredUid)
        {
            Toolkit.HideIndicator();
        }

        if (_slotIdToSlotAcceossrMap.ContainsKey(id))
            _slotIdToSlotAcceossrMap.Remove(id);
        DestroyObject(go);
    }

    /// <summary>
    /// The old highlight is reset first. A null entry clears the partner, and an adventurer row
    /// reports Adventurer whichever tab is open.
    /// </summary>
    private void OnFriendSelectButtonClick(GameObject sender)
    {
        if (_currentSlotAccessor != null)
        {
            _currentSlotAccessor.SelectButton.gameObject.SetActive(true);
            _currentSlotAccessor.SelectedButton.gameObject.SetActive(false);
            _currentSlotAccessor.Background.gameObject.SetActive(true);
            _currentSlotAccessor.SelectedBackground.gameObject.SetActive(false);
        }

        var friend = sender.GetBoundParameter<FriendEntity>();
        var uid = friend == null ? 0 : friend.Info.Uid;
        var coplayType = CoplayType.None;
        if (friend != null)
        {
            coplayType = friend.IsAdventurer ? CoplayType.Adventurer : _listType;
        }
        var useSecondaryItem = friend != null ? friend.UseSecondaryItem : false;
        MainSceneAdventureTeam.SetFriendMember(new MainScene_Adventure_Team.Coplayer
        {
            Uid = uid,
            CoplayType = coplayType,
            UseSecondaryItem = useSecondaryItem
        });

        // The new highlight is looked up from _argument.TeamArgument, not from the clicked row, so
        // it lands on the clicked slot only if SetFriendMember updated that argument. A miss gives
        // index -1, and id 0 is never in the map.
        int index = _friendList.FindIndex(0, f => f.Info.Uid == _argument.TeamArgument.CoplayFriendUid && f.UseSecondaryItem == _argument.TeamArgument.CoplayFriendSecondaryItem);
        if (_slotIdToSlotAcceossrMap.ContainsKey(index + 1))
        {
            var newSelectedSa = _slotIdToSlotAcceossrMap[index + 1];
            if (newSelectedSa != null)
            {
                newSelectedSa.SelectButton.gameObject.SetActive(false);
                newSelectedSa.SelectedButton.gameObject.SetActive(true);
                newSelectedSa.Background.gameObject.SetActive(false);
                newSelectedSa.SelectedBackground.gameObject.SetActive(true);
                _currentSlotAccessor = newSelectedSa;
            }
        }
    }

    /// <summary>
    /// Builds the same Coplayer as a select click. It is applied, and the list rebuilt so cooldowns
    /// are read again, only in developer mode or after the purchase dialog reports success.
    /// </summary>
    private void OnFriendScreenSelectButtonClick(GameObject sender)
    {
        var friend = sender.GetBoundParameter<FriendEntity>();

        var uid = friend == null ? 0 : friend.Info.Uid;
        var coplayType = CoplayType.None;
        if (friend != null)
        {
            coplayType = friend.IsAdventurer ? CoplayType.Adventurer : _listType;
        }
        var useSecondaryItem = friend != null ? friend.UseSecondaryItem : false;
        var ret = new MainScene_Adventure_Team.Coplayer
        {
            Uid = uid,
            CoplayType = coplayType,
            UseSecondaryItem = useSecondaryItem
        };
        
        if (G.DeveloperMode)
        {
            MainSceneAdventureTeam.SetFriendMember(ret);
            ShowFriendList();
        }
        else
        {
            PurchaseInductionDialog.Show(PurchaseReason.CoplaySkip, result =>
            {
                if (result)
                {
                    MainSceneAdventureTeam.SetFriendMember(ret);
                    ShowFriendList();
                }
            });
        }
    }

    private void OnResetGroupCoolTimeButtonClick(GameObject sender)
    {
        // A reset is offered only when at least one friend still has a cooldown above zero;
        // otherwise a warning box is shown.
        bool hasResetTarget = G.Uc.Friends.Any(f => G.Uc.GetFriendCoplayLeftCoolTime(Clock.ServiceNow, f.Value.CoplayLastTime, f.Value.CoplayCoolTime) > 0);

        if (hasResetTarget)
        {
            PurchaseInductionDialog.Show(PurchaseReason.CoplaySkip, result =>
            {
                if (result)
                {
                    ShowFriendList();
                }
            });
        }
        else
        {
            UiMessageBox.ShowMessageBox(Nls.Str("대기시간을 초기화할 친구가 없습니다."), Nls.Str("경고"));
        }
    }

    /// <summary>
    /// Opens a modal character detail dialog and returns if it could not open. Slots with a uid and
    /// an entry show the friend's digest and chosen item; otherwise the slot's own character fields
    /// are used.
    /// </summary>
    private void OnFriendCharacterClick(GameObject sender)
    {
        var sa = sender.GetComponent<TeamCoplaySlotAccessor>();
        var uid = sa.CharacterSlot.UserId;
        var info = sender.GetBoundParameter<FriendEntity>();
        var dialog = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        if (dialog == null)
            return;

        if (uid != 0 && info != null)
        {
            ((CharacterDetailDialog)dialog.Dialog).SetFriend(info.Info, info.UseSecondaryItem);
        }
        else
        {
            ((CharacterDetailDialog)dialog.Dialog).SetCharacter(sa.CharacterSlot.CharacterId, sa.CharacterSlot.Level, sa.CharacterSlot.Exp, sa.CharacterSlot.PowerLevel, sa.CharacterSlot.Transcendence, sa.CharacterSlot.AwakeningData);
        }
    }

    /// <summary>
    /// A sort change rebuilds the whole list, because row order and slot ids both change.
    /// </summary>
    public void OnSortDropDownValueChanged(int sortValue)
    {
        if (_listReady)
            ShowFriendList();
    }

    //보기 방식 바뀔때
    public void OnViewTypeDropDownValueChanged(int sortValue)
    {
        // Only visible slots are toggled; slots created later read ViewTypeDropDown.Value in
        // OnShowFriendItem.
        if (_listReady)
        {
            var viewFame = sortValue == 10;
            var viewLeader = sortValue == 20;
            var viewActive = sortValue == 30;

            foreach (var slot in _slotIdToSlotAcceossrMap)
            {
                slot.Value.Fame.gameObject.SetActive(viewFame);
                slot.Value.LeaderEffect.gameObject.SetActive(viewLeader);
                slot.Value.Skill.SetActive(viewActive);
            }
        }
    }

    /// <summary>
    /// Returns early on whatever UserSort.CheckParameter decides. Outside the guild tab, if either
    /// row has no friend record (adventurers, for example), only total attack power is compared.
    /// Otherwise rows meeting the bonus rule come first (-1), and ties fall back to attack power.
    /// </summary>
    private int Compare_CoplayBonus(Tuple<UserDigestData, UserItem> x, Tuple<UserDigestData, UserItem> y)
    {
        int defaultValue;
		if (!UserSort.CheckParameter(x, y, out defaultValue))
			return defaultValue;

        var x_friend = G.Uc.GetFriend(x.Item1.Uid);
        var y_friend = G.Uc.GetFriend(y.Item1.Uid);

        // 길드 친구가 아님
        if (_listType != CoplayType.Guild && (x_friend == null || y_friend == null))
            return UserSort.Compare_TotalAttackPower(x, y);

        // 길드 마스터 우선 배치
        bool x_isGuildMaster = Npc.IsNotNpcUid(x.Item1.Uid) && // 길드원
                                // 길드원의 마스터 스테이지가 해당 지역의 마스터 스테이지일 경우
                               (MainSceneAdventureTeam.Arg.RegionType == RegionType.Riukirchen || 
                               MainSceneAdventureTeam.Arg.RegionType == RegionType.Imperion || 
                               MainSceneAdventureTeam.Arg.RegionType == RegionType.FantasyIsland || 
                               MainSceneAdventureTeam.Arg.RegionType == RegionType.Chancirine) && 
                               MainSceneAdventureTeam.Arg.StageId == x.Item1.MainStage;

        bool y_isGuildMaster = Npc.IsNotNpcUid(y.Item1.Uid) && // 길드원
                               // 길드원의 마스터 스테이지가 해당 지역의 마스터 스테이지일 경우
                               (MainSceneAdventureTeam.Arg.RegionType == RegionType.Riukirchen || 
                               MainSceneAdventureTeam.Arg.RegionType == RegionType.Imperion || 
                               MainSceneAdventureTeam.Arg.RegionType == RegionType.FantasyIsland || 
                               MainSceneAdventureTeam.Arg.RegionType == RegionType.Chancirine) &&
                               MainSceneAdventureTeam.Arg.StageId == y.Item1.MainStage;

        if (x_isGuildMaster != y_isGuildMaster)
            return x_isGuildMaster ? -1 : 1;

        // 캐릭터 전투력 기준으로 재정렬
        return UserSort.Compare_TotalAttackPower(x, y);
    }

    /// <summary>
    /// Passed to Show as its object parameter; TeamArgument supplies the preselected partner's uid,
    /// co-play type and secondary-item flag.
    /// </summary>
    public class Argument
    {
        public byte TeamId;
        public MainScene_Adventure_Team.Argument TeamArgument;
    }

    /// <summary>
    /// One list row: Friend is set only for friend-tab friends, and Item returns the secondary item
    /// when UseSecondaryItem is set, otherwise the main item.
    /// </summary>
    private class FriendEntity
    {
        public bool UseSecondaryItem;
        public UserDigestData Info;
        public UserFriend Friend;
        public bool IsAdventurer;

        public UserItem Item
        {
            get { return UseSecondaryItem ? Info.SecondaryItem : Info.MainItem; }
        }
    }

    /// <summary>
    /// Searches the current sorted order and returns -1 when no NPC row exists; the matching
    /// virtual-view id is the index plus 1.
    /// </summary>
    public int GetNpcIndex()
    {
        return _friendList.FindIndex(p => Npc.IsNpcUid(p.Info.Uid));
    }
    #endregion
}
