using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Runtime.CompilerServices;

#if !DOTWEEN
public static partial class TweenUtility
{
	// The form PageNavigator calls by name: a delay, the ease and a callback when the tween completes.
	// Below the other forms, so a call that fits one of them (all four-argument calls do) keeps going there.
	// Its transitions wait for their tweens' completion (the old page hidden, the show done), which an endless
	// tween never reaches: each runs its one loop.
	[OverloadResolutionPriority(-1)]
	public static Tweener TweenTo(this object target, string prop, object value, float duration, float TweenDelay = 0f, LoopType loopType = LoopType.Restart,
								  bool hasInfiniteLoops = false, EaseType easeType = EaseType.Linear, TweenDelegate.TweenCallback TweenCallback = null)
	{
		return TweenTo(target, prop, value, duration, false, TweenDelay, 1, loopType, true, easeType, onComplete: TweenCallback);
	}
}
#endif
