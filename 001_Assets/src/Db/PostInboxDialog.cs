/*
 * Shows the player's inbox of posts with a SenderUid of zero in a virtual scroll list, and lets
 * the player take one post or all eligible posts. OnShow refreshes post data from the server when
 * a communicator exists, then rebuilds the list and can scroll to the last post. The scroll view
 * creates slot objects on demand through OnShowItem and destroys them through OnHideItem. The
 * _isTakingPosts flag is checked by both take handlers, which ignore clicks while it is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using GameCommon;
using UnityEngine;

public partial class PostInboxDialog : UiDialog
{
	#region Exposed attributes (Unity editor)
	public UILabel CaptionCountLabel;
	public UIScrollVirtualView Slots;
	public GameObject SlotTemplate;
	public GameObject EmptyNotice;
	public CharacterPortrait EmptyNoticeCharacterPortrait;
	public int EmptyNoticeCid;
	#endregion

	#region Internal variable
	/// <summary>
	/// OnShow resets this to false each time the dialog opens.
	/// </summary>
	private bool _isTakingPosts = false;
	private bool _isScrollToEnd = false;
	#endregion

	#region Per dialog processing
	public class Argument
	{
		public bool ScrollToEnd;
	}

	protected void Start ()
	{
		Slots.OnShowItem = OnShowItem;
		Slots.OnHideItem = OnHideItem;
    }

	public override void OnShow (object param)
	{
		var arg = (Argument)param;
		// A null argument means the list does not scroll to the end.
		_isScrollToEnd = arg != null && arg.ScrollToEnd;
		StartCoroutine (ProcessGetAndShowPost ());
		_isTakingPosts = false;
	}

    private IEnumerator ProcessGetAndShowPost() {
        if (G.Comm != null) {
            var call = new Communicator.Call(new PqReloadPostData());
            yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
            // A null reply message leaves ExpiredPostCountByCapacity unchanged; the list is shown
            // either way.
            var pr = (PrReloadPostData)call.Reply.Message;
            if (pr != null) {
                G.ExpiredPostCountByCapacity = pr.ExpiredPostCountByCapacity;
            }
        }
        ShowPost();
        if (_isScrollToEnd) {
            // Picks the last matching post in the enumeration order of G.Uc.Posts; Last() throws
            // InvalidOperationException when no post has SenderUid 0.
            Slots.SetViewPositionToItem(G.Uc.Posts.Where(p => p.Value.SenderUid == 0).Last().Key);
        }
    }
	#endregion

	#region Utility functions
	private void ShowPost()
	{
		// Only posts with SenderUid 0 are listed; the id list and 92.0f are handed to SyncItems.
		var idList = G.Uc.Posts.Where(p => p.Value.SenderUid == 0).Select(p => p.Key).ToList();
		Slots.SyncItems (idList, 92.0f);

		// The caption shows the count over a fixed 100. For example, 3 posts give "3 /
		// [ccaa88]100[-]", where the bracket tags colour the limit in NGUI markup.
		CaptionCountLabel.text = string.Format ("{0} / [ccaa88]{1}[-]", idList.Count, 100);

		EmptyNotice.SetActive (idList.Count == 0);
		if (idList.Count == 0) {
			// The empty-notice portrait loads asynchronously and loops its Idle animation once it
			// is ready.
			EmptyNoticeCharacterPortrait.SetCharacterAsync (EmptyNoticeCid, portrait => {
				portrait.PlayAnimation ("Idle", true, false);
			});
		}
	}
	#endregion

	#region VirtualScrollView function
	/// <summary>
	/// The scroll view calls this when post id becomes visible. It builds a slot from the template
	/// and fills it from G.Uc.Posts[id], which must contain id.
	/// </summary>
	private GameObject OnShowItem (int id)
	{
		// Create item.
		GameObject item = NGUITools.AddChild (Slots.gameObject, SlotTemplate);
		item.SetActive (true);

		// Extract information.
		var post = G.Uc.Posts [id];

        // Make slot.
        var accessor = item.GetComponent<PostSlotAccessor>();
        accessor.MessageLabel.SetClampedLabel(post.GetComment());
        accessor.ProductLabel.text = post.Goods.ToLocaleString();
        accessor.ProductSlot.Goods = post.Goods;
        // The count is hidden for character rewards.
        accessor.ProductSlot.CountLabel.gameObject.SetActive(post.Goods.Type != GoodsType.Character);
        // The post id is bound as the click parameter and read back in OnPostTakeButtonClick.
        accessor.TakeButton.gameObject.BindOnClick(OnPostTakeButtonClick, id);
        accessor.TimeLabel.text = DateTimeFormat.GetAfterString(post.ExpireTime, Clock.ServiceNow);
		accessor.GMIcon.spriteName = (post.SendReason == PostSendReason.Shop) ? "Slot_Shop" : "Slot_GM";
        // An empty remaining-time string also blanks its caption.
        if (String.IsNullOrEmpty(accessor.TimeLabel.text)) {
            accessor.TimeCaptionLabel.text = string.Empty;
        }

        // For proper drag forwarding.
        foreach (var df in accessor.gameObject.GetComponentsInChildren<UIDragForwarder>(true)) {
            df.Target = Slots;
        }

		item.SetActive (true);
		return item;
	}

	/// <summary>
	/// Slots are destroyed rather than pooled; OnShowItem builds them again when they come back
	/// into view.
	/// </summary>
	private void OnHideItem (int id, GameObject go)
	{
		Destroy (go);
	}

    private void OnPostTakeButtonClick(GameObject sender) {
        if (_isTakingPosts) {
            return;
        }

        var id = (int)UIEventListener.Get(sender).parameter;
        var temp = new List<int> { id };
        StartCoroutine(ProcessTakePosts(temp));
	}
	#endregion

	#region 계산 및 Inbox 접속 처리
	public void OnTakeAllButtonClick() {
        if (_isTakingPosts) {
            return;
        }
		StartCoroutine (ProcessTakePostAll ());
	}

	private IEnumerator ProcessTakePostAll()
	{
        // Take-all skips posts whose goods report ShouldUseGainPost, which leaves those posts for
        // the individual take button.
        var postIds = G.Uc.Posts.Where(p => p.Value.SenderUid == 0 && !p.Value.Goods.ShouldUseGainPost()).Select(p => p.Key).ToList();
        // Nothing is sent when no post qualifies.
        if (postIds.Any()) {
            yield return StartCoroutine(ProcessTakePosts(postIds));
		}
	}
	#endregion
}
