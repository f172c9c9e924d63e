using System.Runtime.InteropServices;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class TweenObject<T>
{
    public T Value { get; set; }

    public void Clear()
    {
        Value = default(T);
    }
}

public class TweenUpdateObject<T>
{
    public T Value { get; set; }
    public T PrevValue { get; set; }

    public void Clear()
    {
        Value = default(T);
        PrevValue = default(T);
    }
}

#if !DOTWEEN
public static partial class TweenUtility
{
    private static int _tweenId = 0;

    private static readonly TweenParms _tweenToParms = new TweenParms();
    private static readonly TweenParms _tweenFromParms = new TweenParms();

    public static int GenerateTweenId()
    {
        return _tweenId++;
    }

    public static Tweener TweenTo(this object target, string prop, object value, float duration,
                                  [Optional, DefaultParameterValue(false)] bool relative,
                                  [Optional, DefaultParameterValue(0f)] float delay,
                                  [Optional, DefaultParameterValue(1)] int loops,
                                  [Optional, DefaultParameterValue(LoopType.Restart)] LoopType loopType,
                                  [Optional, DefaultParameterValue(true)] bool autoKill,
                                  [Optional, DefaultParameterValue(EaseType.Linear)] EaseType ease,
                                  bool pause = false,
                                  bool lateUpdate = false,
                                  bool fixedUpdate = false,
                                  bool realTimeUpdate = false,
                                  TweenDelegate.TweenCallback onUpdate = null,
                                  TweenDelegate.TweenCallback onComplete = null)
    {
        return HOTween.To(target, duration, MakeTweenParameters(_tweenToParms, prop, value, relative, delay, loops, loopType, autoKill, ease, pause, lateUpdate, fixedUpdate,
                                                                realTimeUpdate, onUpdate, onComplete));
    }

    public static Tweener TweenFrom(this object target, string prop, object value, float duration,
                                    [Optional, DefaultParameterValue(false)] bool relative,
                                    [Optional, DefaultParameterValue(0f)] float delay,
                                    [Optional, DefaultParameterValue(1)] int loops,
                                    [Optional, DefaultParameterValue(LoopType.Restart)] LoopType loopType,
                                    [Optional, DefaultParameterValue(true)] bool autoKill,
                                    [Optional, DefaultParameterValue(EaseType.Linear)] EaseType ease,
                                    bool pause = false,
                                    bool lateUpdate = false,
                                    bool fixedUpdate = false,
                                    bool realTimeUpdate = false,
                                    TweenDelegate.TweenCallback onUpdate = null,
                                    TweenDelegate.TweenCallback onComplete = null)
    {
        return HOTween.From(target, duration, MakeTweenParameters(_tweenFromParms, prop, value, relative, delay, loops, loopType, autoKill, ease, pause, lateUpdate, fixedUpdate,
                                                                  realTimeUpdate, onUpdate, onComplete));
    }

    private static TweenParms MakeTweenParameters(TweenParms parms, string prop, object value, bool relative, float delay, int loops, LoopType loopType,
                                                  bool autoKill, EaseType ease, bool pause, bool lateUpdate = false, bool fixedUpdate = false, bool realTimeUpdate = false,
                                                  TweenDelegate.TweenCallback onUpdate = null, TweenDelegate.TweenCallback onComplete = null)
    {
        parms.NewProp(prop, value, relative)
             .Delay(delay)
             .Loops(loops, loopType)
             .AutoKill(autoKill)
             .Ease(ease)
             .Pause(pause);

        if (lateUpdate == true) parms.UpdateType(UpdateType.LateUpdate);
        else if (fixedUpdate == true) parms.UpdateType(UpdateType.FixedUpdate);
        else if (realTimeUpdate == true) parms.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        else parms.UpdateType(UpdateType.Update);

        parms.OnUpdate(onUpdate).OnComplete(onComplete);

        return parms;
    }
}
#endif
