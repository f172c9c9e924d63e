/*
 * Update sets elapsed, clamps t = elapsed / duration to the range 0 to 1, eases t with a switch of
 * closed forms and scales the result between startVal and endVal. For example, a tween from 0 to
 * 10 over 2 seconds, linear: Update(0.5) gives t 0.25 and value 2.5. value always holds the last
 * result, and the constructor sets it to startVal.
 */
using System;
using Holoville.HOTween;

// A float tweened by hand: each Update adds time and returns the eased value between startVal and endVal.
// Update(0) starts it over; with clamp the elapsed time stops at the duration.
public class TweenVar
{
	public float startVal;
	public float endVal;
	public float duration;
	public float elapsed;
	public float value;
	public EaseType easeType;

	public TweenVar(float startVal, float endVal, float duration, EaseType easeType = EaseType.Linear)
	{
		this.startVal = startVal;
		this.endVal = endVal;
		this.duration = duration;
		this.easeType = easeType;
		value = startVal;
	}

	public float Update(float deltaTime, bool clamp = false)
	{
		// A negative delta moves the tween back. Without clamp, elapsed can pass the duration
		// while t stays at 1, so value rests at endVal.
		elapsed = deltaTime == 0f ? 0f : elapsed + deltaTime;
		if (clamp && elapsed > duration)
		{
			elapsed = duration;
		}

		// A zero or negative duration jumps straight to t 1, the end value, and never divides by
		// zero.
		var t = duration <= 0f ? 1f : Math.Max(0f, Math.Min(elapsed / duration, 1f));
		value = startVal + (endVal - startVal) * Ease(easeType, t);
		return value;
	}

	private static float Ease(EaseType ease, float t)
	{
		const float halfPi = (float)(Math.PI / 2);
		// The Back eases overshoot by HOTween's global default amount, so changing that default
		// changes them too.
		var s = HOTween.defEaseOvershootOrAmplitude;
		switch (ease)
		{
			case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * halfPi);
			case EaseType.EaseOutSine: return (float)Math.Sin(t * halfPi);
			case EaseType.EaseInQuad: return t * t;
			case EaseType.EaseOutQuad: return 1f - (1f - t) * (1f - t);
			case EaseType.EaseInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.EaseInCubic: return t * t * t;
			case EaseType.EaseOutCubic: return 1f - (float)Math.Pow(1f - t, 3);
			case EaseType.EaseInQuart: return (float)Math.Pow(t, 4);
			case EaseType.EaseOutQuart: return 1f - (float)Math.Pow(1f - t, 4);
			case EaseType.EaseInOutQuart: return t < 0.5f ? 8f * (float)Math.Pow(t, 4) : 1f - 8f * (float)Math.Pow(1f - t, 4);
			case EaseType.EaseOutQuint: return 1f - (float)Math.Pow(1f - t, 5);
			// The guards make t 0 and t 1 exact, since the formula alone stays 2^-10 away from
			// them.
			case EaseType.EaseInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.EaseOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.EaseOutCirc: return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.EaseInOutCirc: return t < 0.5f ? (1f - (float)Math.Sqrt(1f - 4f * t * t)) / 2f : ((float)Math.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f) / 2f;
			// This dips below 0 early on, so value goes past startVal before it heads to endVal.
			case EaseType.EaseInBack: return t * t * ((s + 1f) * t - s);
			// This rises above 1 before settling, so value passes endVal and comes back.
			case EaseType.EaseOutBack: { var u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
			// Ease types without a case, EaseInOutSine among them, move linearly.
			default: return t;
		}
	}
}
