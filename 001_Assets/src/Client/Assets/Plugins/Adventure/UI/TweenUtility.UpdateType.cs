using Holoville.HOTween;
using Holoville.HOTween.Core;

// Which loop drives a tween started with TweenUtility.TweenTo(..., updateType: ...).
public enum UnityTweenUpdate
{
	Update,
	LateUpdate,
	FixedUpdate,
	TimeScaleIndependentUpdate,
}

#if !DOTWEEN
public static partial class TweenUtility
{
	// A reusable tween (not killed on completion, so it can be restarted) on the given update loop.
	public static Tweener TweenTo(this object target, string prop, object value, float duration, UnityTweenUpdate updateType,
								  EaseType easeType = EaseType.Linear, LoopType loopType = LoopType.Restart, int loops = 1,
								  TweenDelegate.TweenCallback onComplete = null)
	{
		return TweenTo(target, prop, value, duration, false, 0f, loops, loopType, false, easeType, false,
			updateType == UnityTweenUpdate.LateUpdate, updateType == UnityTweenUpdate.FixedUpdate,
			updateType == UnityTweenUpdate.TimeScaleIndependentUpdate, null, onComplete);
	}
}
#endif
