/*
 * Plays a chain of eased tweens one after another on a manual clock and reports each step to a
 * caller-supplied callback. Each Update adds the frame or fixed delta to the elapsed time,
 * finishes every tween whose delay plus duration has passed, and carries leftover time into the
 * next one. It then reports progress within the current tween. The callback receives eased
 * fractions (0 at start, 1 at end) at the previous and current time. InitTween must set how many
 * entries play before Update does anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// The sequence itself never reads StartValue or EndValue; they reach the caller through the tween
/// passed to the update callback.
/// </summary>
public class SimpleAnimationTween<T>
{
    public T StartValue;
    public T EndValue;
    public float Duration;
    public TweenDelegate.EaseFunc Ease;
    public float Delay;
    public float EaseOvershootOrAmplitude;
    public float EasePeriod;
    public SimpleTweenEvent OnComplete;
}

public class SimpleAnimationSequence<T>
{
    private readonly Action<float, float, SimpleAnimationTween<T>> _updateProperty;
    public readonly List<SimpleAnimationTween<T>> TweenList = new List<SimpleAnimationTween<T>>();
    /// <summary>
    /// Index of the tween now playing; the tweens before it are finished.
    /// </summary>
    public int TweenIndex;
    /// <summary>
    /// Number of entries that play, set by InitTween; it may be lower than TweenList.Count but must
    /// not exceed it.
    /// </summary>
    public int TweenLength;
    private float _prevElapsedTime;
    /// <summary>
    /// Time since the current tween began, counting its delay; _prevElapsedTime holds the value
    /// from before this frame's delta.
    /// </summary>
    private float _elapsedTime;
    private readonly bool _isFixedUpdate;

    public SimpleAnimationSequence(Action<float, float, SimpleAnimationTween<T>> updateProperty, bool isFixedUpdate = false, int partCount = 1)
    {
        _updateProperty = updateProperty;
        _isFixedUpdate = isFixedUpdate;

        for (var i = 0; i < partCount; i++)
        {
            TweenList.Add(new SimpleAnimationTween<T>());
        }
    }

    public void InitTween(int totalLength)
    {
        TweenIndex = 0;
        TweenLength = totalLength;
        _prevElapsedTime = 0f;
        _elapsedTime = 0f;
    }

    public void SetTween(int index, T startValue, T endValue, float duration, TweenDelegate.EaseFunc ease,
        float delay = 0f, float? easeOvershootOrAmplitude = null, float? easePeriod = null,
        SimpleTweenEvent onCompletEvent = null)
    {
        // The list grows to fit the index, e.g. SetTween(3, ...) on a one-entry list adds entries
        // 1 to 3, leaving 1 and 2 with default settings.
        if (index >= TweenList.Count)
        {
            for (var i = TweenList.Count; i <= index; i++)
            {
                TweenList.Add(new SimpleAnimationTween<T>());
            }
        }

        TweenList[index].StartValue = startValue;
        TweenList[index].EndValue = endValue;
        TweenList[index].Duration = duration;
        TweenList[index].Ease = ease;
        TweenList[index].Delay = delay;
        // Unset ease parameters take HOTween's global defaults.
        TweenList[index].EaseOvershootOrAmplitude = easeOvershootOrAmplitude.HasValue
            ? easeOvershootOrAmplitude.Value
            : HOTween.defEaseOvershootOrAmplitude;
        TweenList[index].EasePeriod = easePeriod.HasValue ? easePeriod.Value : HOTween.defEasePeriod;
        TweenList[index].OnComplete = onCompletEvent;
    }

    public void Update()
    {
        if (IsComplete())
        {
            return;
        }

        _prevElapsedTime = _elapsedTime;
        _elapsedTime += _isFixedUpdate ? Time.fixedDeltaTime : Time.deltaTime;

        // A large delta can finish several short tweens within one update.
        for (var i = TweenIndex; i < TweenLength; i++)
        {
            var tween = TweenList[i];

            var duration = tween.Duration;
            var delay = tween.Delay;

            if (_elapsedTime < duration + delay)
            {
                break;
            }

            if (tween.OnComplete != null)
            {
                tween.OnComplete();
            }

            // The finishing step eases from the previous time, less the delay and clamped at 0, up
            // to the full duration, so the callback always ends at the eased value for the whole
            // tween.
            var prevElapsedTime = _prevElapsedTime - delay > 0 ? _prevElapsedTime - delay : 0;
            var start = tween.Ease(prevElapsedTime, 0f, 1f, tween.Duration, tween.EaseOvershootOrAmplitude, tween.EasePeriod);
            var end = tween.Ease(tween.Duration, 0f, 1f, tween.Duration, tween.EaseOvershootOrAmplitude, tween.EasePeriod);
            _updateProperty(start, end, tween);
            _prevElapsedTime = 0f;
            // Leftover time carries into the next tween, e.g. duration 1, delay 0.2 and elapsed
            // 1.25 leave 0.05, with the previous time reset to 0.
            _elapsedTime = _elapsedTime - (duration + delay);
            TweenIndex = i + 1;
        }

        // Needed because the loop may have just finished the last tween.
        if (IsComplete())
        {
            return;
        }

        var nextTween = TweenList[TweenIndex];

        // During the current tween's delay both times clamp to 0, so both eased values are taken
        // at time 0.
        var nextEasePrevElapsedTime = _prevElapsedTime - nextTween.Delay > 0 ? _prevElapsedTime - nextTween.Delay : 0;
        var nextEaseElapsedTime = _elapsedTime - nextTween.Delay > 0 ? _elapsedTime - nextTween.Delay : 0;
        var nextEaseStart = nextTween.Ease(nextEasePrevElapsedTime, 0f, 1f, nextTween.Duration,
            nextTween.EaseOvershootOrAmplitude, nextTween.EasePeriod);
        var nextEaseEnd = nextTween.Ease(nextEaseElapsedTime, 0f, 1f, nextTween.Duration,
            nextTween.EaseOvershootOrAmplitude, nextTween.EasePeriod);
        _updateProperty(nextEaseStart, nextEaseEnd, nextTween);
    }

    public bool IsComplete()
    {
        return TweenIndex >= TweenLength;
    }
}
