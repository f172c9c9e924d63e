using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

// 스킵 기능을 지원하는 Tween...
public class TweenerSkipper
{
    public const float SmallFloat = 1e-45f; // '거의 0'이어야 할때는 이 값을 사용한다.
    public bool IsSkipping;
    readonly List<Tweener> _tweenersToSkip = new List<Tweener>();

    public void Initialize()
    {
        IsSkipping = false;
        _tweenersToSkip.Clear();
    }

    public void Kill()
    {
        foreach (var t in _tweenersToSkip)
        {
            t.Kill();
        }
        _tweenersToSkip.Clear();
    }

    public void StopSkip()
    {
        IsSkipping = false;
    }

    public Tweener CreateTweenTo(
        object target, string prop, object value, float duration,
        bool relative = false, float delay = 0f, int loops = 1, LoopType loopType = LoopType.Restart,
        bool autoKill = true, EaseType ease = EaseType.Linear,
        bool pause = false, bool lateUpdate = false, bool fixedUpdate = false, bool realTimeUpdate = false,
        TweenDelegate.TweenCallback onUpdate = null, TweenDelegate.TweenCallback onComplete = null)
    {
        var tweener = TweenUtility.TweenTo(target, prop, value, GetDuration(duration),
            relative, delay, loops, loopType, autoKill,
            ease, pause, lateUpdate, fixedUpdate, realTimeUpdate, onUpdate, onComplete);

        _tweenersToSkip.Add(tweener);

        return tweener;
    }

    public Coroutine WaitForSecondsOnIndependentTimeScale(MonoBehaviour m, float duration)
    {
        return m.StartCoroutine(CoroutineUtil.WaitForSecondsOnIndependentTimeScale(GetDuration(duration), () => !IsSkipping));
    }

    public Coroutine WaitForSeconds(MonoBehaviour m, float duration)
    {
        return m.StartCoroutine(CoroutineUtil.WaitForSeconds(GetDuration(duration), () => !IsSkipping));
    }

    public float GetDuration(float duration)
    {
        return IsSkipping ? SmallFloat : duration;
    }

    public void StartSkip()
    {
        IsSkipping = true;

        for (var i = 0; i < _tweenersToSkip.Count; ++i)
        {
            _tweenersToSkip[i].Complete();
        }

        // 잘못된 호출로 리스트가 여전히 남는 바보같은 경우를 위해서.
        _tweenersToSkip.Clear();
    }
}
