/*
 * Runs the end-of-battle reward reveal. OnShow picks a victory, defeat or no-result coroutine, and
 * each one first builds one key per base reward and one box per combined reward, then plays its
 * own splash and box animation. After the boxes are shown and shaken, each click on a closed box
 * spends a key and reveals the goods at the front of _rewardCombineds. When the keys run out, the
 * rest are shown dimmed and the buy-more and done buttons appear. A buy-more purchase goes through
 * a confirm dialog and a server call, then grants one more key or opens every remaining box.
 * _skipper drives most tweens and waits so a touch can hurry the sequence, and OnDoneButtonClick
 * hands _rewardResults to G.GameContext before hiding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Message;
using Holoville.HOTween;
using TemplateTable;
using static TutorialToolkit;
using UnityEngine;
using Core.Utility;
using GameCommon.Model;
using CommonUtility = Core.Utility;

public class GameSelectRewardDialog : UiDialog
{
	/// <summary>
	/// Per-box view state built in ProcessBuildItems. IsOpened marks boxes opened with a key or by
	/// a purchase; boxes only revealed dimmed by OpenRemainBoxes keep it false. ArrowTweener is
	/// created paused and not auto-killed, so EnableArrowOnTheBox can restart and pause the same
	/// tween repeatedly.
	/// </summary>
	public class RewardBox
	{
		public GameObject Root;
		public ProductSlot Slot;
		public UISprite Icon;
		public UISpine IconSpine;
		public UISprite Arrow;
		public ParticleSystem Effect;
		public bool IsOpened;
		public Tweener ArrowTweener;
	}

	/// <summary>
	/// Input passed to OnShow. Null reward lists are treated as empty. A BuyMoreProductId other
	/// than the additional-reward product is reset to 0, which hides the buy-more path.
	/// </summary>
	public class Argument
	{
		public GameResult Result;
		public List<Goods> Rewards;
		public List<Goods> RewardMores;
		public int BuyMoreProductId;
		public string DoneButtonText;
		public bool IsQuickPlay;
	}

	public GameObject Keys;
	public GameObject KeyTemplate;
	public GameObject RewardBoxes;
	public GameObject RewardBoxTemplate;
	public GameObject BuyMoreButton;
	public GameObject DoneButton;
	public UILabel DoneButtonLabel;
	public GameObject DiscountNotice;
	public UILabel DiscountNoticeLabel;
	public ParticleSystem[] BoxEffects; // 열리기 전, 열어둠, 닫히기 전, 닫아둠
	public UISpine SplashAnimation;
	public UISprite SplashCover;
	public UILabel SplashText;
	public GameObject SplashTextOffset;

	/// <summary>
	/// Y position the boxes gather at before shaking; the no-result flow also places the boxes here
	/// before the shake starts.
	/// </summary>
	private const float CenterPosY = 130f;

	private GameResult _result;
	private List<Goods> _rewards;
	private List<Goods> _rewardMores;
	/// <summary>
	/// Queue of goods still to be revealed, with base rewards first and extra rewards after them.
	/// OpenRewardBox always takes the head, so what a click reveals depends on click order, not on
	/// which box was clicked.
	/// </summary>
	private List<Goods> _rewardCombineds;
	/// <summary>
	/// Goods that OnDoneButtonClick commits to G.GameContext.Rewards. It starts as a copy of
	/// _rewards and grows with each purchased extra.
	/// </summary>
	private List<Goods> _rewardResults;
	private bool _isQuickPlay;
	private int _maxKeyCount;
	private int _keyUseCount;
	private List<GameObject> _keys;
	private List<RewardBox> _rewardBoxes;
	private int _buyMoreProductId;
	/// <summary>
	/// While true, OnRewardBoxClick ignores clicks so boxes can't be opened during the intro
	/// animation.
	/// </summary>
	private bool _waitForAnimation;

	private TweenerSkipper _skipper;

	/// <summary>
	/// Number of extras bought so far, used both as the price tier and as the index into
	/// _rewardMores. Example: with 3 base rewards, _rewardResults holds 3 at first, so the index is
	/// 0; after one purchase it holds 4, so the index is 1.
	/// </summary>
	private int RewardMoreIndex
	{
		get { return _rewardResults.Count - _rewards.Count; }
	}

	public override void OnShow(object param)
	{
		// The cast throws if param is not an Argument.
		var arg = (Argument)param;
		_result = arg.Result;
		_rewards = arg.Rewards ?? new List<Goods>();
		_rewardMores = arg.RewardMores ?? new List<Goods>();
		_rewardCombineds = _rewards.Concat(_rewardMores).ToList();
		_rewardResults = new List<Goods>(_rewards);
		_isQuickPlay = arg.IsQuickPlay;

		// Kills a skipper left over from an earlier showing of this dialog before creating a fresh
		// one, so old skip state does not leak into this run.
		if (_skipper != null)
			_skipper.Kill();
		_skipper = new TweenerSkipper();
		_skipper.Initialize();

		DoneButtonLabel.text = (string.IsNullOrEmpty(arg.DoneButtonText)) ? Core.Utility.Nls.Str("결과창으로 가기") : arg.DoneButtonText;
		// Runs after _rewardResults is set, because the price label reads RewardMoreIndex, which
		// is 0 at this point.
		SetupBuyMoreProduct(arg.BuyMoreProductId);

		if( _result == GameResult.Victory )
			StartCoroutine(ProcessShowVictory());
		else if( _result == GameResult.Defeat )
			StartCoroutine(ProcessShowDefeat());
		else
			StartCoroutine(ProcessShowGameResultNone());
	}

	public override void OnBackButtonClick()
	{
	}

	IEnumerator ProcessShowVictory()
	{
		// Boxes and keys must exist before any splash or box animation touches _rewardBoxes.
		yield return StartCoroutine(ProcessBuildItems());

		_waitForAnimation = true;
		ShowCover();
		// Resets any skip requested during the build, so the splash plays from its start.
		_skipper.StopSkip();

		yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModelAndSet(SplashAnimation, "GameSpine/EndSequence/ModelVictory", true));

		SplashAnimation.gameObject.SetActive(true);
		SplashAnimation.transform.localPosition = Vector3.down * 30f;
		// The animation is chosen from the stage type and grade, and its length drives the delay
		// below.
		SplashAnimation.animationName = SpineHelper.GetResultAnimationName(G.GameContext.StageDesc.Type, true, G.GameContext.ResultStat.StageGrade);

		float splashDuration = SplashAnimation.skeleton.Data.FindAnimation(SplashAnimation.animationName).Duration;

		SpineHelper.BindSlotWithGameObject(SplashAnimation, "text", SplashText.gameObject);
		SplashText.text = Core.Utility.Nls.Str("전투 승리");
		SplashText.effectColor = new Color(11f/255f, 78f/255f, 117f/255f);
		SplashTextOffset.transform.SetLocalPositionY(-30f);

		// Moves on after 10% of the splash length; the splash keeps playing and is hidden during
		// the last shake round.
		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, splashDuration * 0.1f);

		// With no goods at all there is nothing to open, so the dialog closes without going
		// through OnDoneButtonClick.
		if (!_rewardCombineds.Any())
		{
			Hide();
			yield break;
		}

		yield return StartCoroutine(ProcessShowAndShakeBoxes());

		Keys.SetActive(true);

		// With no base rewards no keys were built, so no click could trigger OnAllKeyUsed; it is
		// called directly to reveal the extras and show the buttons.
		if (!_rewards.Any())
		{
			OnAllKeyUsed();
		}

		_skipper.StopSkip();
		_waitForAnimation = false;
	}

	/// <summary>
	/// Defeat flow: the boxes are not clickable here. It shows every combined reward in list order
	/// over defeat boxes, floats them up while fading them out, and then hides. It waits through
	/// CoroutineUtil rather than _skipper and hides without writing G.GameContext.Rewards.
	/// </summary>
	private IEnumerator ProcessShowDefeat()
	{
		yield return StartCoroutine(ProcessBuildItems());

		_waitForAnimation = true;
		ShowCover();

		yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModelAndSet(SplashAnimation, "GameSpine/EndSequence/ModelDefeated", true));

		SplashAnimation.gameObject.SetActive(true);
		SplashAnimation.transform.localPosition = Vector3.up * 15f;
		SplashAnimation.animationName = "Defeated";

		float splashDuration = SplashAnimation.skeleton.Data.FindAnimation("Defeated").Duration;

		SpineHelper.BindSlotWithGameObject(SplashAnimation, "text", SplashText.gameObject);
		SplashText.text = Core.Utility.Nls.Str("전투 패배");
		SplashText.effectColor = new Color(140f/255f, 23f/255f, 23f/255f);
		SplashTextOffset.transform.SetLocalPositionY(15f);

		// Waits for a quarter of the defeat animation before the boxes appear.
		yield return CoroutineUtil.WaitForSecondsOnIndependentTimeScale(splashDuration * 0.25f);

		if (!_rewardCombineds.Any())
		{
			Hide();
			yield break;
		}

		RewardBoxes.SetActive(true);

		foreach (var box in _rewardBoxes)
		{
			var boxIcon = box.Icon;
			boxIcon.spriteName = "Img_Box_Defeated";
			Transform boxTf = box.Root.transform;
			boxTf.localScale = Vector3.one * 0.01f;
			boxTf.TweenTo("localScale", Vector3.one, 0.1f);
		}

		yield return CoroutineUtil.WaitForSecondsOnIndependentTimeScale(0.1f);

		for (int i = 0; i < _rewardBoxes.Count; ++i)
		{
			ProductSlot boxProduct = _rewardBoxes[i].Slot;
			boxProduct.Goods = _rewardCombineds[i];
			boxProduct.gameObject.SetActive(true);
			SetProductSlotAlphaTransition(boxProduct, 0f, 1f, 0.5f);
		}

		yield return CoroutineUtil.WaitForSecondsOnIndependentTimeScale(0.5f);
		yield return CoroutineUtil.WaitForSecondsOnIndependentTimeScale(1f);

		foreach (var box in _rewardBoxes)
		{
			var boxProduct = box.Slot;
			// Over 2 seconds each slot rises to y 120 while fading out; the 3-second wait below
			// outlasts that tween before Hide.
			boxProduct.transform.TweenTo("localPosition", Vector3.up*120f, 2f);
			SetProductSlotAlphaTransition(boxProduct, 1f, 0f, 2f);
		}
		yield return CoroutineUtil.WaitForSecondsOnIndependentTimeScale(3f);

		Hide();
	}

	/// <summary>
	/// No-result flow: no splash is loaded. The boxes start at the center height and then run the
	/// same show-and-shake and key steps as a victory.
	/// </summary>
	private IEnumerator ProcessShowGameResultNone()
	{
		yield return StartCoroutine(ProcessBuildItems());

		_waitForAnimation = true;
		ShowCover();

		foreach (var box in _rewardBoxes)
		{
			box.Root.transform.SetLocalPositionY(CenterPosY);
		}

		if (!_rewardCombineds.Any())
		{
			Hide();
			yield break;
		}

		yield return StartCoroutine(ProcessShowAndShakeBoxes());

		Keys.SetActive(true);

		if (!_rewards.Any())
		{
			OnAllKeyUsed();
		}

		_waitForAnimation = false;
	}

	private void ShowCover()
	{
		SplashCover.gameObject.SetActive(true);
		SplashCover.color = new Color(0f, 0f, 0f, 0f);
		// A quick play gets a fully opaque cover; otherwise alpha ends at 200/255 (about 0.78).
		float alpha = (_isQuickPlay) ? 1f : 200f / 255f;
		SplashCover.TweenTo("color", new Color(0f, 0f, 0f, alpha), 0.05f);

		UiFitInfo info = UiUtility.GetUiFitInfo();
		// Sized 2 pixels past the fitted UI area so no edge of the screen is left uncovered.
		SplashCover.width = info.AffectedWidth + 2;
		SplashCover.height = info.AffectedHeight + 2;
	}

	[System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2101:MethodMustNotContainMoreLinesThan", Justification = "NotYet")]
	IEnumerator ProcessShowAndShakeBoxes()
	{
		RewardBoxes.SetActive(true);

		foreach (var boxTf in _rewardBoxes.Select(box => box.Root.transform))
		{
			boxTf.localScale = Vector3.one * 0.01f;
			// Pops each box from 1% to full scale with an overshoot ease.
			_skipper.CreateTweenTo(boxTf, "localScale", Vector3.one, 0.1f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutBack);
		}

		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.1f);

		// Shuffle rewards
		List<Goods> displayRewards = new List<Goods>(_rewardCombineds);
		for (int i = 0; i < displayRewards.Count; ++i)
		{
			int idx = UnityEngine.Random.Range(i, displayRewards.Count - i);
			Goods tmp = displayRewards[i];
			displayRewards[i] = displayRewards[idx];
			displayRewards[idx] = tmp;
		}

		for (int i = 0; i < displayRewards.Count; ++i)
		{
			ProductSlot boxProduct = _rewardBoxes[i].Slot;
			boxProduct.Goods = displayRewards[i];
			boxProduct.gameObject.SetActive(true);
			// Slots start 80 units above the box and fade in over 0.6 s. Effect index 0 is the
			// first entry of BoxEffects.
			boxProduct.transform.localPosition = Vector3.up * 80f;
			SetProductSlotAlphaTransition(boxProduct, 0f, 1f, 0.6f);
			SetRewardBoxEffect(i, 0);
		}

		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 1.1f); // 박스 뒤집히기 전 보여지는 시간

		for (int i = 0; i < displayRewards.Count; ++i)
		{
			_rewardBoxes[i].Icon.spriteName = "Img_Box02";
			_skipper.CreateTweenTo(_rewardBoxes[i].Slot.transform, "localPosition", Vector3.zero, 1f);
		}
		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.5f); // 보상 정보가 나타난 후 보여지는 시간 ( 0.5초 )

		for (int i = 0; i < displayRewards.Count; ++i)
		{
			_rewardBoxes[i].Icon.spriteName = "Img_Box01";
			// Hides the reward slots and switches each box to effect 2 before the boxes move.
			_rewardBoxes[i].Slot.gameObject.SetActive(false);
			SetRewardBoxEffect(i, 2);
		}

		// Move box to center
		var centerPos = new Vector3(0, CenterPosY, 0);
		var xDeltaList = new List<float>();
		for (int i = 0; i < displayRewards.Count; ++i)
		{
			// Records each box's original x before it is tweened to the center, so the last shake
			// round can send it back to its own column.
			xDeltaList.Add(_rewardBoxes[i].Root.transform.localPosition.x);
			_skipper.CreateTweenTo(_rewardBoxes[i].Root.transform, "localPosition", centerPos, 0.4f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutCubic);
			// Staggers the boxes 0.1 s apart as they move to the center.
			yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.1f);
		}

		// Vibrate
		for (int j = 0; j < 3; j++)
		{
			for (int i = 0; i < displayRewards.Count; i++)
			{
				// Each shake is a random offset up to 30 units on x and y, tweened out to +offset
				// and then to -offset over 1/28 s each.
				Vector3 shakeVector = new Vector3(UnityEngine.Random.Range(-30f, 30f), UnityEngine.Random.Range(-30f, 30f), 0);
				_skipper.CreateTweenTo(_rewardBoxes[i].Root.transform, "localPosition", centerPos + shakeVector, 1 / 28f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutCubic);
				// While skipping, the per-box waits are dropped so all shake tweens are queued at
				// once.
				if (!_skipper.IsSkipping)
				{
					// The wait is split across the boxes, so a full pass of one round's out-moves
					// takes about 0.05 s whatever the box count. Example: with 4 boxes each wait
					// is 0.0125 s.
					yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.05f / displayRewards.Count);
				}

				_skipper.CreateTweenTo(_rewardBoxes[i].Root.transform, "localPosition", centerPos - shakeVector, 1 / 28f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic);
				if (!_skipper.IsSkipping)
				{
					yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.05f / displayRewards.Count);
				}

				// On the third and last round each box lights up and moves to y 260 at its
				// recorded x, and the splash is hidden.
				if (j == 2)
				{
					SplashAnimation.gameObject.SetActive(false);
					_rewardBoxes[i].Icon.spriteName = "Img_Box01_Activated";
					_skipper.CreateTweenTo(_rewardBoxes[i].Root.transform, "localPosition", new Vector3(xDeltaList[i], 260, 0f), 0.5f,
						false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutCubic);
				}
			}
		}

		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.5f);

		for(int i=0; i<displayRewards.Count; ++i)
		{
			// Effect 1 plus the bouncing arrow mark every box as ready to be clicked.
			SetRewardBoxEffect(i, 1);
			EnableArrowOnTheBox(i, true);
		}
	}

	/// <summary>
	/// Sets _skipper to skip mode. The main steps call StopSkip afterwards, so a touch hurries at
	/// most the current stretch.
	/// </summary>
	public void OnTouchToSkipClick()
	{
		_skipper.StartSkip();
	}

	/// <summary>
	/// Builds one key per base reward and one box per combined reward, in that order. The yield for
	/// each box's spine load means the boxes appear over several frames.
	/// </summary>
	IEnumerator ProcessBuildItems()
	{
		BuildKeys(_rewards.Count);

		_rewardBoxes = new List<RewardBox>();
		// Example: 3 boxes get x offsets -230, 0 and 230.
		float[] boxOffsets = GetBoxOffsets(_rewardCombineds.Count);
		for (int i = 0; i < _rewardCombineds.Count; ++i)
		{
			GameObject go = NGUITools.AddChild(RewardBoxes, RewardBoxTemplate);
			go.SetActive(true);
			go.transform.localPosition = new Vector3(boxOffsets[i], 0, 0);

			RewardBox rewardBox = new RewardBox
			{
				Root = go,
				Slot = go.FindChildComponent<PrefabInstance>("ProductSlot").GetInstance().GetComponent<ProductSlot>(),
				Icon = go.FindChildComponent<UISprite>("Icon"),
				IconSpine = go.FindChildComponent<UISpine>("IconSpine"),
				Arrow = go.FindChildComponent<UISprite>("Arrow"),
				IsOpened = false,
				Effect = null,
				ArrowTweener = null
			};
			yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModelAndSet(rewardBox.IconSpine, "GameSpine/EndSequence/ModelBox",
				true));

			// The arrow bobs 15 units up and squashes to (0.8, 1.2) on an endless yoyo loop. It
			// starts paused and AutoKill(false) keeps it alive for later Restart and Pause calls.
			rewardBox.ArrowTweener = HOTween.To(rewardBox.Arrow.transform, 0.5f, new TweenParms()
				.AutoKill(false)
				.Ease(EaseType.Linear)
				.Loops(-1, LoopType.Yoyo)
				.Prop("localPosition", Vector3.up * 15f, true)
				.Prop("localScale", new Vector3(0.8f, 1.2f, 1f))
				.Pause(true));

			_rewardBoxes.Add(rewardBox);
			// The box index is bound as the click parameter, which OnRewardBoxClick reads back to
			// find its RewardBox.
			go.BindOnClick(OnRewardBoxClick, i);
		}
	}

	/// <summary>
	/// Centers count items 230 units apart around x 0. Example: count 4 gives an offset of -345, so
	/// the items sit at -345, -115, 115 and 345; count 0 gives an empty array.
	/// </summary>
	private static float[] GetBoxOffsets(int count)
	{
		float offset = -230f * (count - 1) * 0.5f;
		return Enumerable.Range(0, count)
			.Select(i => i*230f + offset)
			.ToArray();
	}

	private void BuildKeys(int count)
	{
		// Destroys the keys of an earlier build, such as the base keys when the single purchased
		// key is built.
		if (_keys != null)
		{
			foreach (GameObject go in _keys)
				Destroy(go);
		}
		// Resetting the use count here means the purchased key can be spent with the same click
		// logic as the base keys.
		_keyUseCount = 0;
		_maxKeyCount = count;
		_keys = new List<GameObject>();

		const float keyOffset = 250f;
		// Same centering as GetBoxOffsets with 250-unit spacing. Example: 2 keys sit at -125 and
		// 125.
		float offset = -keyOffset * (count - 1) * 0.5f;

		for (int i = 0; i < count; ++i)
		{
			GameObject go = NGUITools.AddChild(Keys, KeyTemplate);
			go.SetActive(true);
			go.transform.localPosition = new Vector3(i * keyOffset + offset, 0, 0);
			_keys.Add(go);
		}

		Keys.FindChildComponent<UILabel>("Count").text = _keys.Count.ToString();
	}

	/// <summary>
	/// Stores the product id and fills the buy-more labels with the price for the current
	/// RewardMoreIndex. It is called again from ProcessShowMenuButton so the price follows the
	/// number of purchases.
	/// </summary>
	void SetupBuyMoreProduct(int buyMoreProductId)
	{
		_buyMoreProductId = buyMoreProductId;

		ShopProduct buyMoreProduct = ShopProduct.Table.TryGet(buyMoreProductId);

		switch (buyMoreProductId)
		{
			case EidTable.ShopProduct.RewardAdditional: // 5 Reward
				{
					BuyMoreButton.FindChildComponent<UILabel>("Label").text = Core.Utility.Nls.Format("{0}개를 사용해 한 번 더 열기",
						G.Uc.GetProductPrice(buyMoreProduct, RewardMoreIndex));
					BuyMoreButton.FindChildComponent<UILabel>("CountIcon").text = string.Format("{0}",
						G.Uc.GetProductPrice(buyMoreProduct, RewardMoreIndex));
				}
				break;

			default:
				// Any other product is treated as having no buy-more offer; later code checks for
				// 0 to skip the purchase.
				_buyMoreProductId = 0;
				break;
		}

		if (buyMoreProduct != null)
		{
			float discountRate = G.Uc.GetDailyFirstDiscountRate(buyMoreProduct);
			DiscountNotice.gameObject.SetActive(discountRate > 0);
			// The "#%" format turns a rate of 0.3 into "30%".
			DiscountNoticeLabel.text = Core.Utility.Nls.Format("매일 첫 구매시 {0} 할인!", discountRate.ToString("#%"));
		}
	}

	/// <summary>
	/// Replaces a box's particle effect. particleIndex picks an entry of BoxEffects, and -1 leaves
	/// the box with no effect.
	/// </summary>
	private void SetRewardBoxEffect(int index, int particleIndex)
	{
		if (_rewardBoxes[index].Effect != null)
		{
			Destroy(_rewardBoxes[index].Effect);
		}

		if (particleIndex == -1)
		{
			_rewardBoxes[index].Effect = null;
			return;
		}

		var effect = (ParticleSystem)Instantiate(BoxEffects[particleIndex]);
		effect.transform.parent = _rewardBoxes[index].Root.transform;
		// Reuses the template's local offset, so the effect sits at the same place on every box.
		effect.transform.localPosition = BoxEffects[particleIndex].transform.localPosition;
		effect.transform.localScale = Vector3.one;
		effect.transform.localRotation = Quaternion.identity;

		// Points the render-queue modifier at the box icon so the effect is drawn relative to that
		// sprite.
		effect.GetComponent<RenderQueueModifier>().Target = _rewardBoxes[index].Icon;

		_rewardBoxes[index].Effect = effect;
	}

	void OnRewardBoxClick(GameObject sender)
	{
		// Clicks are dropped during animations, on boxes already opened, and once every key is
		// used.
		if (_waitForAnimation) return;

		int index = sender.GetBoundParameter<int>();

		if (_rewardBoxes[index].IsOpened)
			return;

		if (_keyUseCount >= _maxKeyCount)
			return;

		// The box is marked opened after it is shown, so OpenRemainBoxes and ProcessShowMoreBox
		// treat it as spent.
		OpenRewardBox(index);
		_rewardBoxes[index].IsOpened = true;

		AudioController.Play("ClickBox");

		// 열쇠 날리기
		UISprite key = _keys[_keyUseCount].FindChildComponent<UISprite>("Icon");
		// The next unused key's icon flies to the box's world position and fades out. The count is
		// incremented afterwards, so _keys[_keyUseCount] is the key being spent.
		_skipper.CreateTweenTo(key.transform, "position", _rewardBoxes[index].Root.transform.position, 0.5f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseOutQuad);
		_skipper.CreateTweenTo(key, "alpha", 0f, 0.5f, false, 0f, 1, LoopType.Restart, true, EaseType.EaseInExpo);
		++_keyUseCount;

		// Reaching exactly the key count starts the reveal of the rest; later clicks are stopped
		// by the check above.
		if (_keyUseCount == _maxKeyCount)
		{
			OnAllKeyUsed();
		}

		_skipper.StopSkip();
	}

	/// <summary>
	/// Reveals the head of the pending queue in the chosen box and removes it. Example: with base
	/// rewards [A, B] and an extra [C], the first two clicks reveal A and then B, whichever boxes
	/// are clicked.
	/// </summary>
	void OpenRewardBox(int idx)
	{
		ShowRewardBox(idx, _rewardCombineds[0], true);
		_rewardCombineds.RemoveAt(0);
	}

	/// <summary>
	/// activate true is a key-opened box: activated sprite, slot raised 150 units and effect 3.
	/// false is a remaining box shown dimmed: passive sprite, slot raised 60 units and no effect.
	/// </summary>
	void ShowRewardBox(int idx, Goods goods, bool activate)
	{
		_skipper.StopSkip();

		var boxIcon = _rewardBoxes[idx].Icon;
		boxIcon.spriteName = (activate) ? "Img_Box02_Activated" : "Img_Box02_Passived";

		ProductSlot productSlot = _rewardBoxes[idx].Slot;
		productSlot.Goods = goods;
		productSlot.gameObject.SetActive(true);
		float offset = (activate) ? 150f : 60f;
		_skipper.CreateTweenTo(productSlot.transform, "localPosition", Vector3.up * offset, 0.5f, true);

		EnableArrowOnTheBox(idx, false);

		SetRewardBoxEffect(idx, (activate) ? 3 : -1);

		AudioController.Play("OpenBox");
		AudioController.Play("ShowCard");
	}

	/// <summary>
	/// Shows the goods still queued in the boxes not yet opened, in a reordered copy.
	/// _rewardCombineds itself is left untouched. Each unopened box matches one queued goods, since
	/// every box opening removed one entry.
	/// </summary>
	void OpenRemainBoxes()
	{
		List<Goods> rewards = _rewardCombineds.ToList();
		for (int i = 0; i < rewards.Count; ++i)
		{
			int idx = UnityEngine.Random.Range(i, rewards.Count - i);
			Goods tmp = rewards[i];
			rewards[i] = rewards[idx];
			rewards[idx] = tmp;
		}

		for (int i = 0; i < _rewardBoxes.Count; ++i)
		{
			if (!_rewardBoxes[i].IsOpened)
			{
				// These boxes keep IsOpened false, so a later purchase can still open them.
				ShowRewardBox(i, rewards[0], false);
				rewards.RemoveAt(0);
			}
		}
	}

	void OnAllKeyUsed()
	{
		StartCoroutine(ProcessShowMenuButton());
	}

	/// <summary>
	/// After all keys are used, this waits, reveals the rest, waits again, then swaps the keys for
	/// the buy-more and done buttons.
	/// </summary>
	IEnumerator ProcessShowMenuButton()
	{
		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.5f);
		OpenRemainBoxes();
		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.5f);

		Keys.SetActive(false);
		SetupBuyMoreProduct(_buyMoreProductId);
		// The buy-more button is first shown when any box is still unopened; the check below can
		// then override it from the product id.
		BuyMoreButton.SetActive(_rewardBoxes.Any(b => !b.IsOpened));
		DoneButton.gameObject.SetActive(true);

		// When extras exist, at least two goods remain queued and the user's MaxStage is above
		// 200105, visibility follows whether a buy-more product is set.
		if (_rewardMores.Any() && _rewardCombineds.Count >= 2 && G.Uc.User.MaxStage > 200105)
		{
			BuyMoreButton.gameObject.SetActive(_buyMoreProductId != 0);
		}

		if (G.Uc.User.Rank <= 2)
		{
			TutorialToolkit.Toolkit.PlayIndicator(DoneButton.gameObject, GetComponent<UIPanel>(), TutorialIndicator.Type.Upper);
		}
	}

	public void OnBuyMoreButtonClick()
	{
		StartCoroutine(ProcessConfirmBuyMore());
	}

	/// <summary>
	/// Asks the player to confirm the price for the current tier and buys only on a true return
	/// value; a null or false result leaves the dialog as it is.
	/// </summary>
	private IEnumerator ProcessConfirmBuyMore()
	{
		var product = ShopProduct.Table[_buyMoreProductId];
		int price = G.Uc.GetProductPrice(product, RewardMoreIndex);
		UiDialogHandle dlg = G.UiManager.ShowModalRoot<BuyMoreConfirmDialog>(new BuyMoreConfirmDialog.Argument { Price = price }, UiManager.ShowModalOption.BlackCurtain);
		yield return StartCoroutine(dlg.WaitForHide());
		if (dlg.ReturnValue != null && (bool)dlg.ReturnValue)
		{
			StartCoroutine(ProcessBuyMore());
		}
	}

	private IEnumerator ProcessBuyMore()
	{
		// Nothing left to open, or no buy-more product, ends the purchase silently.
		if (_rewardCombineds.Count == 0 || _buyMoreProductId == 0)
		{
			yield break;
		}

		// With no G.Comm the price check and server call are skipped, and the extra boxes open
		// directly.
		if (G.Comm != null)
		{
			var product = ShopProduct.Table[_buyMoreProductId];
			int price = G.Uc.GetProductPrice(product, RewardMoreIndex);
			if (G.CbtMode)
			{
				// In this mode a shortfall shows a message and then ends the dialog through
				// OnDoneButtonClick, committing the rewards collected so far.
				if (G.Uc.User.GetRuby() < price)
				{
					yield return StartCoroutine(UiMessageBox.ShowMessageBox(Core.Utility.Nls.Str("루비가 부족해서 구매할 수 없습니다."), Core.Utility.Nls.Str("구매")).WaitForHide());
					OnDoneButtonClick();
					yield break;
				}
			}
			else
			{
				if (G.Uc.User.GetRuby() < price)
				{
					// Otherwise the player may open the ruby shop; a true return from it runs this
					// purchase again from the top, with a fresh price and ruby check.
					UiMessageBox.ShowQuestionBox(
						Core.Utility.Nls.Str("루비가 부족합니다.") + "\n" + Core.Utility.Nls.Str("구매하시겠습니까?"),
						Core.Utility.Nls.Str("구매"),
						UiMessageBox.QuestionType.YesNo,
						result =>
						{
							if (result == UiMessageBox.QuestionResult.Yes)
							{
								UiDialogHandle dlg = G.UiManager.ShowModalRoot<RubyShopDialog>(null, UiManager.ShowModalOption.BlackCurtain);
								dlg.Hidden += (sender, returnValue) =>
									{
										if (returnValue != null && (bool)returnValue)
										{
											StartCoroutine(ProcessBuyMore());
										}
									};
							}
						}
					);
					yield break;
				}
			}

			var call = new Communicator.Call(new PqBuyRewardMore
			{
				ShopProductId = _buyMoreProductId
			});
			yield return StartCoroutine(G.ChannelSend(call));

			// A negative reply code stops here, so the buttons and boxes stay as they were.
			if (call.Reply.Code < 0)
				yield break;
		}

		BuyMoreButton.SetActive(false);
		DoneButton.SetActive(false);
		_skipper.StopSkip();
		StartCoroutine(ProcessShowMoreBox());
	}

	/// <summary>
	/// Animates the purchase. Unopened boxes pull their slots in, turn into spine bombs and
	/// explode, while opened boxes shrink and fade to half. Then, for the additional-reward
	/// product, a single key is given; otherwise every remaining box opens at once.
	/// </summary>
	IEnumerator ProcessShowMoreBox()
	{
		// Taken before any box is opened here, so this list keeps the boxes that were unopened
		// when the purchase finished.
		var remainingBoxes = _rewardBoxes.Where(b => !b.IsOpened).ToArray();

		foreach (var box in remainingBoxes)
		{
			_skipper.CreateTweenTo(box.Slot.transform, "localPosition", Vector3.zero, 0.5f);
		}
		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.5f);

		// Show spine bomb
		foreach (var box in remainingBoxes)
		{
			box.Icon.gameObject.SetActive(false);
			box.IconSpine.gameObject.SetActive(true);
			box.Slot.gameObject.SetActive(false);
		}
		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 0.5f);

		for (int i = 0; i < remainingBoxes.Length; ++i)
		{
			// Alternates the two passive animations between neighboring boxes.
			remainingBoxes[i].IconSpine.animationName = (i % 2 == 0) ? "Passived_01" : "Passived_02";
		}

		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 1);

		// Open bomb
		for (int i = 0; i < _rewardBoxes.Count; ++i)
		{
			if (!_rewardBoxes[i].IsOpened) continue;

			RewardBox rewardBox = _rewardBoxes[i];
			UISprite boxIcon = rewardBox.Icon;
			_skipper.CreateTweenTo(boxIcon.transform, "localScale", Vector3.one*0.5f, 1f);
			_skipper.CreateTweenTo(boxIcon, "alpha", 0.5f, 1f);
			SetRewardBoxEffect(i, -1);
		}

		foreach (var openedBox in _rewardBoxes.Where(b => b.IsOpened))
		{
			var boxIcon = openedBox.Icon;
			_skipper.CreateTweenTo(boxIcon.transform, "localScale", Vector3.one * 0.5f, 1f);
			_skipper.CreateTweenTo(boxIcon, "alpha", 0.5f, 1f);
		}

		foreach (var box in remainingBoxes)
		{
			box.IconSpine.animationName = "Activated";
		}

		yield return _skipper.WaitForSecondsOnIndependentTimeScale(this, 1);

		foreach (var box in remainingBoxes)
		{
			box.IconSpine.gameObject.SetActive(false);
			UISprite boxIcon = box.Icon;
			boxIcon.gameObject.SetActive(true);
			boxIcon.spriteName = "Img_Box01_Activated";
		}

		for (int i = 0; i < _rewardBoxes.Count; ++i)
		{
			if (_rewardBoxes[i].IsOpened) continue;

			SetRewardBoxEffect(i, 1); // spawn effect of horizontal light ( closed box opened )
			if (_buyMoreProductId == EidTable.ShopProduct.RewardAdditional)
			{
				EnableArrowOnTheBox(i, true);
			}
		}

		if (_buyMoreProductId == EidTable.ShopProduct.RewardAdditional)
		{
			BuildKeys(1);
			Keys.SetActive(true);
			// Read before the add, so RewardMoreIndex still points at the extra being bought.
			// Example: with no extras bought yet it adds _rewardMores[0], and the next key click
			// reveals that same goods from the head of _rewardCombineds.
			_rewardResults.Add(_rewardMores[RewardMoreIndex]);
		}
		else
		{
			for (int i = 0; i < _rewardBoxes.Count; ++i)
			{
				if (_rewardBoxes[i].IsOpened) continue;
				// Opens the remaining boxes in box order, each taking the next queued goods.
				OpenRewardBox(i);
				_rewardBoxes[i].IsOpened = true;
			}

			// All extras are committed at once to match the boxes just opened.
			_rewardResults.AddRange(_rewardMores);
			OnAllKeyUsed();
		}
		_skipper.StopSkip();
	}

	/// <summary>
	/// Commits the collected rewards to the game context before closing; the flows that call Hide
	/// directly do not do this.
	/// </summary>
	public void OnDoneButtonClick()
	{
		G.GameContext.Rewards = _rewardResults;
		Hide();
	}

	/// <summary>
	/// Sets the start alpha at once, then tweens it on the slot's icon, count label and character
	/// slot, so all three fade together.
	/// </summary>
	void SetProductSlotAlphaTransition(ProductSlot slot, float from, float to, float duration)
	{
		slot.IconImage.alpha = from;
		_skipper.CreateTweenTo(slot.IconImage, "alpha", to, duration);

		slot.CountLabel.alpha = from;
		_skipper.CreateTweenTo(slot.CountLabel, "alpha", to, duration);

		slot.CharacterSlot.Alpha = from;
		_skipper.CreateTweenTo(slot.CharacterSlot, "Alpha", to, duration);
	}

	/// <summary>
	/// Shows and restarts, or hides and pauses, the arrow's looping tween. This relies on
	/// ArrowTweener having been created in ProcessBuildItems.
	/// </summary>
	void EnableArrowOnTheBox(int idx, bool show)
	{
		RewardBox rewardBox = _rewardBoxes[idx];

		rewardBox.Arrow.gameObject.SetActive(show);

		if (show)
			rewardBox.ArrowTweener.Restart();
		else
			rewardBox.ArrowTweener.Pause();
	}
}
