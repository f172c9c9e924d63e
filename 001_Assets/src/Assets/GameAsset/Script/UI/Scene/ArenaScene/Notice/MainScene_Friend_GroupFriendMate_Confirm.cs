/*
 * Shows the group mate requests the user has received and lets the user accept or reject each one.
 * PrepareListAndShow filters G.FriendRequest.ReceivedRequests to GroupMateRequest entries and
 * loads a digest for each sender. It drops senders without a digest and keys the rest by request
 * id in _requestMap. ShowItems queues one row per request in the drop-down's sort order, and
 * OnShowItem builds each row on demand. Accepting or rejecting sends PqConfirmFriendRequest, and
 * on success RemoveFriendRequest drops the request from the shared list, the map and the view
 * together.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;
using Nls = Core.Utility.Nls;

public class MainScene_Friend_GroupFriendMate_Confirm : MonoBehaviour
{
    // ------ global or static or constant 변수는 camelCase 사용하지 않음
    #region Variables

    // serialize variables
    public UILabel CountLabel;
    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;

    public SortDropDown SortDropDown;

    // runtime variables
    Dictionary<int, Item> _requestMap = new Dictionary<int, Item>();

    #endregion

    /// <summary>
    /// Pairs a received request with its sender's digest; UserData is filled only after the digests
    /// are loaded.
    /// </summary>
    private class Item
    {
        public FriendRequestData.FriendRequest Request;
        public UserDigestData UserData;
    }

    public void OnLoad()
    {
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;

        SortDropDown.ValueChanged = OnSortDropDownValueChanged;
    }

    public void OnShowDone()
    {
        StartCoroutine(PrepareListAndShow());
    }

    IEnumerator PrepareListAndShow()
    {
        var list = G.FriendRequest.ReceivedRequests
            .Where(i => i.Type == FriendRequestType.GroupMateRequest)
            .Select(r => new Item
            {
                Request = r
            }).ToList();

        yield return StartCoroutine(G.UserDigestCache.Ensure(list.Select(i => i.Request.Uid), UserDigestCache.DataType.Others));

        foreach (var item in list)
        {
            item.UserData = G.UserDigestCache.Get(item.Request.Uid);
        }

        // Requests whose sender has no digest are dropped, so OnShowItem never reads a null user.
        list.RemoveAll(i => i.UserData == null);

        // Rows are keyed by request id, not uid; the confirm and cancel handlers receive this id.
        _requestMap = list.ToDictionary(x => x.Request.RequestId, x => x);
        ShowItems();
    }

    void ShowItems()
    {
        Slots.Clear();

        var userList = _requestMap.Values.ToList();
        // The user comparison chosen by the drop-down is applied to each item's UserData.
        userList.Sort((x, y) => Data.UserSort.GetSimpleComparison((Data.UserSort.Criteria)SortDropDown.Value)(x.UserData, y.UserData));

        for (int i = 0; i < userList.Count; ++i)
            Slots.AddItem(userList[i].Request.RequestId, 90f);

        RefreshStatus();
    }

    void RefreshStatus()
    {
        var slotCount = G.Uc.Friends.Count;
        // Shows the pending request count, then current friends against the maximum group size,
        // each part in its own color.
        CountLabel.text = "[673331]" + Nls.Format("수락 대기 {0}명", _requestMap.Count) + "[987979] " + Nls.Format("(현재 절친 {0}명 / 최대 {1}명)", slotCount, G.Uc.User.GetGroupSize());
    }

    GameObject OnShowItem(int id)
    {
        var go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
        var accessor = go.GetComponent<GroupRequestedSlotAccessor>();
        var data = _requestMap[id];
        var req = data.Request;
        var user = data.UserData;
        
        accessor.CharacterSlot.Set(user.MainItem);
        accessor.NameLabel.text = user.Name;

        Utility.BindOnClick(accessor.ConfirmOkButton.gameObject, OnConfirmOkButtonClick, req.RequestId);
        Utility.BindOnClick(accessor.ConfirmCancelButton.gameObject, OnConfirmCancelButtonClick, req.RequestId);
        // Visit is bound to the sender's uid, while the confirm buttons carry the request id.
        Utility.BindOnClick(accessor.VisitButton.gameObject, OnVisitButton, user.Uid);

        foreach (var dragForwarder in accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true))
        {
            dragForwarder.Target = Slots;
        }

        Utility.BindOnClick(go, CharacterDetailDialog.FriendDataBoundDetailDialogHandler, user);
        go.SetActive(true);

        return go;
    }

    void OnHideItem(int id, GameObject go)
    {
        UnityEngine.Object.DestroyObject(go);
    }

    void OnSortDropDownValueChanged(int criteria)
    {
        ShowItems();
    }

    void OnConfirmOkButtonClick(GameObject sender)
    {
        var requestId = sender.GetBoundParameter<int>();
        StartCoroutine(ProcessConfirmOk(requestId));
    }

    IEnumerator ProcessConfirmOk(int requestId)
    {
        if (G.Comm == null)
            yield break;

        // The request is looked up again in the shared list, so if it was already removed the
        // click does nothing.
        var request = G.FriendRequest.ReceivedRequests.Find(i => i.RequestId == requestId);
        if (request == null)
            yield break;

        var c = new Communicator.Call(new PqConfirmFriendRequest
        {
            FriendUid = request.Uid,
            Type = request.Type,
            Ok = true,
            RequestId = requestId
        });

        yield return StartCoroutine(G.ChannelSend(c, SendOption.Normal));

        // A non-negative code means the request was accepted: the sender is stored as a friend,
        // the request is removed and FriendRequestChangeEvent is raised.
        if (c.Reply.Code >= 0)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("절친 신청을 수락했습니다."), Nls.Str("수락"));
            G.UserDigestCache.SetFriendData(request.Uid);
            RemoveFriendRequest(requestId);
            G.EventSystem.Trigger(new FriendRequestChangeEvent());

            G.ActivityLogger.LogSocial("User", "AcceptGroup", request.Uid.ToString());
        }
        else
        {
            // An invalid-request-id reply still removes the request locally, so its row goes away.
            if (c.Reply.Code == (int) ResultCode.FRIEND_REQUEST_ERROR_INVALID_REQUEST_ID)
                RemoveFriendRequest(requestId);

            // When the call led to a purchase, the same acceptance is sent again in a new
            // coroutine.
            if (c.PurchaseInduced)
            {
                StartCoroutine(ProcessConfirmOk(requestId));
            }
        }
    }

    void OnConfirmCancelButtonClick(GameObject sender)
    {
        var requestId = sender.GetBoundParameter<int>();
        StartCoroutine(ProcessConfirmCancel(requestId));
    }

    IEnumerator ProcessConfirmCancel(int requestId)
    {
        if (G.Comm == null)
            yield break;

        var request = G.FriendRequest.ReceivedRequests.Find(i => i.RequestId == requestId);
        if (request == null)
            yield break;

        var c = new Communicator.Call(new PqConfirmFriendRequest
        {
            FriendUid = request.Uid,
            Type = request.Type,
            Ok = false,
            RequestId = requestId
        });

        yield return StartCoroutine(G.ChannelSend(c, SendOption.Normal));

        // A rejected request is removed only on success; a failed reply leaves the row in place.
        if (c.Reply.Code >= 0)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("절친 신청을 거절했습니다."), Nls.Str("거절"));
            RemoveFriendRequest(requestId);
            G.EventSystem.Trigger(new FriendRequestChangeEvent());

            G.ActivityLogger.LogSocial("User", "RejectGroup", request.Uid.ToString());
        }
    }

    /// <summary>
    /// Keeps the shared request list, _requestMap and the view in step, then updates the count
    /// label.
    /// </summary>
    void RemoveFriendRequest(int requestId)
    {
        G.FriendRequest.ReceivedRequests.RemoveAll(i => i.RequestId == requestId);
        _requestMap.Remove(requestId);
        Slots.RemoveItem(requestId);
        RefreshStatus();
    }

    private void OnVisitButton(GameObject sender)
    {
        int friendUid = sender.GetBoundParameter<int>();
        FriendTaskProcessor.VisitFriend(friendUid);
    }
}
