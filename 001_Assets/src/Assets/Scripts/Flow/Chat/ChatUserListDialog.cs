/*
 * Shows the members of one chat channel in a virtualized scroll list. OnShow stores the channel id
 * and type from its Argument, clears _alreadyRequestedUids and starts ProcessGetUsers, which
 * requests the channel's uids and passes them to ShowUserList. The scroll view then calls
 * OnShowItem to build a slot for each visible uid and OnHideItem to destroy it. Start wires those
 * two callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;

public class ChatUserListDialog : UiDialog
{
	#region Serialized members

	public class Argument
	{
		public long Channel;
		public ChatChannelType Type;
	}

	public UILabel CaptionLabel;
	public UIScrollVirtualView Slots;
	public GameObject SlotTemplate;

	#endregion

	#region Member variables

	private long _channel;
	private ChatChannelType _type;

	/// <summary>
	/// A uid in this list gets its Hide overlay shown and no click bindings; it is emptied on every
	/// OnShow.
	/// </summary>
	private readonly List<int> _alreadyRequestedUids = new List<int>();

	#endregion

	#region Unity methods & callbacks

	protected void Start()
	{
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;
	}

	#endregion

	#region Dialog methods

	public override void OnShow(object param)
	{
		var argv = (Argument) param;
		_channel = argv.Channel;
		_type = argv.Type;

		_alreadyRequestedUids.Clear();
		StartCoroutine(ProcessGetUsers());
	}

	#endregion

	//-------------------------------------------------------------------------
	// ProcessGetUsers
	//-------------------------------------------------------------------------
	private IEnumerator ProcessGetUsers()
	{
		// With no communicator no request is made; a null reply likewise leaves the list and
		// caption unchanged.
		if (G.Comm == null)
			yield break;

		var call = new Communicator.Call(new PqGetChatChannelUsers
		                                              	{
															Channel = _channel,
															Type = _type,
		                                              	});
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

		var res = (PrGetChatChannelUsers) call.Reply.Message;
		if (res == null)
			yield break;

		ShowUserList(res.Uids);
	}

	//-------------------------------------------------------------------------
	// ShowUserList
	//-------------------------------------------------------------------------
	private void ShowUserList(HashSet<int> uids)
	{
		Slots.SyncItems(uids, 65);

		// Names the guild, or the private channel's name from ChatManager, then count and limit:
		// 12 uids with a limit of 30 read " (12/30)".
		CaptionLabel.text =
			Nls.Format("{0} 참여목록", _type == ChatChannelType.Guild ? Nls.Str("길드") : G.ChatManager.GetPrivateChannelName(_channel)) +
			string.Format(" ({0}/{1})", uids.Count, GameRule.Data.ChatMaxUserCountPerChannel);
	}

	#region Event handlers

	/// <summary>
	/// Another user with no cached digest gets an inactive slot, so the row stays blank. The local
	/// user is filled from G.Uc and G.AuthPhotoUrl; their main character id stays 0 if the item at
	/// MainItemId isn't found.
	/// </summary>
	private GameObject OnShowItem(int id)
	{
		var slot = NGUITools.AddChild(Slots.gameObject, SlotTemplate);
		slot.SetActive(true);

		var userData = G.UserDigestCache.Get(id);
		if (userData == null && id != G.Uid)
		{
			slot.SetActive(false);
			return slot;
		}
		
		var accessor = slot.GetComponent<ChatUserListDialogSlotTemplateAccessor>();
		var characterSlotTemplate = accessor.CharacterSlotPrefab.GetComponent<PrefabInstance>();
		var characterSlot = characterSlotTemplate.GetInstance().GetComponent<CharacterSlot>();

		var mainCharacterId = 0;
		UserItem userCharacter;
		if (id == G.Uid && G.Uc.Items.TryGetValue(G.Uc.User.MainItemId, out userCharacter))
			mainCharacterId = userCharacter.CharacterId;

		characterSlot.CharacterId = id != G.Uid ? userData.MainItemCharacterId : mainCharacterId;
		accessor.ProfileTexture.GetComponent<WebTexture>().Url = id != G.Uid ? userData.PhotoUrl : G.AuthPhotoUrl;
		accessor.UserName.text = id != G.Uid ? userData.Name : G.Uc.User.Name;

		if (_alreadyRequestedUids.Contains(id))
		{
			accessor.Hide.gameObject.SetActive(true);
		}
		else
		{
			accessor.Hide.gameObject.SetActive(false);

			// 클릭액션 설정
			characterSlot.BindClickToDetailDialog(true);

			// Only other users get the visit click, with their uid bound to the profile picture.
			if (id != G.Uid)
				Utility.BindOnClick<int>(accessor.ProfileTexture, OnVisitButton, id);
		}

		// Points every UIDragForwarder in the slot, including inactive ones, at the scroll view.
		var forwarders = accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true);
		foreach (var forwarder in forwarders)
			forwarder.Target = Slots;

		slot.SetActive(true);

		return slot;
	}

	private void OnHideItem(int id, GameObject go)
	{
		DestroyObject(go);
	}

    /// <summary>
    /// Visits only on Yes, reading the uid that OnShowItem bound to the clicked object.
    /// </summary>
    private  void OnVisitButton(GameObject sender)
    {
        UiMessageBox.ShowQuestionBox(
            Nls.Str("방문하시겠습니까?"), 
            Nls.Str("방문하기"), 
            UiMessageBox.QuestionType.YesNo, 
            result =>
                    {
                        if (result == UiMessageBox.QuestionResult.Yes)
                            FriendTaskProcessor.VisitFriend(Utility.GetBoundParameter<int>(sender));
                    });
    }

	#endregion
}
