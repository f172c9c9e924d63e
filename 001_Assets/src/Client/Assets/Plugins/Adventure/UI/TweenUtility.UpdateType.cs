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
	// The form named by easeType (and updateType): a reusable tween, not killed on completion so it can be restarted.
	public static Tweener TweenTo(this object target, string prop, object value, float duration, EaseType easeType,
								  UnityTweenUpdate updateType = UnityTweenUpdate.Update, LoopType loopType = LoopType.Restart, int loops = 1,
								  TweenDelegate.TweenCallback onComplete = null, bool autoKill = false)
	{
		return TweenTo(target, prop, value, duration, false, 0f, loops, loopType, autoKill, easeType, false,
			updateType == UnityTweenUpdate.LateUpdate, updateType == UnityTweenUpdate.FixedUpdate,
			updateType == UnityTweenUpdate.TimeScaleIndependentUpdate, null, onComplete);
	}
}
#endif
