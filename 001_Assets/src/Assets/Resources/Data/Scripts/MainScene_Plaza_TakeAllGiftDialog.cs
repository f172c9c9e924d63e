/*
 * Sums a batch of gifts into display slots. ConstructSlots counts characters by id, one per gift.
 * It sums soul stones by id using ValueExtra, and every other goods type by type using Value. It
 * then adds one slot per total in that order, pads the grid with empty slots up to ten children
 * and repositions it. OnHide destroys the slots so the next show starts empty.
 */
using System;
using GameCommon.Data;
using UnityEngine;
using System.Collections.Generic;

public class MainScene_Plaza_TakeAllGiftDialog : UiDialog
{
	public class Argument
	{
		public IEnumerable<Goods> Gifts;
	}

	public UIGrid SlotsRoot;
	public GameObject SlotTemplate;

	public override void OnShow(object param)
	{
		Argument argument = (Argument)param;
		ConstructSlots(argument.Gifts);
	}

	public override void OnHide()
	{
		Utility.DestroyChildAll(SlotsRoot.gameObject);
	}

	void ConstructSlots(IEnumerable<Goods> gifts)
	{
		var genericGoodsCounts = new Dictionary<GoodsType, int>();
		var soulStoneCounts = new Dictionary<int, int>();
		var cardCounts = new Dictionary<int, int>();

		foreach (var gift in gifts)
		{
			switch (gift.Type)
			{
				case GoodsType.Character:
					if (cardCounts.ContainsKey(gift.Value) == false)
						cardCounts[gift.Value] = 0;
					// Each character gift adds one, whatever its other fields hold.
					++cardCounts[gift.Value];
					break;

				case GoodsType.SoulStone:
					if (soulStoneCounts.ContainsKey(gift.Value) == false)
						soulStoneCounts[gift.Value] = 0;
					// Soul stones add ValueExtra: two gifts of stone 5 with extras 3 and 4 total
					// 7.
					soulStoneCounts[gift.Value] += gift.ValueExtra;
					break;

				default:
					if (genericGoodsCounts.ContainsKey(gift.Type) == false)
						genericGoodsCounts[gift.Type] = 0;
					// Other goods merge by type alone, so two gifts of one type with Values 100
					// and 50 become a single slot of 150.
					genericGoodsCounts[gift.Type] += gift.Value;
					break;
			}
		}

		// character slots
		foreach(int cardId in cardCounts.Keys)
		{
			GameObject slot_gameObject = NGUITools.AddChild(SlotsRoot.gameObject, SlotTemplate);
			slot_gameObject.SetActive(true);
			UILabel count= Utility.FindChildComponent<UILabel>(slot_gameObject, "CountLabel");
			// For characters the total goes on the CountLabel, and the goods itself is a plain
			// Character(cardId).
			count.text = cardCounts[cardId].ToString();
			var productSlot = Utility.FindChildComponent<ProductSlot>(slot_gameObject, "ProductSlotScaler/ProductSlot");
			productSlot.Goods = Goods.Character(cardId);
		}

		// soul stone slots
		foreach (int soulStoneId in soulStoneCounts.Keys)
		{
			var slot_gameObject = NGUITools.AddChild(SlotsRoot.gameObject, SlotTemplate);
			slot_gameObject.SetActive(true);
			var productSlot = Utility.FindChildComponent<ProductSlot>(slot_gameObject, "ProductSlotScaler/ProductSlot");
			// The total is narrowed to short; in an unchecked context a total above 32767 wraps.
			productSlot.Goods = Goods.SoulStone(soulStoneId, (short)soulStoneCounts[soulStoneId]);
		}

		// generic slots
		foreach (var goodsType in genericGoodsCounts.Keys)
		{
			var slot_gameObject = NGUITools.AddChild(SlotsRoot.gameObject, SlotTemplate);
			slot_gameObject.SetActive(true);
			var productSlot = Utility.FindChildComponent<ProductSlot>(slot_gameObject, "ProductSlotScaler/ProductSlot");
			productSlot.Goods = new Goods(goodsType, genericGoodsCounts[goodsType], 0);
		}

		// fill blank slots
		for (int ii = SlotsRoot.transform.childCount; ii < 10; ++ii)
		{
			var slot_gameObject = NGUITools.AddChild(SlotsRoot.gameObject, SlotTemplate);
			slot_gameObject.SetActive(true);
		}

		// The grid is repositioned once, after every child has been added.
		SlotsRoot.Reposition();
	}
}
