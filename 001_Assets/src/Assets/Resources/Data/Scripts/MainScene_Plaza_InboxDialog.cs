/*
 * Shows the gifts sent by one friend. OnShow stores the plaza scene and the friend uid and reads
 * the friend's cached digest; RefreshInbox then collects the ids of posts from that sender, and
 * ShowInbox fills the header and rebuilds the slot row. The first GetGroupPostBoxSize slots hold a
 * post or a blank, and the row is padded to four positions with extra slots that may carry a grade
 * label. Clicking a post runs the plaza scene's take routine and then rebuilds through
 * RefreshInbox. If an expired count exists for the friend, it is shown and a reset request is
 * sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using GameCommon.Message;

public class MainScene_Plaza_InboxDialog : UiDialog
{
	public class Argument
	{
		public MainScene_Plaza PlazaScene;
		public int FriendUid;
	}

	public UILabel CaptionExpiredCountLabel;
	public WebTexture UserProfileTexture;
	public UILabel UserName;
	public UILabel UserComment;

	public GameObject Products;
	public GameObject ProductTemplate;

	private MainScene_Plaza _plazaScene;
	private int _friendUid;
	private UserDigestData _friendInfo;
	/// <summary>
	/// Ids of posts from this friend, in the enumeration order of Posts; only the first
	/// groupPostBoxSize of them get slots.
	/// </summary>
	private List<int> _postIds;

	public override void OnShow(object param)
	{
		Argument argument = (Argument)param;
		_plazaScene = argument.PlazaScene;
		_friendUid = argument.FriendUid;
		_friendInfo = G.UserDigestCache.Get(argument.FriendUid);
		_postIds = new List<int>();
		RefreshInbox();
	}

	void RefreshInbox()
	{
		// RefreshInbox runs again after every taken gift, so the old ids are dropped first.
		_postIds.Clear();
		foreach (var kv in G.Uc.Posts)
		{
			if (kv.Value.SenderUid == _friendUid)
				_postIds.Add(kv.Key);
		}

		ShowInbox();
	}

	void ShowInbox()
	{
		UserProfileTexture.Url = _friendInfo.PhotoUrl;
		UserName.text = _friendInfo.Name;
		UserComment.text = String.IsNullOrEmpty(_friendInfo.Comment) == false ? _friendInfo.Comment : GameRule.Data.CommentInitial;
		
		int expiredCount;
		// The label shows a value only when the dictionary exists and has an entry for this
		// friend; once the entry is removed, later refreshes show 0 and send no further request.
		if (G.ExpiredPostCountByCapacity != null && G.ExpiredPostCountByCapacity.TryGetValue(_friendInfo.Uid, out expiredCount))
		{
			CaptionExpiredCountLabel.text = string.Format("{0}", expiredCount);
			StartCoroutine(ProcessResetExpiredPostCount(G.Uid, _friendInfo.Uid));
		}
		else
		{
			CaptionExpiredCountLabel.text = "0";
		}

		ShowInboxItems();
	}

	void ShowInboxItems()
	{
		Utility.DestroyChildAll(Products);
		// Slots step 176 apart from -276, so four slots sit at -276, -100, 76 and 252.
		int offsetX = -276;
		
		int groupPostBoxSize = G.Uc.User.GetGroupPostBoxSize();
		for (int ii = 0; ii < groupPostBoxSize; ++ii)
		{
			var product = NGUITools.AddChild(Products, ProductTemplate);
			product.SetActive(true);
			product.transform.localPosition = new Vector3(offsetX, 0, 0);
			offsetX += 176;

			// Positions without a post show the Blank child and get no click binding.
			if (_postIds.Count > ii)
			{
				Utility.FindChildComponent<UISprite>(product, "Frame").spriteName = "PostSlot_Frame";
				var productInner = Utility.FindChild(product, "Product");
				productInner.SetActive(true);
				var productSlot = Utility.FindChildComponent<ProductSlot>(productInner, "ProductSlot");
				var postId = _postIds[ii];
				var post = G.Uc.Posts[postId];
				productSlot.Goods = post.Goods;
				// The count label is hidden for Character goods.
				productSlot.CountLabel.gameObject.SetActive(post.Goods.Type != GoodsType.Character);
				var nameLabel = Utility.FindChildComponent<UILabel>(productInner, "TimeLabel");
				nameLabel.text = DateTimeFormat.GetAgoString(post.SentTime, Clock.ServiceNow);

				// Goods was just assigned, so .Value reads back post.Goods; reward bags also show
				// their name from RewardBag.Table, keyed by the goods Value.
				if (productSlot.Goods.Value.Type == GoodsType.RewardBag)
				{
					var nameLabel2 = Utility.FindChildComponent<UILabel>(productInner, "NameLabel");
					nameLabel2.gameObject.SetActive(true);
					nameLabel2.text = GameCommon.Data.RewardBag.Table[productSlot.Goods.Value.Value].Name;
				}

				// Every collider under the product slot is turned off, inactive ones included; the
				// click is bound to the outer product object below.
				foreach (var collider in productSlot.GetComponentsInChildren<BoxCollider>(true))
					collider.enabled = false;

				Utility.BindOnClick(product, OnProductClick, postId);
			}
			else
			{
				Utility.FindChild(product, "Blank").SetActive(true);
			}
		}
		
		// Pads the row to four positions; with a box size of 2, two extra slots follow, needing
		// sizes 3 and 4. If the box size is four or more, this loop adds nothing.
		for (int ii = 0; ii < 4 - groupPostBoxSize; ++ii)
		{
			var product = NGUITools.AddChild(Products, ProductTemplate);
			product.SetActive(true);
			product.transform.localPosition = new Vector3(offsetX, 0, 0);
			offsetX += 176;
			var extra = Utility.FindChild(product, "Extra");
			extra.SetActive(true);
			
			// The label appears only if some GroupPostBoxBaseSizes entry equals the needed size,
			// and it shows that entry's index: with sizes [2, 3, 4] and a needed size of 3, the
			// label shows 1.
			int requiredPostBoxSize = groupPostBoxSize + ii + 1;
			for (int jj = 0; jj < GameRule.Data.GroupPostBoxBaseSizes.Length; ++jj)
			{
				if (requiredPostBoxSize != GameRule.Data.GroupPostBoxBaseSizes[jj])
					continue;

				var vipLabel = Utility.FindChildComponent<UILabel>(extra, "VipLabel");
				vipLabel.gameObject.SetActive(true);
				vipLabel.text = Nls.Format("{0}등급 필요", jj);
				break;
			}
		}
	}

	void OnProductClick(GameObject sender)
	{
		int postId = Utility.GetBoundParameter<int>(sender);
		StartCoroutine(ProcessTakeGift(postId));
	}

	IEnumerator ProcessTakeGift(int postId)
	{
		if (G.Config.Sound)
			AudioController.Play("InboxSelect");
		G.ClearNewlyAddedItemList();
		G.ClearNewlyCollectedCardList();

		// Posts with SendReason MegaGacha use TakeSpecialGift; all other posts use TakeGift.
		IEnumerator takeGift = ((G.Uc.Posts[postId].SendReason == PostSendReason.MegaGacha) ?
			_plazaScene.TakeSpecialGift(postId) : _plazaScene.TakeGift(postId));

		yield return StartCoroutine(takeGift);
		// The inbox is rebuilt after the take routine finishes, whatever its outcome.
		RefreshInbox();
	}

	IEnumerator ProcessResetExpiredPostCount(int uid, int senderUid)
	{
		if (G.Comm == null)
			yield break;

		var call = new Communicator.Call(new PqResetExpiredPostCount { SenderUid = senderUid });
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));
		// A reply code of zero or less leaves the local count in place; the null check is repeated
		// because the dictionary is read again after the wait.
		if (call.Reply.Code <= 0 || G.ExpiredPostCountByCapacity == null)
			yield break;
		
		G.ExpiredPostCountByCapacity.Remove(senderUid);
	}
}
