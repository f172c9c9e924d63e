/*
 * Shows the grow package offer: its store price, the total rubies it grants, whether it can be
 * bought, and one row per reward in a virtual scroll view. Rows are created on demand through the
 * scroll view's show and hide callbacks, which recycle slot objects through a pool. Claim state
 * comes from a bit mask on the user: bit 0 marks the purchase, and bit index+1 marks the reward of
 * row index as taken. Buying re-runs OnShow through the purchase callback. Claiming sends a
 * request and rebuilds the rows on success.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameCommon.Data;
using Core.Utility;
using System.Linq;

public class GrowPackageDialog : UiDialog
{
	public GrowPackageDialogAccessor Accessor;
	public int CharacterId;
	/// <summary>
	/// Pool of hidden slot objects. OnHideItem pushes onto it and OnShowItem takes from the end.
	/// </summary>
	readonly List<GameObject> _itemCache = new List<GameObject>();
	UIScrollVirtualView _slots;

	void Awake()
	{
		// Hooks the callbacks so rows added by ShowItems are built by OnShowItem and released by
		// OnHideItem.
		_slots = Accessor.Slots.GetComponent<UIScrollVirtualView>();
		_slots.OnShowItem = OnShowItem;
		_slots.OnHideItem = OnHideItem;
	}

	public override void OnShow(object param)
	{
		// First throws if the shop table has no grow package product.
		var product = ShopProduct.Table.Values.First(p => p.Type == ShopProductType.GrowPackage);
		Accessor.Description_PriceLabel.text = G.InAppPurchaseManager.GetStoreProductPrice(product.Id);

		// Counts only Ruby-type rewards, plus the buy reward when it is also rubies; e.g. rewards
		// of 100 and 200 rubies with a 300-ruby buy reward give 600.
		var rubyCount = GameRule.Data.GrowPackageRewards.Sum(p => p.Type == GoodsType.Ruby ? p.Value : 0);

		if (GameRule.Data.GrowPackageBuyReward.Type == GoodsType.Ruby)
			rubyCount += GameRule.Data.GrowPackageBuyReward.Value;

		Accessor.Description_SumRubyLabel.text = Nls.Format("총{0:#,###0}루비", rubyCount);

		Accessor.TipLabel.text = Nls.Format("유저레벨 {0}이하만 구입가능", GameRule.Data.GrowPackageLevelLimit) + ",\n" + Nls.Str("계정당 1회 구입가능");

		// Buying is allowed only while no progress bit is set and the user level is within the
		// limit, so any set bit, including bit 0 after purchase, disables it.
		UiUtility.SetButtonEnable(Accessor.BuyButton.gameObject, G.Uc.User.GrowPackageRewardProgress == 0 && G.Uc.User.Level <= GameRule.Data.GrowPackageLevelLimit);

		Accessor.BuyButton_LabelFront.text = G.Uc.User.GrowPackageRewardProgress == 0 ? Nls.Str("구매하기") : Nls.Str("구매완료");
		Accessor.BuyButton_LabelBack.text = Accessor.BuyButton_LabelFront.text;

		Accessor.CharacterPortrait.SetCharacterAsync(CharacterId, portrait =>
		{
			portrait.PlayAnimation("Idle2", true, false);
		});

		ShowItems();
	}

	void ShowItems()
	{
		// The offset is read before Clear and written back after the rows are re-added, so a
		// rebuild after a claim keeps the current scroll position.
		var viewOffset = _slots.ViewOffset;

		_slots.Clear();

		// Row 0 is the reward paid at purchase, and row i>0 maps to GrowPackageRewards[i-1]. Each
		// row is 80 units tall.
		for (var i = 0; i < GameRule.Data.GrowPackageRewards.Length + 1/*구매시 지급 아이템 표시용*/; ++i)
			_slots.AddItem(i, 80);

		_slots.ViewOffset = viewOffset;
	}

	private GameObject OnShowItem(int index)
	{
		GameObject go;

		// Reuses the most recently hidden slot when one exists. Only new instances need their drag
		// forwarders pointed at the scroll view; pooled ones keep that setting.
		if (_itemCache.Any())
		{
			go = _itemCache[_itemCache.Count - 1];
			go.SetActive(true);
			_itemCache.RemoveAt(_itemCache.Count - 1);
		}
		else
		{
			go = NGUITools.AddChild(_slots.gameObject, Accessor.SlotTemplate.gameObject);
			go.SetActive(true);

			var dragForwarders = go.GetComponentsInChildren<UIDragForwarder>(true);
			foreach (var dragForwarder in dragForwarders)
				dragForwarder.Target = _slots;
		}

		var slot = go.GetComponent<GrowPackageSlotTempalteAccessor>();
		// Stays 0 for row 0, so the level check below never locks that row by level.
		var reqLevel = 0;

		if (index == 0)
		{
			var rubyCount = GameRule.Data.GrowPackageBuyReward.Type == GoodsType.Ruby ? GameRule.Data.GrowPackageBuyReward.Value : 0;

			// Pivot, position and width are set in both branches because a pooled slot may last
			// have shown the other kind of row.
			slot.RequireLabel.pivot = UIWidget.Pivot.Left;
			slot.RequireLabel.transform.SetLocalPositionX(-268);
			slot.RequireLabel.width = 210;
			slot.RequireLabel.text = Nls.Str("구매즉시");
			slot.RequireNumberLabel.text = string.Empty;
			slot.RewardLabel.text = Nls.Format("루비 {0}개", rubyCount);
			slot.TakeButton.gameObject.SetActive(false);
			slot.TakeButtonLock.gameObject.SetActive(false);
		}
		else
		{
			var rubyCount = GameRule.Data.GrowPackageRewards[index - 1].Type == GoodsType.Ruby ? GameRule.Data.GrowPackageRewards[index - 1].Value : 0;
			reqLevel = GameRule.Data.GrowPackageRewardRequireLevels[index - 1];

			slot.RequireLabel.pivot = UIWidget.Pivot.Right;
			slot.RequireLabel.transform.SetLocalPositionX(-181);
			slot.RequireLabel.width = 90;
			slot.RequireLabel.text = Nls.Str("유저레벨");
			slot.RequireNumberLabel.text = Nls.Format("{0}달성", reqLevel);
			slot.RewardLabel.text = Nls.Format("루비 {0}개", rubyCount);
		}

		// Maps row index to bit index+1, leaving bit 0 for the purchase flag; e.g. row 3 checks
		// 1<<4 = 16.
		var bit = 1 << (index + 1); //Index 0는 이미 구입한 유저의 즉시보상
		if ((G.Uc.User.GrowPackageRewardProgress & bit) != 0)
		{
			slot.Lock.gameObject.SetActive(true);
			slot.TakeButton.gameObject.SetActive(false);
			slot.TakeButtonLock.gameObject.SetActive(false);
		}
		else
		{
			var buyFirstFlag = (G.Uc.User.GrowPackageRewardProgress & 1) != 0;
			// A row stays locked until the package is bought (bit 0) and the user reaches the
			// row's required level.
			var isLock = buyFirstFlag == false || G.Uc.User.Level < reqLevel;

			slot.Lock.gameObject.SetActive(false);
			slot.TakeButton.gameObject.SetActive(true);
			slot.TakeButtonLock.gameObject.SetActive(isLock);

			// The click is bound only for unlocked rows, and the bound index is read back in
			// OnTakeButtonClick.
			if (isLock == false)
				slot.TakeButton.BindOnClick(OnTakeButtonClick, index);
		}

		return go;
	}

	private void OnHideItem(int id, GameObject go)
	{
		go.SetActive(false);
		_itemCache.Add(go);
	}

	private void OnTakeButtonClick(GameObject go)
	{
		var index = go.GetBoundParameter<int>();

		StartCoroutine(ProcessTakeGrowPackageReward(index));
	}

	public void OnBuyButtonClick()
	{
		var product = ShopProduct.Table.Values.First(p => p.Type == ShopProductType.GrowPackage);
		// The completion callback re-runs OnShow to refresh the price, the button state and the
		// rows.
		G.InAppPurchaseManager.Purchase(product.Id, () => OnShow(null));
	}

	IEnumerator ProcessTakeGrowPackageReward(int index)
	{
		if (G.Comm == null)
			yield break;

		var call = new Communicator.Call	(new GameCommon.Message.PqTakeGrowPackageReward { RewardIndex = index });

		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

		// A non-negative reply code counts as success. The rows are then rebuilt from the user's
		// progress mask, and the popup lists the same reward that the row showed.
		if (call.Reply.Code >= 0)
		{
			ShowItems();

			G.UiManager.ShowModalRoot<ProductMessageBox>(new ProductMessageBox.Argument
			{
				Caption = Nls.Str("성장 패키지 보상"),
				Items = index > 0 ? GameRule.Data.GrowPackageRewards[index - 1].Yield().ToList() : GameRule.Data.GrowPackageBuyReward.Yield().ToList(),
				Message = Nls.Str("성장 패키지 보상이 우편함으로 지급되었습니다."),
			}, UiManager.ShowModalOption.BlackCurtain);
		}
	}
}
