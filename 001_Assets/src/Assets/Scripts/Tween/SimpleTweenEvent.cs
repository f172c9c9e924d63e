// Called when a tween of a SimpleAnimationSequence completes.
public delegate void SimpleTweenEvent();
