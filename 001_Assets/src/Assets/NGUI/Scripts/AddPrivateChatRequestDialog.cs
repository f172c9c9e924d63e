/*
 * Lists the user's friends that are not NPCs in a virtual scroll view so they can be invited to a
 * private chat channel. OnShow stores the channel, clears the uids invited so far and syncs the
 * list. The scroll view then calls OnShowItem to build each slot and OnHideItem to destroy it.
 * Clicking a slot's request button starts the chat manager's request coroutine and records the
 * uid. When the request finishes, the list is synced again, and any slot built for a recorded uid
 * gets the hide overlay and no click bindings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Core.Utility;

using GameCommon.Data;
using GameCommon.Message;


public class AddPrivateChatRequestDialog : UiDialog
{
    public class Argument
    {
        public long Channel;
    }

    public UILabel CaptionLabel;
    public UIScrollVirtualView Slots;
    public GameObject SlotTemplate;

    long _channel;
    readonly List<int> _alreadyRequestedUids = new List<int>();

    protected void Start()
    {
        Slots.OnShowItem = OnShowItem;
        Slots.OnHideItem = OnHideItem;
    }

    public override void OnShow(System.Object param)
    {
        var arg = (Argument)param;
        _channel = arg.Channel;
        _alreadyRequestedUids.Clear();
        ShowFriends();
    }

    void ShowFriends()
    {
        var friendsCandidates = G.Uc.Friends.Keys.Where(p => Npc.IsNotNpcUid(p)).ToList();
        Slots.SyncItems(friendsCandidates, 65f);
        // The count in the caption is the number of candidates over the per-channel user cap, so
        // 12 friends and a cap of 30 give " (12/30)".
        CaptionLabel.text = Nls.Format("{0} 초대하기", G.ChatManager.GetPrivateChannelName(_channel))
                            + string.Format(" ({0}/{1})", friendsCandidates.Count, GameRule.Data.ChatMaxUserCountPerChannel);
    }

    GameObject OnShowItem(int id)
    {
        var go = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
        go.SetActive(true);
        var d = G.UserDigestCache.Get(id);
        // A uid with no cached digest still returns an object, but an inactive and empty one, so
        // the view gets something for every id.
        if (d == null)
        {
        	go.SetActive(false);
        	return go;
        }
        
        var acc = go.GetComponent<AddPrivateChatRequestDialogSlotTemplateAccessor>();

        var characterSlotPrefab = acc.CharacterSlotPrefab.GetComponent<PrefabInstance>();
        var slot = characterSlotPrefab.GetInstance().GetComponent<CharacterSlot>();
        slot.CharacterId = d.MainItemCharacterId;
        
        acc.ProfileTexture.GetComponent<WebTexture>().Url = d.PhotoUrl;
        acc.UserName.text = d.Name;

        // Recorded uids show the overlay and skip every click binding below, so their slot offers
        // no second request in this showing.
        if (_alreadyRequestedUids.Contains(id))
        {
            acc.Hide.gameObject.SetActive(true);
        }
        else
        {
            acc.Hide.gameObject.SetActive(false);

            slot.BindClickToDetailDialog(true);

            Utility.BindOnClick(acc.ProfileTexture, OnVisitButton, id);

            // The uid is stored on the button object because the click handler receives only the
            // GameObject; OnAddRequestButtonClick reads it back.
            Utility.SetBoundParameter(acc.AddRequestButton.gameObject, id);
            Utility.BindOnClick(acc.AddRequestButton, OnAddRequestButtonClick);
        }

        // Passing true also reaches inactive children, so drags on any part of the slot scroll the
        // list.
        foreach (var forwarder in acc.gameObject.GetComponentsInChildren<UIDragForwarder>(true))
        {
            forwarder.Target = Slots;
        }

        go.SetActive(true);
        return go;
    }

    void OnHideItem(int id, GameObject go)
    {
        Object.DestroyObject(go);
    }

    void OnAddRequestButtonClick(GameObject go)
    {
        var uid = Utility.GetBoundParameter<int>(go);
        StartCoroutine(ProcessAddPrivateChatRequest(uid));
        // The uid is recorded as soon as the click happens, before the request coroutine has
        // finished.
        _alreadyRequestedUids.Add(uid);
    }

    IEnumerator ProcessAddPrivateChatRequest(int uid)
    {
        // Waiting for the request first means the list is synced again only after the server call
        // completes.
        yield return StartCoroutine(G.ChatManager.ProcessAddPrivateChatRequest(_channel, uid));
        ShowFriends();
    }

    void OnVisitButton(GameObject sender)
    {
        UiMessageBox.ShowQuestionBox(Nls.Str("방문하시겠습니까?"), Nls.Str("방문하기"), UiMessageBox.QuestionType.YesNo, delegate(UiMessageBox.QuestionResult result)
            {
                if (result == UiMessageBox.QuestionResult.Yes)
                {
                    // The uid bound to the profile texture is read only after the user answers
                    // Yes.
                    FriendTaskProcessor.VisitFriend(Utility.GetBoundParameter<int>(sender));
                }
            }, null);
    }
}
