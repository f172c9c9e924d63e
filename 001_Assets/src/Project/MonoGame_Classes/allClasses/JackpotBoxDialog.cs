/*
 * Runs the jackpot box shop dialog for one shop product. OnShow resolves the product and the
 * festival box for the user's register country, then builds the reward list and forces a first
 * server query for box states. After that, Update re-queries at most once per interval through
 * UpdateAndShowJackpotBoxes, whose coroutine sends PqGetJackpotBoxInfo and passes the reply to
 * ShowJackpotBoxes, which creates or reuses one JackpotBoxSlot per display order. A buy click
 * checks the key count against the price before sending PqBuyJackpotBox. Polling stays off while
 * the slot dictionary or product is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;

public class JackpotBoxDialog : UiDialog
{
	/// <summary>
	/// Passed as the OnShow parameter. ProductId selects the ShopProduct row, and OnBuyJackpotBox
	/// runs after a successful purchase once the result dialog has closed.
	/// </summary>
	public class Argument
	{
		public int ProductId;
		public Action OnBuyJackpotBox;
	}

	public JackpotBoxDialogAccessor Accessor;

	/// <summary>
	/// Entries are created in ShowJackpotBoxes and kept across polls so slots are reused. The
	/// pair's Key is compared with each reply to detect a box that was reset.
	/// </summary>
	private Dictionary<int, KeyValuePair<int, JackpotBoxSlot>> _jackpotBoxSlots; // Key: display_order, Value: 운영 api jackpot_box_id 그리고 해당 display_order의 slot

	private DateTime _lastUpdateTime;
	/// <summary>
	/// Set to three seconds in Awake. It serves both as the poll period and as the time over which
	/// a slot animates its count down.
	/// </summary>
	private TimeSpan _updateInterval;
	private Action _onBuyJackpotBox;
	private ShopProduct _product;

	protected void Awake()
	{
		_updateInterval = new TimeSpan(0, 0, 3);
	}

	protected void Update()
	{
		// Update runs every frame, and the throttle inside UpdateAndShowJackpotBoxes decides
		// whether a server query actually starts.
		if (_product == null)
		{
			return;
		}

		UpdateAndShowJackpotBoxes(_product.Type);
	}

	public override void OnShow(object param)
	{
		var arg = (Argument)param;

		_product = ShopProduct.Table.TryGet(arg.ProductId);

		if (_product == null)
		{
			return;
		}

		// The festival box supplies the reward lists and the total item count; without one the
		// dialog hides itself before any slot state is created.
		var festivalBox = FestivalManager.Instance.JackpotBoxContext.GetFestivalJackpotBox(G.Uc.User.RegisterCountry, _product.Type);

		if (festivalBox == null)
		{
			Hide();
			return;
		}

		_onBuyJackpotBox = arg.OnBuyJackpotBox;

		// The dictionary must exist before the forced update below, which returns early while it
		// is null.
		_jackpotBoxSlots = new Dictionary<int, KeyValuePair<int, JackpotBoxSlot>>();

		UpdateAndShowJackpotBoxes(_product.Type, true);
		ShowAllItemList(festivalBox.JackpotItems, festivalBox.NormalItems);

		Accessor.JackpotKeyInfo_Label.text = Nls.Format("{0}개", G.Uc.User.JackpotKey);
		// Joins the localized names of the jackpot items for the reset description, e.g. items A
		// and B give "A, B".
		var jackpotItemList = string.Join(", ", festivalBox.JackpotItems.Select(p => p.Goods.ToLocaleString()).ToArray());
		Accessor.JackpotKeyDescLabel.text = Nls.Format("각 상자는 {0}이 당첨된 경우 리셋됩니다.", jackpotItemList);
		Accessor.JackpotKeyDescLabel.text += "\n" + Nls.Format("대박 상자 열쇠는 {0}까지 모아서 사용할 수 있습니다.", GameRule.Data.JackpotKeyMax);
	}

	public override void OnHide()
	{
		Clear();
	}

	private void Clear()
	{
		Utility.DestroyChildAll(Accessor.JackpotBox_Boxes);
		Utility.DestroyChildAll(Accessor.ItemList_Labels);
	}

	private void ShowAllItemList(RewardItem[] jackpotItems, RewardItem[] normalItems)
	{
		// Labels stack downward from y 146 in steps of 44, jackpot items first, and index carries
		// on across both loops; e.g. two jackpot items and one normal item land at 146, 102 and
		// 58. The prefixed NGUI color tags set jackpot rows apart from normal ones.
		Utility.DestroyChildAll(Accessor.ItemList_Labels);

		const int yStart = 146;
		const int yGap = 44;

		var index = 0;

		foreach (var jackpotItem in jackpotItems)
		{
			var itemInfo = NGUITools.AddChild(Accessor.ItemList_Labels, Accessor.ItemList_Label.gameObject);
			itemInfo.SetActive(true);
			Utility.SetLocalPositionY(itemInfo.transform, yStart - yGap * index);
			itemInfo.GetComponent<UILabel>().text = "[f9b001]" + jackpotItem.Goods.ToLocaleString();
			++index;
		}

		foreach (var normalItem in normalItems)
		{
			var itemInfo = NGUITools.AddChild(Accessor.ItemList_Labels, Accessor.ItemList_Label.gameObject);
			itemInfo.SetActive(true);
			Utility.SetLocalPositionY(itemInfo.transform, yStart - yGap * index);
			itemInfo.GetComponent<UILabel>().text = "[f4d5b1]" + normalItem.Goods.ToLocaleString();
			++index;
		}
	}

	private void UpdateAndShowJackpotBoxes(ShopProductType type, bool forceUpdate = false)
	{
		if (_jackpotBoxSlots == null || _product == null)
		{
			return;
		}

		// A query starts only when forced or when more than _updateInterval has passed since the
		// last start. The timestamp is taken when the coroutine starts, not when its reply
		// arrives, so a slow reply does not push back the next poll.
		if (forceUpdate || _lastUpdateTime.Add(_updateInterval) < Clock.ServiceNow)
		{
			StartCoroutine(ProcessUpdateAndShowJackpotBoxes(type));
			_lastUpdateTime = Clock.ServiceNow;
		}
	}

	private IEnumerator ProcessUpdateAndShowJackpotBoxes(ShopProductType type)
	{
		var festival = FestivalManager.Instance.JackpotBoxContext.GetFestivalJackpotBox(G.Uc.User.RegisterCountry, type);

		if (festival == null)
		{
			yield break;
		}

		// A negative reply code or an empty box list ends the coroutine silently, leaving the
		// slots as they were.
		var call = new Communicator.Call(new PqGetJackpotBoxInfo {ShopProductType = type});
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

		if (call.Reply.Code >= 0)
		{
			var pr = (PrGetJackpotBoxInfo)call.Reply.Message;

			if (pr.JackpotBoxInfos == null || pr.JackpotBoxInfos.Count == 0)
			{
				yield break;
			}

			ShowJackpotBoxes(pr.JackpotBoxInfos);
		}
	}

	private void ShowJackpotBoxes(List<JackpotBoxInfo> jackpotBoxInfos)
	{
		var festival = FestivalManager.Instance.JackpotBoxContext.GetFestivalJackpotBox(G.Uc.User.RegisterCountry, _product.Type);

		if (festival == null)
		{
			return;
		}

		const int xStart = -228;
		const float xGap = 238f;

		var index = 0;

		// Boxes are laid out by DisplayOrder from x -228 in steps of 238, so three boxes sit at
		// -228, 10 and 248.
		foreach (var data in jackpotBoxInfos.OrderBy(j => j.DisplayOrder))
		{
			KeyValuePair<int, JackpotBoxSlot> slotBuyer;

			if (_jackpotBoxSlots.TryGetValue(data.DisplayOrder, out slotBuyer))
			{
				var jackpotBoxId = slotBuyer.Key;

				// A different box id at the same display order means that box was reset. The slot
				// is kept but re-keyed, and ActivateTime makes JackpotBoxSlot disable its button
				// and show the reset notice until then.
				if (data.JackpotBoxId != jackpotBoxId)
				{
					// KeyValuePair is an immutable struct, so a new pair replaces the stored entry
					// instead of editing it.
					slotBuyer = new KeyValuePair<int, JackpotBoxSlot>(data.JackpotBoxId, slotBuyer.Value);
					_jackpotBoxSlots[data.DisplayOrder] = slotBuyer;

					slotBuyer.Value.ActivateTime = Clock.ServiceNow.AddSeconds(5); // 5초 후부터 활성화됨
				}
			}
			else
			{
				// This is the first time this display order has been seen, so a slot is cloned
				// from the template and becomes active at once.
				var jackpotBox = NGUITools.AddChild(Accessor.JackpotBox_Boxes, Accessor.JackpotBox_BoxTemplate);
				jackpotBox.SetActive(true);

				var slot = jackpotBox.GetComponent<JackpotBoxSlot>();
				slot.Init(festival.TotalItemCount, data.RemainingCount, _product.Price);

				slotBuyer = new KeyValuePair<int, JackpotBoxSlot>(data.JackpotBoxId, slot);
				_jackpotBoxSlots.Add(data.DisplayOrder, slotBuyer);

				slotBuyer.Value.ActivateTime = Clock.ServiceNow;
			}

			var jackpotBoxSlot = slotBuyer.Value;

			jackpotBoxSlot.gameObject.transform.localPosition = new Vector3(xStart + (xGap * index), 0f, 0f);
			// Rebinding on every poll points the button at the current box id, so a click after a
			// reset buys from the new box.
			jackpotBoxSlot.UpdateRemainingCount(data.RemainingCount, _updateInterval);
			jackpotBoxSlot.BuyButton.BindOnClick(OnBuyJackpotBoxButtonClick, data.JackpotBoxId);

			++index;
		}

		// Shifts the container by 119 for each box short of three to keep fewer boxes centred;
		// e.g. two boxes move it to x 119, and three leave it at 0.
		Utility.SetLocalPositionX(Accessor.JackpotBox_Boxes.transform, 119 * (3 - index));
	}

	public void OnJackpotBoxInfoButtonClick()
	{
		G.UiManager.ShowModalRoot<ContentsInfoDialog>(
			new ContentsInfoDialog.Argument
			{
				Caption = Nls.Str("대박상자 도움말"),
				DescTitle = Nls.Str("대박상자는?"),
				Desc = Nls.Str("매일 주어지는 열쇠로 대박상품을 뽑을 수 있는 뽑기 입니다") + "\n" +
						Nls.Str("누군가 대박상자를 열때마다 1개씩 줄어듭니다. 100/100 --> 99/100…") + "\n" +
						Nls.Str("대박상품이 뽑히는 즉시 상자는 다시 100/100으로 초기화 됩니다.") + "\n" +
						Nls.Str("오른쪽, 가운데, 왼쪽 상자가 준비되어 있습니다.") + "\n" +
						Nls.Str("남은 상자가 적다는 것은 대박 상품의 확률이 높다는 뜻 입니다."),
				Tip = Nls.Str("매일매일 지급되는 열쇠를 놓치지 마세요.") + "\n" +
						Nls.Str("열쇠를 모아 두었다가 한번에 투자하는 것도 훌륭한 전략입니다.")
			}, UiManager.ShowModalOption.BlackCurtain);
	}

	private void OnBuyJackpotBoxButtonClick(GameObject sender)
	{
		// This is the box id bound to the button in ShowJackpotBoxes.
		var jackpotBoxId = sender.GetBoundParameter<int>();

		// 클라 검사
		if (G.Uc.User.JackpotKey < _product.Price)
		{
			UiMessageBox.ShowMessageBox(Nls.Str("열쇠가 필요합니다."), Nls.Str("알림"));
			return;
		}

		// Only the key count is checked here; the server reply decides the outcome.
		StartCoroutine(ProcessBuyJackpotBox(_product.Id, jackpotBoxId));
	}

	private IEnumerator ProcessBuyJackpotBox(int productId, int jackpotBoxId)
	{
		// The request carries the product and the chosen box id. A negative reply code ends the
		// coroutine with no message.
		var call = new Communicator.Call(new PqBuyJackpotBox {ProductId = productId, JackpotBoxId = jackpotBoxId});
		yield return StartCoroutine(G.ChannelSend(call, SendOption.Normal));

		if (call.Reply.Code >= 0)
		{
			var pr = (PrBuyJackpotBox)call.Reply.Message;

			// FromServer 구매 성공후 당첨 아이템 받기 실패했다고 판단
			if (pr.Item.Type == GoodsType.None)
			{
				// The forced update reloads box states so the reset slot picks up its new id.
				UiMessageBox.ShowMessageBox(
					Nls.Str("다른 유저가 당첨 상품을 획득해 상자가 리셋되었습니다.") + "\n" +
					Nls.Str("(열쇠는 소모되지 않습니다.)"),
					Nls.Str("구매 실패"));

				UpdateAndShowJackpotBoxes(_product.Type, true);
				yield break;
			}

			var festival = FestivalManager.Instance.JackpotBoxContext.GetFestivalJackpotBox(G.Uc.User.RegisterCountry, _product.Type);

			// The result reel is filled from all festival rewards, jackpot items first.
			// IsJackpotItem matches the won item by goods type and value.
			var dummyGoodsList = new List<Goods>();
			dummyGoodsList.AddRange(festival.JackpotItems.Select(j => j.Goods));
			dummyGoodsList.AddRange(festival.NormalItems.Select(j => j.Goods));

			var dlg = G.UiManager.ShowModalRoot<JackpotResultDialog>(new JackpotResultDialog.Argument
			{
				IsJackpotItem = festival.JackpotItems.Any(j => j.Goods.Type == pr.Item.Type && j.Goods.Value == pr.Item.Value),
				TargetGoods = pr.Item,
				DummyGoodsList = dummyGoodsList
			}, UiManager.ShowModalOption.BlackCurtain);

			if (dlg != null)
			{
				// Waiting for the result dialog to close makes the key label and the callback
				// update only after the animation.
				yield return StartCoroutine(dlg.WaitForHide());
			}

			Accessor.JackpotKeyInfo_Label.text = Nls.Format("{0}개", G.Uc.User.JackpotKey);

			if (_onBuyJackpotBox != null)
			{
				_onBuyJackpotBox();
			}
		}
	}
}
