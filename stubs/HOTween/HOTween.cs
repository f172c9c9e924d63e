// Stand-in for HOTween (Holoville.HOTween): tweens fields and properties by reflection on the stand-in clock,
// driven from a hidden MonoBehaviour's Update; Tweeners, Sequences, loops, eases and callbacks work.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Only part of HOTween's easings are listed; HOTween also offers others, such as
    /// EaseInOutSine, EaseInBounce, EaseInOutBounce and EaseInOutElastic.
    /// </summary>
    public enum EaseType
    {
        Linear,
        EaseInSine, EaseOutSine,
        EaseInQuad, EaseOutQuad, EaseInOutQuad,
        EaseInCubic, EaseOutCubic,
        EaseInQuart, EaseOutQuart, EaseInOutQuart,
        EaseOutQuint,
        EaseInExpo, EaseOutExpo,
        EaseOutCirc, EaseInOutCirc,
        EaseInBack, EaseOutBack, EaseInOutBack,
        EaseInElastic, EaseOutElastic,
        EaseOutBounce
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum UpdateType
    {
        Update,
        LateUpdate,
        FixedUpdate,
        TimeScaleIndependentUpdate
    }

    public enum PathType
    {
        /// <summary>
        /// Curved is the only value, unlike HOTween, which also has Linear.
        /// </summary>
        Curved
    }

    public static class HOTween
    {
        public static float defEaseOvershootOrAmplitude = 1.70158f;
        public static float defEasePeriod = 0f;

        static readonly List<ABSTweenComponent> _tweens = new List<ABSTweenComponent>();
        static HOTweenDriver _driver;

        public static int totTweens
        {
            get { return _tweens.Count; }
        }

        /// <summary>
        /// All three arguments are ignored: the driver object always persists across scenes, keeps
        /// its name and runs no overwrite manager. In HOTween these arguments decide whether the
        /// instance persists, whether its name shows the tween count, and whether overwriting
        /// tweens are managed.
        /// </summary>
        public static void Init(bool permanentInstance, bool renameInstanceToCountTweens, bool allowOverwriteManager)
        {
            EnsureDriver();
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            return new Tweener(target, duration, parms, false);
        }

        public static Tweener From(object target, float duration, TweenParms parms)
        {
            return new Tweener(target, duration, parms, true);
        }

        public static Tweener Shake(object target, float duration, TweenParms parms, float amplitude = 0.1f, float period = 0.12f)
        {
            parms.ease = EaseType.EaseOutElastic;
            parms.amplitude = amplitude;
            parms.period = period;
            return From(target, duration, parms);
        }

        public static Tweener Shake(object target, float duration, string propName, object fromVal, float amplitude = 0.1f, float period = 0.12f)
        {
            return Shake(target, duration, new TweenParms().Prop(propName, fromVal), amplitude, period);
        }

        public static int Kill()
        {
            var all = _tweens.ToArray();
            foreach (var t in all)
            {
                t.Kill();
            }
            return all.Length;
        }

        public static int Kill(int intId)
        {
            var count = 0;
            foreach (var t in _tweens.ToArray())
            {
                if (t.intId == intId)
                {
                    t.Kill();
                    count++;
                }
            }
            return count;
        }

        public static List<Tweener> GetTweenersByTarget(object target, bool includeNestedTweens)
        {
            var result = new List<Tweener>();
            foreach (var t in _tweens)
            {
                var tweener = t as Tweener;
                if (tweener != null && ReferenceEquals(tweener.target, target))
                {
                    result.Add(tweener);
                }
                var seq = t as Sequence;
                if (includeNestedTweens && seq != null)
                {
                    seq.CollectByTarget(target, result);
                }
            }
            return result;
        }

        internal static void Register(ABSTweenComponent tween)
        {
            EnsureDriver();
            if (!_tweens.Contains(tween))
            {
                _tweens.Add(tween);
            }
        }

        internal static void Unregister(ABSTweenComponent tween)
        {
            _tweens.Remove(tween);
        }

        static void EnsureDriver()
        {
            if (_driver == null)
            {
                var go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _driver = go.AddComponent<HOTweenDriver>();
            }
        }

        internal static void Tick()
        {
            var dt = Time.deltaTime;
            var unscaled = Time.unscaledDeltaTime;
            foreach (var t in _tweens.ToArray())
            {
                if (t.killed)
                {
                    continue;
                }
                try
                {
                    t.Step(t.updateType == UpdateType.TimeScaleIndependentUpdate ? unscaled : dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    internal class HOTweenDriver : MonoBehaviour
    {
        /// <summary>
        /// Every registered tween is stepped here in Update, including those set to LateUpdate or
        /// FixedUpdate, which HOTween runs in LateUpdate and FixedUpdate. Only
        /// TimeScaleIndependentUpdate gets its own unscaled delta.
        /// </summary>
        void Update()
        {
            HOTween.Tick();
        }
    }

    public abstract class ABSTweenComponentParms<T> where T : ABSTweenComponentParms<T>
    {
        internal int intId = -1;
        internal bool autoKill = true;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal UpdateType updateType = Holoville.HOTween.UpdateType.Update;
        internal TweenDelegate.TweenCallback onUpdate, onStepComplete, onComplete;

        public T IntId(int intId)
        {
            this.intId = intId;
            return (T)this;
        }

        public T AutoKill(bool active)
        {
            autoKill = active;
            return (T)this;
        }

        public T Loops(int loops)
        {
            this.loops = loops;
            return (T)this;
        }

        public T Loops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return (T)this;
        }

        public T UpdateType(UpdateType updateType)
        {
            this.updateType = updateType;
            return (T)this;
        }

        public T OnUpdate(TweenDelegate.TweenCallback function)
        {
            onUpdate = function;
            return (T)this;
        }

        public T OnStepComplete(TweenDelegate.TweenCallback function)
        {
            onStepComplete = function;
            return (T)this;
        }

        public T OnComplete(TweenDelegate.TweenCallback function)
        {
            onComplete = function;
            return (T)this;
        }

        internal void ApplyTo(ABSTweenComponent c)
        {
            c.intId = intId;
            c.autoKill = autoKill;
            c.loops = loops;
            c.loopType = loopType;
            c.updateType = updateType;
            c.onUpdate = onUpdate;
            c.onStepComplete = onStepComplete;
            c.onComplete = onComplete;
        }
    }

    public class TweenParms : ABSTweenComponentParms<TweenParms>
    {
        internal readonly List<TweenProp> props = new List<TweenProp>();
        internal EaseType ease = EaseType.EaseOutQuad;
        internal float amplitude = HOTween.defEaseOvershootOrAmplitude;
        internal float period = HOTween.defEasePeriod;
        internal float delay;
        internal bool pause;

        public TweenParms Prop(string propName, object endValue)
        {
            return Prop(propName, endValue, false);
        }

        public TweenParms Prop(string propName, object endValue, bool isRelative)
        {
            props.Add(new TweenProp { name = propName, value = endValue, relative = isRelative });
            return this;
        }

        public TweenParms NewProp(string propName, object endValue, bool isRelative)
        {
            props.Clear();
            return Prop(propName, endValue, isRelative);
        }

        public TweenParms Ease(EaseType easeType)
        {
            ease = easeType;
            return this;
        }

        public TweenParms Delay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public TweenParms Pause(bool pause)
        {
            this.pause = pause;
            return this;
        }
    }

    public class SequenceParms : ABSTweenComponentParms<SequenceParms>
    {
    }

    internal class TweenProp
    {
        public string name;
        public object value;
        public bool relative;
    }

    // Append and AppendInterval sit on the interface too: the game calls them through it (on Sequences).
    public interface IHOTweenComponent
    {
        float timeScale { get; set; }
        bool isComplete { get; }
        void Play();
        void PlayForward();
        void PlayBackwards();
        void Pause();
        void Restart();
        void Complete();
        void Kill();
        float Append(IHOTweenComponent twMember);
        float AppendInterval(float duration);
    }

    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        internal int intId = -1;
        internal bool autoKill = true;
        internal LoopType loopType;
        internal UpdateType updateType;
        internal TweenDelegate.TweenCallback onUpdate, onStepComplete, onComplete;
        internal float duration, delay, delayLeft, elapsed;
        internal bool started, paused, backwards, killed, inSequence;
        int _loops = 1;

        public float timeScale { get; set; } = 1f;
        public bool isComplete { get; private set; }

        public int loops
        {
            get { return _loops; }
            set { _loops = value == 0 ? 1 : value; }
        }

        internal float FullDuration
        {
            get { return _loops < 0 ? float.PositiveInfinity : duration * _loops; }
        }

        public void Play()
        {
            Revive();
            paused = false;
        }

        public void PlayForward()
        {
            backwards = false;
            Play();
        }

        public void PlayBackwards()
        {
            backwards = true;
            Play();
        }

        public void Pause()
        {
            paused = true;
        }

        public void Restart()
        {
            Revive();
            Rewind();
            paused = false;
        }

        public void Complete()
        {
            if (killed || isComplete || _loops < 0)
            {
                return;
            }
            delayLeft = 0f;
            backwards = false;
            GoToTime(FullDuration);
        }

        public void Kill()
        {
            killed = true;
            HOTween.Unregister(this);
        }

        public bool GoTo(float time)
        {
            Revive();
            GoToTime(time);
            return isComplete;
        }

        public System.Collections.IEnumerator WaitForCompletion()
        {
            while (!isComplete && !killed)
            {
                yield return null;
            }
        }

        void Revive()
        {
            if (killed && !inSequence)
            {
                killed = false;
                HOTween.Register(this);
            }
        }

        internal void Rewind()
        {
            backwards = false;
            delayLeft = delay;
            isComplete = false;
            elapsed = 0f;
            if (started)
            {
                Render(0f);
            }
        }

        internal virtual void Step(float dt)
        {
            if (paused || killed || (isComplete && !backwards))
            {
                return;
            }
            dt *= timeScale;
            if (delayLeft > 0f)
            {
                delayLeft -= dt;
                if (delayLeft > 0f)
                {
                    return;
                }
                dt = -delayLeft;
                delayLeft = 0f;
            }
            GoToTime(elapsed + (backwards ? -dt : dt));
        }

        // Moves to a time on the whole timeline (all loops), renders it and fires the callbacks.
        internal void GoToTime(float time)
        {
            if (!started)
            {
                started = true;
                Startup();
            }
            var full = FullDuration;
            time = Math.Max(0f, Math.Min(time, full));
            var prevLoops = CompletedLoops(elapsed);
            var newLoops = CompletedLoops(time);
            if (newLoops > prevLoops && time < full)
            {
                RenderLoopEnd(newLoops - 1);
            }
            elapsed = time;
            Render(time);
            isComplete = time >= full;
            if (onUpdate != null)
            {
                onUpdate();
            }
            if (newLoops > prevLoops && onStepComplete != null)
            {
                onStepComplete();
            }
            if (isComplete)
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                if (autoKill && !inSequence)
                {
                    Kill();
                }
            }
            else if (backwards && time <= 0f)
            {
                paused = true;
            }
        }

        int CompletedLoops(float time)
        {
            if (duration <= 0f)
            {
                return time >= FullDuration ? Math.Max(_loops, 1) : 0;
            }
            return (int)(time / duration);
        }

        void RenderLoopEnd(int loop)
        {
            var reversed = loopType == LoopType.Yoyo && (loop & 1) == 1;
            ApplyAt(reversed ? 0f : duration, loopType == LoopType.Incremental ? loop : 0);
        }

        internal void Render(float time)
        {
            int loop;
            float local;
            if (duration <= 0f)
            {
                loop = Math.Max(_loops, 1) - 1;
                local = 0f;
            }
            else if (time >= FullDuration)
            {
                loop = _loops - 1;
                local = duration;
            }
            else
            {
                loop = (int)(time / duration);
                local = time - loop * duration;
            }
            var reversed = loopType == LoopType.Yoyo && (loop & 1) == 1;
            ApplyAt(reversed ? duration - local : local, loopType == LoopType.Incremental ? loop : 0);
        }

        public virtual float Append(IHOTweenComponent twMember)
        {
            throw new InvalidOperationException("HOTween: only a Sequence can append");
        }

        public virtual float AppendInterval(float duration)
        {
            throw new InvalidOperationException("HOTween: only a Sequence can append");
        }

        internal abstract void Startup();

        internal abstract void ApplyAt(float time, int increment);
    }
}
