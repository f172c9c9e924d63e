/*
 * Displays one jackpot box with its remaining/total count, price and buy button. The button stays
 * disabled, showing a countdown and the reset notice, until ActivateTime passes, and this is
 * checked every frame. JackpotBoxDialog sets ActivateTime and feeds new counts through
 * UpdateRemainingCount, which lowers a falling count one step at a time across the given duration
 * but applies resets and increases at once.
 */
using System;
using System.Collections;
using Core.Utility;
using UnityEngine;

public class JackpotBoxSlot : MonoBehaviour
{
	public UILabel RemainingCountLabel;
	public UILabel PriceLabel;
	public UISprite Icon;
	public UIButton BuyButton;
	public UILabel BuyButtonLabel;
	public GameObject ResetNotice;
	public DateTime ActivateTime;

	private int _totalItemCount;
	private int _remainingCount;
	private bool _isChangingRemainingCount;

	/// <summary>
	/// Every assignment rewrites the label as remaining/total, e.g. 99/100, so Init sets
	/// _totalItemCount before it.
	/// </summary>
	public int RemainingCount
	{
		get { return _remainingCount; }
		set
		{
			_remainingCount = value;
			RemainingCountLabel.text = string.Format("{0}/{1}", _remainingCount, _totalItemCount);
		}
	}

	public void Init(int totalItemCount, int remainingCount, int price)
	{
		_totalItemCount = totalItemCount;
		RemainingCount = remainingCount;
		PriceLabel.text = price.ToString();
	}

	protected void Update()
	{
		UpdateActiveState();
	}

	private void UpdateActiveState()
	{
		if (ActivateTime < Clock.ServiceNow)
		{
			Icon.color = Color.white;
			BuyButton.isEnabled = true;
			BuyButtonLabel.text = Nls.Format("상자열기");
			ResetNotice.SetActive(false);
		}
		else
		{
			Icon.color = Color.gray;
			BuyButton.isEnabled = false; //버튼 잠금
			var remainingTime = ActivateTime - Clock.ServiceNow;
			// Only the whole-seconds component is shown, so 4.7 s left reads as 4.
			BuyButtonLabel.text = Nls.Format("{0}초 남음", remainingTime.Seconds);
			ResetNotice.SetActive(true);
		}
	}

	public void UpdateRemainingCount(int remainingCount, TimeSpan duration)
	{
		StartCoroutine(ProcessUpdateRemainingCount(remainingCount, duration));
	}

	public IEnumerator ProcessUpdateRemainingCount(int remainingCount, TimeSpan duration)
	{
		// 현재 _remainingCount가 바뀌고 있다면 잠시 기달림
		if (_isChangingRemainingCount)
		{
			// Waits a single frame when another countdown is running, then continues.
			yield return null;
		}

		// 리셋되었거나 줄어들지 않았다면 바로 반영
		if (remainingCount == 0 || remainingCount >= _remainingCount)
		{
			RemainingCount = remainingCount;
			yield break;
		}

		// duration 동안 줄어든 개수만큼 나누어 하나씩 감소시킴
		_isChangingRemainingCount = true;
		// E.g. going from 100 to 97 over three seconds removes one per second: 99, wait 1 s, 98,
		// wait, 97, wait.
		var diffCount = _remainingCount - remainingCount;
		for (var i = 0; i < diffCount; ++i)
		{
			RemainingCount--;
			yield return new WaitForSeconds((float)duration.TotalSeconds / diffCount);
		}
		_isChangingRemainingCount = false;
	}
}
