using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Runtime.CompilerServices;

#if !DOTWEEN
public static partial class TweenUtility
{
	// The form PageNavigator calls by name: a delay, the ease, endless loops or one, and a callback when the tween completes.
	// Below the other forms, so a call that fits one of them (all four-argument calls do) keeps going there.
	[OverloadResolutionPriority(-1)]
	public static Tweener TweenTo(this object target, string prop, object value, float duration, float TweenDelay = 0f, LoopType loopType = LoopType.Restart,
								  bool hasInfiniteLoops = false, EaseType easeType = EaseType.Linear, TweenDelegate.TweenCallback TweenCallback = null)
	{
		return TweenTo(target, prop, value, duration, false, TweenDelay, hasInfiniteLoops ? -1 : 1, loopType, true, easeType, onComplete: TweenCallback);
	}
}
#endif
