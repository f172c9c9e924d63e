/*
 * Shows the pending guild join requests in a virtualized scroll list and lets the player accept,
 * reject or visit each requester. Opening the page, or any GuildJoinRequestReceived event while
 * the frame is enabled, first fetches user digests for every requester in G.Guild.JoinRequests. It
 * then rebuilds the list, sorted by the dropdown criterion. Slot ids are indexes into
 * G.Guild.JoinRequests, so the list must be rebuilt whenever that list changes. Accepting or
 * rejecting removes the request locally and raises GuildJoinRequestReceived, which sends control
 * back through the same reload path.
 */
using System.Linq;
using UnityEngine;

using GameCommon.Message;

using System;
using System.Collections;
using System.Collections.Generic;
using Core.Message;
using Core.Utility;
using Data;
using GameCommon;
using GameCommon.Data;

public class MainScene_Guild_RequestedListFrame : MonoBehaviour
{
    public GuildRequestedListFrameAccessor Accessor;

    /// <summary>
    /// The scroll view calls OnShowItem to build a slot and OnHideItem to destroy it, so slot
    /// objects exist only while shown.
    /// </summary>
    UIScrollVirtualView _slots;

    void Awake()
    {
        _slots = Accessor.Slots.GetComponent<UIScrollVirtualView>();
        _slots.OnShowItem = OnShowItem;
        _slots.OnHideItem = OnHideItem;
    }

    protected void OnEnable()
    {
        G.EventSystem.RegisterListener<GuildJoinRequestReceived>(OnGuildJoinRequestReceived);
    }

    protected void OnDisable()
    {
        // Pairs with the registration in OnEnable, so the frame reacts to join-request events only
        // while it is enabled.
        G.EventSystem.UnregisterListenerAll(this);
    }

    public void OnPageShow()
    {
        // Assigned rather than added, so repeated page shows still leave a single handler.
        Accessor.SortDropDown.ValueChanged = OnSortDropDownValueChanged;
        StartCoroutine(PrepareListAndShow());
    }

    IEnumerator PrepareListAndShow()
    {
        // Digests must be cached before ShowItems runs, because both the sort comparison and
        // OnShowItem read them from G.UserDigestCache.
        yield return
            StartCoroutine(G.UserDigestCache.Ensure(G.Guild.JoinRequests.Select(r => r.MemberUid),
                UserDigestCache.DataType.Others));
            ShowItems();
    }

    GameObject OnShowItem(int id)
    {
        var go = NGUITools.AddChild(_slots.gameObject, Accessor.SlotTemplate.gameObject);
        var accessor = go.GetComponent<GuildRequestedSlotTemplateAccessor>();
        go.SetActive(false);

        var request = G.Guild.JoinRequests[id];
        UserDigestData userData = G.UserDigestCache.Get(request.MemberUid);
        // Without a cached digest the slot is returned inactive and unfilled.
        if (userData == null)
        {
            return go;
        }

        accessor.CharacterSlot.Set(userData.MainItem, 0);
        accessor.Name.text = userData.Name;

        TimeSpan t = Clock.ServiceNow - request.RequestTime;
        // The time elapsed since the request is subtracted from the rule's expiry span and clamped
        // at zero, and the cast truncates, so 44.9 minutes left reads as 44.
        var remainingMinute = (int)Math.Max((GameRule.Data.GuildJoinRequestExpirationTime - t).TotalMinutes, 0);
        if (remainingMinute > 0)
        {
            // Under an hour the minutes are shown; otherwise the hours are rounded, e.g. 100
            // minutes gives 100/60 = 1.67, shown as 2 hours.
            accessor.InfoPanel_TimeLabel.text = remainingMinute < 60
                ? Nls.Format("승인대기중({0}분 남음)", Mathf.RoundToInt(remainingMinute))
                : Nls.Format("승인대기중({0}시간 남음)", Mathf.RoundToInt(remainingMinute / 60f));
        }
        else
        {
            accessor.InfoPanel_TimeLabel.text = Nls.Str("만료");
        }

        // Each button carries the requester's uid, which the click handlers read back with
        // GetBoundParameter.
        Utility.BindOnClick(accessor.ConfirmButton, OnConfirmButtonClick, request.MemberUid);
        Utility.BindOnClick(accessor.VisitButton, OnVisitButtonClick, request.MemberUid);
        Utility.BindOnClick(accessor.CancelButton, OnCancelButtonClick, request.MemberUid);

        // 원본(slot template)에서 DragForwarder의 Target은 origin 상수값.
        // 항상 복제된 Original 오브젝트를 Target으로 설정해주어야 한다.
        var dragForwarders = go.GetComponentsInChildren<UIDragForwarder>(true);
        foreach (var dragForwarder in dragForwarders)
        {
            dragForwarder.Target = _slots;
        }

        go.SetActive(true);
        return go;
    }

