/*
 * Plays the result animation after a jackpot box purchase. A horizontal reel of 11 slots scrolls
 * while the box opens, then stops with the won goods in a fixed slot, followed by fireworks and a
 * summary panel. OnShow pads and shuffles the reel goods and starts ProcessShow, which restarts
 * the tween driving the per-frame scroll step. Update moves the reel by that step and refills the
 * slots, shifted by one, each time a slot width is passed. A skip request cuts the timed waits
 * short and speeds up the remaining animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using Holoville.HOTween;
using UnityEngine;

public class JackpotResultDialog : UiDialog
{
	public class Argument
	{
		public bool IsJackpotItem;
		public Goods TargetGoods;
		public List<Goods> DummyGoodsList; // 슬롯 구성 시 필요한 Goods들
	}

	private const float SlotSize = 138.0f;
	private const int SlotCount = 11;
	/// <summary>
	/// After entering, the target takes this many reel shifts. It appears at index 10 and, after
	/// seven shifts, rests at index 4, at x = -562 + 4 × 138 = -10.
	/// </summary>
	private const int SlotRightCount = 7;

	public JackpotResultDialogAccessor Accessor;
	public GameObject[] FireworkEffects;
	public string JackpotStartSound;
	public string JackpotOpenSound;

	private List<JackpotResultDialogSlotTemplateAccessor> _slotItems;
	private List<Goods> _items;
	private int _itemIndex;
	private Goods _targetGoods;
	/// <summary>
	/// Stays at -1 while the reel spins freely. It becomes 0 on the first slot shift after the
	/// tween completes and then counts up; the target is drawn at slot Count minus this value.
	/// </summary>
	private int _targetCount;

	/// <summary>
	/// Value is the distance the reel moves left on each frame; the sequence built in Awake
	/// animates it.
	/// </summary>
	private TweenObject<float> _tweenObject;
	private Sequence _slotAnimationTweener;

	private bool _isSlotAnimation;
	private float _slotsPosition;
	private bool _isSkipRequested;

	public void Awake()
	{
		_tweenObject = new TweenObject<float>
		{
			Value = 20f
		};

		// AutoKill(false) keeps the sequence alive so ProcessShow can Restart it on every show.
		_slotAnimationTweener = new Sequence(new SequenceParms()
			.AutoKill(false)
			.UpdateType(UpdateType.FixedUpdate));
		_slotAnimationTweener.Append(TweenUtility.TweenTo(_tweenObject, "Value", 20f, 1f, true, 0f, 1, LoopType.Restart, true, EaseType.EaseOutCubic));
	}

	public override void OnShow(object param)
	{
		var arg = (Argument)param;

		Accessor.LastUI_Label.text = Nls.Format("{0}", arg.TargetGoods.ToLocaleString());
		Accessor.LastUI_Description.text = arg.IsJackpotItem ? Nls.Str("당첨 상품 획득") : Nls.Str("일반 상품 획득");

		_targetGoods = arg.TargetGoods;
		SetSlot(Accessor.LastUI_TargetSlot, arg.TargetGoods);

		// _items refers to the caller's list, so padding appends to it. With fewer than 11 goods,
		// random picks are added until there are 11, e.g. 7 rewards gain 4 duplicates; the shuffle
		// then makes a new list. An empty list fails on its first index.
		_items = arg.DummyGoodsList;

		var dummyCount = 0;
		while (_items.Count < SlotCount)
		{
			_items.Add(arg.DummyGoodsList[UnityEngine.Random.Range(0, arg.DummyGoodsList.Count)]);
			dummyCount++;
		}

		_items = _items.Shuffle().ToList();

		Utility.DestroyChildAll(Accessor.Firework_Effects);
		Accessor.DaeParkBox_take01.SetActive(false);
		Accessor.DaeParkBox_take02.SetActive(false);
		Accessor.LastUI.SetActive(false);
		Accessor.BoxSpine.Initialize();
		Accessor.BoxSpine.gameObject.SetActive(true);

		StartCoroutine(ProcessShow());
	}

	private IEnumerator ProcessShow()
	{
		// Resets the reel state so a repeated show spins again. A timeScale of 2 lets the
		// one-second tween fit the 0.5 s wait, and Complete then ends it, including after a skip.
		_targetCount = -1;
		_tweenObject.Value = 20f;

		_slotAnimationTweener.timeScale = 2f;
		_slotAnimationTweener.Restart();
		_isSlotAnimation = true;

		_isSkipRequested = false;

		Utility.SetLocalPositionY(Accessor.Content.transform, 0f);
		Utility.SetLocalPositionY(Accessor.LastUI_TargetSlot.transform, 15f);
		Utility.SetLocalPositionY(Accessor.Slots.transform, 0f);
		Accessor.Slots.GetComponent<UIPanel>().alpha = 1;

		Accessor.BoxSpine.timeScale = 1f;
		// Clearing the name first means assigning Activate counts as a change even if it was
		// already set.
		Accessor.BoxSpine.animationName = null;
		Accessor.BoxSpine.animationName = "Activate";
		Accessor.DaeParkBox_take01.SetActive(true);
		Accessor.DaeParkBox_take01.GetComponent<ParticleSystem>().Play();
		AudioController.Play(JackpotStartSound);

		yield return StartCoroutine(WaitForSecondsOrSkip(0.5f));

		_slotAnimationTweener.Complete();
		yield return StartCoroutine(WaitForSecondsOrSkip(0.1f));

		Accessor.DaeParkBox_take02.SetActive(true);
		Accessor.DaeParkBox_take02.GetComponent<ParticleSystem>().Play();

		// 0.2초 후에 0.3초에 걸쳐 슬롯들을 가림
		var tweener = TweenUtility.TweenTo(Accessor.Slots.GetComponent<UIPanel>(), "alpha", 0f, 0.3f, false, 0.2f);

		yield return StartCoroutine(WaitForSecondsOrSkip(0.9f));

		// A skip during any wait lands here: the effects stop, and the box and alpha tweens run
		// three times faster.
		if (_isSkipRequested)
		{
			AudioController.Stop(JackpotStartSound);
			Accessor.DaeParkBox_take01.SetActive(false);
			Accessor.DaeParkBox_take02.SetActive(false);
			Accessor.BoxSpine.timeScale = 3f;
			tweener.timeScale = 3f;
		}

		StartCoroutine(ProcessShowFirework());
		AudioController.Play(JackpotOpenSound);

		// Raises the content by 100 over 0.5 s to make room for the LastUI panel.
		TweenUtility.TweenTo(Accessor.Content.transform, "localPosition", new Vector3(0, 100, 0), 0.5f);
		TweenUtility.TweenTo(Accessor.LastUI_TargetSlot.transform, "localPosition", new Vector3(0, 115, 0), 0.5f);
		TweenUtility.TweenTo(Accessor.Slots.transform, "localPosition", new Vector3(0, 100, 0), 0.5f);
		Accessor.LastUI.SetActive(true);
	}

	private IEnumerator ProcessShowFirework()
	{
		// Five random firework prefabs spawn 0.4 s apart at random spots within ±320 by ±180. All
		// are destroyed 1.4 s after the last one spawns.
		for (var i = 0; i < 5; i++)
		{
			var particlePrefab = FireworkEffects[UnityEngine.Random.Range(0, FireworkEffects.Length)];
			var go = NGUITools.AddChild(Accessor.Firework_Effects, particlePrefab);
			go.transform.localPosition = CommonUtil.RandomVector3Range(new Vector3(-320, -180), new Vector3(320, 180));
			go.GetComponent<ParticleSystem>().Play();
			go.SetActive(true);

			var renderQueueModifier = go.GetComponent<RenderQueueModifier>();
			if (renderQueueModifier != null)
			{
				renderQueueModifier.Target = Accessor.Firework_FrontDepth;
			}

			yield return new WaitForSeconds(0.4f);
		}

		yield return new WaitForSeconds(1f);
		Utility.DestroyChildAll(Accessor.Firework_Effects);
	}

	public void Update()
	{
		if (_isSlotAnimation)
		{
			UpdateSlots();
		}
	}

	private void UpdateSlots()
	{
		if (_slotItems == null)
		{
			InitSlots();
		}

		// Once the reel has moved a full slot left, it jumps back one slot width and each slot
		// takes the next index's goods, so the strip looks continuous. _itemIndex walks the window
		// through _items modulo its count.
		if (_slotsPosition <= -SlotSize)
		{
			_slotsPosition += SlotSize;

			for (var i = 0; i < _slotItems.Count; i++)
			{
				if (_targetCount != -1 && i == (_slotItems.Count - _targetCount))
				{
					SetSlot(_slotItems[i], _targetGoods);
				}
				else
				{
					SetSlot(_slotItems[i], _items[(i + _itemIndex) % _items.Count]);
				}
			}

			_itemIndex++;

			if (_slotAnimationTweener.isComplete && _targetCount == -1)
			{
				_targetCount = 0;
			}
			else if (_targetCount != -1)
			{
				_targetCount++;

				if (_targetCount > SlotRightCount)
				{
					_targetCount = -1;
					_isSlotAnimation = false;
				}
			}
		}

		// After stopping, the position resets to 0 so the slots line up with their laid-out x
		// positions.
		if (_isSlotAnimation)
		{
			_slotsPosition -= _tweenObject.Value;
		}
		else
		{
			_slotsPosition = 0;
		}

		Utility.SetLocalPositionX(Accessor.Slots.transform, _slotsPosition);
	}

	private void InitSlots()
	{
		_slotsPosition = 0f;
		_slotItems = new List<JackpotResultDialogSlotTemplateAccessor>();

		for (var i = 0; i < SlotCount; ++i)
		{
			var slotGo = NGUITools.AddChild(Accessor.Slots, Accessor.SlotTemplate.gameObject);
			var slotAccessor = slotGo.GetComponent<JackpotResultDialogSlotTemplateAccessor>();

			_slotItems.Add(slotAccessor);
			slotGo.SetActive(true);
			// Slots start at x -562 and are spaced 138 apart, so the 11 slots span -562 to 818.
			Utility.SetLocalPositionX(slotGo.transform, -562 + i * SlotSize);
			SetSlot(slotAccessor, _items[i]);
		}
	}

	private void SetSlot(JackpotResultDialogSlotTemplateAccessor accessor, Goods goods)
	{
		// The frame is hidden for goods of type Free.
		accessor.Frame.gameObject.SetActive(goods.Type != GoodsType.Free);
		accessor.ProductSlot.Goods = goods;
	}

	private IEnumerator WaitForSecondsOrSkip(float seconds)
	{
		var t = 0f;

		// Counting frame time instead of using WaitForSeconds lets a skip be noticed on the next
		// frame. Once a skip is set, every later wait returns at once.
		while (t <= seconds)
		{
			if (_isSkipRequested)
			{
				yield break;
			}

			t += Time.deltaTime;
			yield return null;
		}
	}

	public void OnSkipButtonClick()
	{
		_isSkipRequested = true;
	}
}
