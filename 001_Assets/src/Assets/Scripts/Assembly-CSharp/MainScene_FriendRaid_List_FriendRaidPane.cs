/*
 * Renders a list of raid instances in a virtual scroll view that is shared by the raid tabs.
 * Assigning FriendRaidInstances activates the pane and starts a coroutine. The coroutine caches
 * user digests for the other finders, then sorts the list in place and registers one slot per
 * entry. Slots are created lazily in OnShowItem and destroyed in OnHideItem. The enter button
 * fetches a fresh instance from the server when a communicator exists, then navigates to the
 * entrance page.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Core.Utility;
using UnityEngine;

public class MainScene_FriendRaid_List_FriendRaidPane : MonoBehaviour
{
    public UILabel Description;
    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;
    public SortDropDown SortDropDown;
    /// <summary>
    /// This is the caller's list object, not a copy, and ShowItems reorders it in place.
    /// </summary>
    List<GameCommon.Message.FriendRaidData> _list;

    public List<GameCommon.Message.FriendRaidData> FriendRaidInstances
    {
        get { return _list; }
        set
        {
            // Null only deactivates the pane; the previous list stays in _list.
            if (null != value)
            {
                // Activation comes first because Unity cannot start a coroutine on an inactive
                // GameObject.
                gameObject.SetActive(true);
                _list = value;
                StartCoroutine(PrepareListAndShow());
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    IEnumerator PrepareListAndShow()
    {
        if (null == _list)
        {
            _list = new List<GameCommon.Message.FriendRaidData>();
        }
        // The current user's own entries are excluded, since OnShowItem fills the own name and
        // photo from G.Uc and G.AuthPhotoUrl instead of the digest cache.
        var uids = _list.Where(f => f.FinderUid != G.Uid).Select(f => f.FinderUid);
        yield return StartCoroutine(G.UserDigestCache.Ensure(uids, UserDigestCache.DataType.MyFriend, false));
        ShowItems();
    }

    void ShowItems()
    {
        // Clearing before re-adding lets a re-sort rebuild the slots without duplicating them.
        Slots.Clear();
        _list.Sort(Data.FriendRaidSort.GetComparison((Data.FriendRaidSort.Criteria)SortDropDown.Value));
        for (var i = 0; i < _list.Count; i++)
        {
            // The slot id is the list index that OnShowItem reads back; 89 is passed as the item
            // size.
            Slots.AddItem(i, 89);
        }
    }

    /// <summary>
    /// The callbacks are wired in Awake so they exist before any list is shown.
    /// </summary>
    protected void Awake()
    {
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;
        SortDropDown.ValueChanged = OnSortDropDownValueChanged;
    }

    /// <summary>
    /// Instantiates a slot from the template and fills it from the instance at index id. When the
    /// instance, the raid data or the monster data is missing, it returns the slot unfilled and
    /// skips the final SetActive.
    /// </summary>
    [SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "NotYet")]
    GameObject OnShowItem(int id)
    {
        var slot = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
        var accessor = slot.GetComponent<FriendRaidListSlotAccessor>();
        // ElementAtOrDefault yields null for an id outside the list instead of throwing.
        var friendRaidInstance = _list.ElementAtOrDefault(id);
        if (friendRaidInstance == null)
        {
            return slot;
        }

        var raid = GameCommon.Data.FriendRaid.Table.TryGet(friendRaidInstance.FriendRaidId);
        if (raid == null)
        {
            return slot;
        }

        var monster = GameCommon.Data.Monster.Table.TryGet(raid.MonsterId);
        if (monster == null)
        {
            return slot;
        }

        var participant = friendRaidInstance.GetParticipantData(G.Uid);
        accessor.RaidNameLabel.text = raid.Name + "(" + Nls.Format("랭크{0}", raid.Rank) + ")";
        G.ResourceManager.LoadCharacterIconAsync(monster.CharacterId, (characterId, tex) =>
        {
            // The icon loads asynchronously; if the slot was destroyed in the meantime, Unity's
            // null comparison stops the callback here.
            if (null == accessor) return;
            if (tex == null) G.Logger.WarnFormat("<CHARICON> NO TEXTURE ({0}, {1})", monster.CharacterId, characterId);
            accessor.BossSlot_Image.mainTexture = tex;
            accessor.BossSlot_Image.gameObject.SetActive(true);
            accessor.BossSlot_EliteFrame.gameObject.SetActive(raid.Type == GameCommon.Data.FriendRaidType.Elite);
        });

        if (friendRaidInstance.FinderUid == G.Uid)
        {
            accessor.Finder_ProfileTexture.GetComponent<WebTexture>().Url = G.AuthPhotoUrl;
            accessor.Finder_Label.text = G.Uc.User.Name;
        }
        else
        {
            var userDigest = G.UserDigestCache.Get(friendRaidInstance.FinderUid);
            if (null != userDigest)
            {
                accessor.Finder_ProfileTexture.GetComponent<WebTexture>().Url = userDigest.PhotoUrl;
                accessor.Finder_Label.text = userDigest.Name;
            }
        }

        if (Core.Utility.Clock.ServiceNow < friendRaidInstance.FinishTime)
        {
            // Dividing by the larger of current and max HP keeps the bar at 1 or below. For
            // example, 300 of 1000 gives 0.3, while 1200 against a max of 1000 gives 1.
            accessor.HpBar.value = ((float)friendRaidInstance.BossHp / Mathf.Max(friendRaidInstance.BossHp, raid.BossMaxHp));
            accessor.HpBar_Label.text = string.Format("{0}/{1}",
                friendRaidInstance.BossHp, raid.BossMaxHp);
            accessor.HpBar_Foreground.spriteName = "FriendRaid_Hp_ProgressBar_01";
            accessor.OpenTime.SetActive(true);
            accessor.RewardTime.SetActive(false);

            var reward = raid.GetReward(GameCommon.Data.FriendRaidRewardType.RaidTime);
            // A reward of type none leaves the reward widgets as the template had them.
            if (reward.Type != GameCommon.Data.GoodsType.none)
            {
                accessor.Reward_Label.text = reward.Value.ToString();
                accessor.Reward_ProductSlot.Goods = reward;
                accessor.Reward_ProductSlot.CountLabel.gameObject.SetActive(false);
            }

            var timeUntilOpenTime = friendRaidInstance.FinishTime - Core.Utility.Clock.ServiceNow;
            // Only the Hours and Minutes parts of the TimeSpan are shown; for example, 2h 5m 40s
            // displays as 2 and 5.
            accessor.OpenTime_Label.text = Nls.Format("{0}시간{1}분 남음", timeUntilOpenTime.Hours, timeUntilOpenTime.Minutes);
        }
        else
        {
            accessor.HpBar.value = 1f;
            accessor.RewardTime.SetActive(true);
            accessor.Reward.SetActive(false);
            accessor.OpenTime.SetActive(false);

            if (friendRaidInstance.ClearFailed)
            {
                accessor.HpBar_Label.text = "[fe3434]" + Nls.Str("토벌 실패");
                accessor.HpBar_Foreground.spriteName = "FriendRaid_Hp_ProgressBar_03";
                accessor.PlayCount_Frame.spriteName = "FriendRaid_TextFrame_Type03";
                accessor.RewardTime_Frame.spriteName = "FriendRaid_TextFrame_Type01";
                accessor.ClearFailedFrame.gameObject.SetActive(true);
                // Failed raids show the mail-delivery text only when the current user's reward
                // differs from Goods.Empty.
                if (friendRaidInstance.GetReward(G.Uid) != GameCommon.Data.Goods.Empty)
                {
                    accessor.RewardTime_Label.text = "[14d6af]" + Nls.Str("토벌 보상 우편으로 지급");
                }
                else
                {
                    accessor.RewardTime_Label.text = "[b2b3b3]" + Nls.Str("토벌 보상 없음");
                }
            }
            else
            {
                accessor.HpBar_Label.text = Nls.Str("토벌 성공");
                accessor.HpBar_Foreground.spriteName = "FriendRaid_Hp_ProgressBar_02";
                accessor.PlayCount_Frame.spriteName = "FriendRaid_TextFrame_Type05";
                accessor.RewardTime_Label.text = "[14d6af]" + Nls.Str("토벌 보상 우편으로 지급");
            }
        }

        var playCount = (null != participant ? participant.PlayCount : 0);
        // The denominator is at least playCount; for example, 7 plays against a maximum of 6
        // displays as 7/7.
        accessor.PlayCount_Label.text = Nls.Format("참여횟수 {0}/{1}", playCount, Mathf.Max(raid.GetMaxPlayCount(G.Uc), playCount));

        // The instance Id is bound to the button and read back in OnEnterButtonClick.
        Utility.BindOnClick<int>(accessor.EnterButton.gameObject, OnEnterButtonClick, friendRaidInstance.Id);

        // Drag events on the slot's children are forwarded so that dragging a slot scrolls the
        // list.
        foreach (var fw in accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true))
        {
            fw.Target = Slots;
        }
        slot.SetActive(true);
        return slot;
    }
    void OnHideItem(int id, GameObject go)
    {
        // Each show creates a new child object, so each hide destroys it.
        DestroyObject(go);
    }
    void OnEnterButtonClick(GameObject sender)
    {
        var id = Utility.GetBoundParameter<int>(sender);
        StartCoroutine(ProcessEnterFriendRaid(id));
    }

    /// <summary>
    /// An id missing from the global dictionary ends the coroutine. With a communicator, the
    /// server's copy replaces the cached instance, and a null reply or null instance aborts without
    /// navigating.
    /// </summary>
    IEnumerator ProcessEnterFriendRaid(int id)
    {
        GameCommon.Message.FriendRaidData instance;
        if (!G.FriendRaidInstances.TryGetValue(id, out instance))
            yield break;

        if (null != G.Comm)
        {
            var call = new Communicator.Call(new GameCommon.Message.PqGetFriendRaidInstance
            {
                InstanceId = instance.Id
            });

            yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

            var pr = (GameCommon.Message.PrGetFriendRaidInstance)call.Reply.Message;
            if (null == pr || null == pr.Instance)
                yield break;
            instance = pr.Instance;
        }

        G.ActivePageNavigator.GoTo("FriendRaid_Entrance", new MainScene_FriendRaid_Entrance.Argument
        {
            Instance = instance
        }, null);
    }

    void OnSortDropDownValueChanged(int criteria)
    {
        // ShowItems reads SortDropDown.Value itself, then re-sorts and rebuilds every slot.
        AudioController.Play("ButtonDefault");
        ShowItems();
    }
}
