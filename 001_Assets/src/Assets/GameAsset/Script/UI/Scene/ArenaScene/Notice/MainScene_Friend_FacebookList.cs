/*
 * Lists the user's Facebook friends who also have a game account, in a virtual scroll view sorted
 * by the drop-down. On show, PrepareListAndShow asks the server for the game uids of friends not
 * yet mapped and writes them back into G.AuthFriendMap. It then loads user digests and keys them
 * by uid in _userMap. ShowItems queues one row per user; the view calls OnShowItem to build a row
 * and OnHideItem to destroy it. Changing the sort reorders _userMap's values and rebuilds the
 * rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;
using Nls = Core.Utility.Nls;

public class MainScene_Friend_FacebookList : TabPage
{
    // ------ global or static or constant 변수는 camelCase 사용하지 않음
    #region Variables

    // serialize variables
    public UILabel CountLabel;
    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;

    public SortDropDown SortDropDown;
    
    // runtime variables
    Dictionary<int, UserDigestData> _userMap = new Dictionary<int, UserDigestData>();

    #endregion

    public override void OnPageLoad()
    {
        // The view callbacks and the sort handler are wired once at load; rows are then created on
        // demand through these callbacks.
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;

        SortDropDown.ValueChanged = OnSortDropDownValueChanged;
    }

    public override void OnPageShow(object parameter)
    {
        StartCoroutine(PrepareListAndShow());
    }

    public override void OnPageShowDone()
    {
        G.ActivePageNavigator.SetCurrentPageParameter(
            "Friend",
            new MainScene_Friend.Argument { TabIndex = 0 });
    }

    IEnumerator PrepareListAndShow()
    {
        if (G.AuthFriendMap != null)
        {
            // Only friends whose Uid is still 0 are sent, so friends resolved earlier are not
            // asked for again.
            var call = new Communicator.Call(new PqFacebookFriendsUids
            {
                AuthIds = G.AuthFriendMap.Where(f => f.Value.Uid == 0).Select(f => f.Key).ToList()
            });
            yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

            // A negative reply code counts as failure; _userMap is then built from the uids
            // already known before this call.
            if (call.Reply.Code >= 0)
            {
                var pr = (PrFacebookFriendsUids)call.Reply.Message;
                if (pr?.Uids != null)
                {

                    yield return StartCoroutine(G.UserDigestCache.Ensure(pr.Uids, UserDigestCache.DataType.Others));

                    foreach (var uid in pr.Uids)
                    {
                        UserDigestData userDigest = G.UserDigestCache.Get(uid);
                        // A returned uid is written back only if its digest exists and carries a
                        // Facebook id present in the friend map.
                        if (userDigest != null && !string.IsNullOrEmpty(userDigest.FacebookId) && G.AuthFriendMap.ContainsKey(userDigest.FacebookId))
                        {
                            G.AuthFriendMap[userDigest.FacebookId].Uid = uid;
                        }
                    }
                }
                // Loads digests for every mapped friend, including those resolved on earlier
                // shows.
                yield return StartCoroutine(G.UserDigestCache.Ensure(G.AuthFriendMap.Where(f => f.Value.Uid != 0).Select(f => f.Value.Uid), UserDigestCache.DataType.Others));
            }

            // Friends without a uid or without a cached digest are left out; ToDictionary needs
            // each uid to occur once.
            _userMap = G.AuthFriendMap
                .Where(x => x.Value.Uid != 0)
                .Select(i => G.UserDigestCache.Get(i.Value.Uid))
                .Where(d => d != null)
                .ToDictionary(x => x.Uid, x => x);
        }
        else
        {
            // With no friend map the list is emptied, so the page shows zero friends.
            _userMap.Clear();
        }

        ShowItems();
    }

    void ShowItems()
    {
        Slots.Clear();

        var list = _userMap.Values.ToList();
        // The drop-down value is cast to a sort criterion, and the sorted order sets the row
        // order; each row is queued by uid with a height of 92.
        list.Sort(Data.UserSort.GetSimpleComparison((Data.UserSort.Criteria)SortDropDown.Value));

        for (int i = 0; i < list.Count; ++i)
            Slots.AddItem(list[i].Uid, 92f);

        RefreshStatus();
    }

    void RefreshStatus()
    {
        CountLabel.text = Nls.Format("페북 친구 {0}명", _userMap.Count);
    }

    GameObject OnShowItem(int id)
    {
        var go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
        var accessor = go.GetComponent<FacebookFriendSlotAccessor>();
        // The id is the uid queued in ShowItems, so it keys _userMap directly.
        var data = _userMap[id];

        Utility.FindChildComponent<WebTexture>(accessor.Photo, "ProfileTexture").Url = data.PhotoUrl;
        // Falls back to ??? when the digest's Facebook id is not in the friend map; the label then
        // reads FacebookName(GameName).
        string fbName = "???";
        if (G.AuthFriendMap.ContainsKey(data.FacebookId))
        {
            fbName = G.AuthFriendMap[data.FacebookId].Name;
        }
        accessor.NameLabel.text = $"{fbName}({data.Name})";
        accessor.TimeLabel.text = DateTimeFormat.GetAgoString(data.LastOnlineTime, Clock.ServiceNow);

        // An empty comment shows the game's default initial comment.
        var messageText = string.IsNullOrEmpty(data.Comment)
            ? GameRule.Data.CommentInitial
            : data.Comment;

        UiUtility.SetClampedLabel(accessor.Comment_Label, messageText);

        Utility.BindOnClick(accessor.VisitButton.gameObject, OnVisitButton, data.Uid);
        
        // The request button gets a click handler only when a group request can be sent; otherwise
        // it is dimmed to 0.3 alpha and left without a handler.
        if (FriendTaskProcessor.CheckSendRequest(data.Uid, FriendRequestType.GroupRequest) == ResultCode.SUCCESS)
            Utility.BindOnClick(accessor.RequestButton.gameObject, OnGroupRequestButtonClick, data.Uid);
        else
            Utility.SetChildWidgetContentAlpha(accessor.RequestButton.gameObject, 0.3f);

        // Drags on child widgets are forwarded to the scroll view, so dragging a row scrolls the
        // list.
        foreach (var dragForwarder in accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true))
        {
            dragForwarder.Target = Slots;
        }

        Utility.BindOnClick(go, CharacterDetailDialog.FriendBoundDetailDialogHandler, data.Uid);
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

    void OnGroupRequestButtonClick(GameObject sender)
    {
        int uid = sender.GetBoundParameter<int>();
        var user = G.UserDigestCache.Get(uid);

        // After a successful request, the view is asked to refresh that uid's row.
        FriendTaskProcessor.SendRequest(uid, user.Name, FriendRequestType.GroupRequest,
            completed: ret => { if (ret) Slots.RefreshItem(uid); });
    }

    private void OnVisitButton(GameObject sender)
    {
        int friendUid = sender.GetBoundParameter<int>();
        FriendTaskProcessor.VisitFriend(friendUid);
    }
}