    private void OnHideItem(int id, GameObject go)
    {
        GameObject.DestroyObject(go);
    }

    public void ShowItems()
    {
        _slots.Clear();

        // The count label is updated before the empty check, so it reads zero when there are no
        // requests.
        Accessor.WaitingCountLabel.text = Nls.Format("승인대기 ({0})", G.Guild.JoinRequests.Count);

        if (G.Guild.JoinRequests.Count == 0)
        {
            return;
        }

        // Items are indexes into JoinRequests, sorted by the users' digests under the criterion
        // currently selected in the dropdown; 92 is the height given to each slot.
        var items = Enumerable.Range(0, G.Guild.JoinRequests.Count).ToList();
        items.Sort((x, y) =>
        {
            var uidx = G.Guild.JoinRequests[x].MemberUid;
            var uidy = G.Guild.JoinRequests[y].MemberUid;
            var comparison = UserSort.GetSimpleComparison((UserSort.Criteria)Accessor.SortDropDown.Value);
            return comparison(G.UserDigestCache.Get(uidx), G.UserDigestCache.Get(uidy));
        });

        for(int i = 0; i< items.Count; ++i)
        {
            _slots.AddItem(items[i], 92f);
        }
    }

    void OnSortDropDownValueChanged(int criteria)
    {
        // The criterion argument goes unused; ShowItems reads the dropdown's current value itself.
        ShowItems();
    }

    void OnConfirmButtonClick(GameObject sender)
    {
        int uid = Utility.GetBoundParameter<int>(sender);
        StartCoroutine(ProcessConfirmOk(uid));
    }

    IEnumerator ProcessConfirmOk(int uid)
    {
        if (G.Comm == null)
        {
            yield break;
        }

        var call = new Communicator.Call(new PqConfirmGuildMemberRequest()
        {
            Uid = uid,
            Ok = true
        });

        yield return StartCoroutine(G.ChannelSend(call));

        // Any non-negative reply code counts as success; otherwise the request stays in the list.
        if (call.Reply.Code >= 0)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("길드에 추가되었습니다."), Nls.Str("수락"));
            RemoveGuildJoinRequest(uid);
        }
    }

    void OnCancelButtonClick(GameObject sender)
    {
        int uid = Utility.GetBoundParameter<int>(sender);
        StartCoroutine(ProcessConfirmCancel(uid));
    }

    IEnumerator ProcessConfirmCancel(int uid)
    {
        if (G.Comm == null)
        {
            yield break;
        }

        var call = new Communicator.Call(new PqConfirmGuildMemberRequest()
        {
            Uid = uid,
            Ok = false
        });

        yield return StartCoroutine(G.ChannelSend(call));

        if (call.Reply.Code >= 0)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("길드 신청을 거절했습니다."), Nls.Str("거절"));
            RemoveGuildJoinRequest(uid);
        }
    }

    private void RemoveGuildJoinRequest(int uid)
    {
        // Removes every request from that uid, then raises the event this frame listens to, which
        // reloads and redraws the list.
        G.Guild.JoinRequests.RemoveAll(p => p.MemberUid == uid);
        G.EventSystem.Trigger(new GuildJoinRequestReceived());
    }

    void OnVisitButtonClick(GameObject sender)
    {
        int uid = Utility.GetBoundParameter<int>(sender);
        FriendTaskProcessor.VisitFriend(uid);
    }

    void OnGuildJoinRequestReceived()
    {
        StartCoroutine(PrepareListAndShow());
    }
}
