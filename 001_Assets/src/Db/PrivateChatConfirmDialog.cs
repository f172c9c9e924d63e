/*
 * Dialog that lists incoming private chat requests and lets the user accept or decline each one.
 * OnShow keeps only the requests whose Uid passes the non-NPC check, and ShowRequests rebuilds the
 * virtual scroll list with one item per request. The scroll view calls OnShowItem to build a slot
 * from the cached user digest and binds the list index to its buttons. Accepting or declining runs
 * the chat manager's confirm coroutine, whose callback removes the request and rebuilds the list;
 * closing passes the changed flag to Hide.
 */
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

public class PrivateChatConfirmDialog : UiDialog
{
    #region Exposed attributes (Unity editor)
    public UILabel CaptionLabel;
    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;
    #endregion

    #region Internal variables
    /// <summary>
    /// Set when any confirm callback has run; it is reported to the caller through Hide.
    /// </summary>
    private bool _isChanged;
    /// <summary>
    /// Item ids in the scroll view are indices into this filtered list.
    /// </summary>
    private readonly List<GameCommon.Message.PrivateChatRequest> _requests = new List<GameCommon.Message.PrivateChatRequest>();
    #endregion

    #region Types
    public class Argument {
        /// <summary>
        /// GameCommon.Message.PrivateChatRequest
        /// </summary>
        public List<GameCommon.Message.PrivateChatRequest> Requests;
    }
    #endregion

    #region Show/hide
    protected void Start() {
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;
    }

    public override void OnShow(object param) {
        // param must be an Argument; a null Requests list just leaves the dialog empty.
        var arg = (Argument)param;
        _requests.Clear();
        if (arg.Requests != null) {
            foreach (var pr in arg.Requests) {
                if (GameCommon.Data.Npc.IsNotNpcUid(pr.Uid)) {
                    _requests.Add(pr);
                }
            }
        }
        ShowRequests();
    }

    private void ShowRequests() {
        Slots.Clear();
        for (int i = 0; i < _requests.Count; ++i) {
            // Each item id equals the request's current index, and each item uses a fixed size of
            // 65.
            Slots.AddItem(i, 65);
        }
        // For 3 requests and a limit of 10 the count reads " (3/10)".
        CaptionLabel.text = Core.Utility.Nls.Str("채널 초대 수락하기") + string.Format(" ({0}/{1})", _requests.Count, GameRule.Data.PrivateChatRequestMaxCount);
    }
    #endregion

    #region VirtualScrollView function
    private GameObject OnShowItem(int id) {
        // Create item.
        GameObject item = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
        item.SetActive(true);

        // Extract information.
        var request = _requests[id];
        var ud = G.UserDigestCache.Get(request.Uid);
        // With no cached digest the item is returned inactive, an empty slot, rather than null.
        if (ud == null) {
            item.SetActive(false);
            return item;
        }

        // Make slot.
        var accessor = item.GetComponent<PrivateChatConfirmDialogSlotTemplateAccessor>();

        var characterSlotPrefabInstance = accessor.CharacterSlotPrefab.GetComponent<PrefabInstance>();
        var characterSlot = characterSlotPrefabInstance.GetInstance().GetComponent<CharacterSlot>();
        characterSlot.CharacterId = ud.MainItemCharacterId;
        accessor.ProfileTexture.GetComponent<WebTexture>().Url = ud.PhotoUrl;
        accessor.UserName.text = ud.Name;
        accessor.ChannelCount.text = Core.Utility.Nls.Str("채널입장인원") + string.Format(" {0}/{1}", request.UserCount, GameRule.Data.ChatMaxUserCountPerChannel);
        characterSlot.BindClickToDetailDialog(true);
        accessor.ProfileTexture.BindOnClick(OnVisitButton, request.Uid);
        // The bound index is only valid until the list changes, which is why each removal rebuilds
        // all items.
        accessor.ConfirmOkButton.gameObject.SetBoundParameter(id);
        accessor.ConfirmOkButton.BindOnClick(OnConfirmOkButtonClick);
        accessor.ConfirmCancelButton.gameObject.SetBoundParameter(id);
        accessor.ConfirmCancelButton.BindOnClick(OnConfirmCancelButtonClick);

        // For proper drag forwarding.
        foreach (var df in accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true)) {
            df.Target = Slots;
        }

        item.SetActive(true);
        return item;
    }

    private void OnHideItem(int id, GameObject go) {
        // Items are destroyed when hidden and built again by OnShowItem when shown.
        Destroy(go);
    }

    private void OnConfirmOkButtonClick(GameObject go) {
        var index = go.GetBoundParameter<int>();
        StartCoroutine(ProcessConfirm(index, true));
    }

    private void OnConfirmCancelButtonClick(GameObject go) {
        var index = go.GetBoundParameter<int>();
        StartCoroutine(ProcessConfirm(index, false));
    }

    private IEnumerator ProcessConfirm(int index, bool ok) {
        var request = _requests[index];
        // The callback ignores result; the request is removed by reference, so it still works if
        // indices moved, and ShowRequests then renumbers the items.
        yield return StartCoroutine(G.ChatManager.ProcessConfirmPrivateChatRequest(request.RequestId, request.Channel, ok, result => {
            _isChanged = true;
            _requests.Remove(request);
            ShowRequests();
        }));
    }

    private void OnVisitButton(GameObject sender) {
        FriendTaskProcessor.VisitFriend(sender.GetBoundParameter<int>());
    }
    #endregion

    #region Button handler
    public void OnCloseButtonClick() {
        // Passes whether any request was accepted or declined during this showing.
        Hide(_isChanged);
    }
    #endregion
}
