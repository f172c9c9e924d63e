using Holoville.HOTween;

#if !DOTWEEN
public static partial class TweenUtility
{
	// The form without a duration: the property goes to the value at once (a tween of no length).
	public static Tweener TweenTo(this object target, string prop, object value)
	{
		return TweenTo(target, prop, value, 0f, false, 0f, 1, LoopType.Restart, true, EaseType.Linear);
	}
}
#endif
