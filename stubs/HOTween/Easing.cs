// Stand-in for HOTween's callbacks (Holoville.HOTween.Core.TweenDelegate), its easing functions
// (Holoville.HOTween.Core.Easing) and its path plugin (Holoville.HOTween.Plugins.PlugVector3Path).
using System;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();

        public delegate float EaseFunc(float elapsed, float startValue, float changeValue, float duration, float overshootOrAmplitude, float period);
    }

    // The eased fraction (0 at the start, 1 at the end) of a time within a duration.
    internal static class EaseMath
    {
        const float HalfPi = (float)(Math.PI / 2), TwoPi = (float)(Math.PI * 2);

        public static float Evaluate(EaseType ease, float time, float duration, float overshootOrAmplitude, float period)
        {
            var t = duration <= 0f ? 1f : Math.Max(0f, Math.Min(time / duration, 1f));
            switch (ease)
            {
                case EaseType.EaseInSine: return 1f - (float)Math.Cos(t * HalfPi);
                case EaseType.EaseOutSine: return (float)Math.Sin(t * HalfPi);
                case EaseType.EaseInQuad: return PowIn(t, 2);
                case EaseType.EaseOutQuad: return PowOut(t, 2);
                case EaseType.EaseInOutQuad: return PowInOut(t, 2);
                case EaseType.EaseInCubic: return PowIn(t, 3);
                case EaseType.EaseOutCubic: return PowOut(t, 3);
                case EaseType.EaseInQuart: return PowIn(t, 4);
                case EaseType.EaseOutQuart: return PowOut(t, 4);
                case EaseType.EaseInOutQuart: return PowInOut(t, 4);
                case EaseType.EaseOutQuint: return PowOut(t, 5);
                case EaseType.EaseInExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case EaseType.EaseOutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case EaseType.EaseOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case EaseType.EaseInOutCirc:
                    return t < 0.5f
                        ? (1f - (float)Math.Sqrt(1 - 4 * t * t)) / 2f
                        : ((float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1f) / 2f;
                case EaseType.EaseInBack: return t * t * ((overshootOrAmplitude + 1) * t - overshootOrAmplitude);
                case EaseType.EaseOutBack:
                    t -= 1;
                    return t * t * ((overshootOrAmplitude + 1) * t + overshootOrAmplitude) + 1;
                case EaseType.EaseInOutBack:
                {
                    var s = overshootOrAmplitude * 1.525f;
                    t *= 2;
                    if (t < 1)
                    {
                        return 0.5f * (t * t * ((s + 1) * t - s));
                    }
                    t -= 2;
                    return 0.5f * (t * t * ((s + 1) * t + s) + 2);
                }
                case EaseType.EaseInElastic:
                case EaseType.EaseOutElastic:
                    return Elastic(ease == EaseType.EaseInElastic, t, duration, overshootOrAmplitude, period);
                case EaseType.EaseOutBounce: return BounceOut(t);
                default: return t;
            }
        }

        static float PowIn(float t, int n)
        {
            return (float)Math.Pow(t, n);
        }

        static float PowOut(float t, int n)
        {
            return 1f - (float)Math.Pow(1 - t, n);
        }

        static float PowInOut(float t, int n)
        {
            return t < 0.5f ? (float)Math.Pow(2, n - 1) * (float)Math.Pow(t, n) : 1f - (float)Math.Pow(-2 * t + 2, n) / 2f;
        }

        // Period is in seconds, as HOTween takes it; amplitudes below 1 act as 1.
        static float Elastic(bool easeIn, float t, float duration, float amplitude, float period)
        {
            if (t <= 0f || t >= 1f || duration <= 0f)
            {
                return t;
            }
            var p = (period > 0f ? period : duration * 0.3f) / duration;
            float a, s;
            if (amplitude < 1f)
            {
                a = 1f;
                s = p / 4f;
            }
            else
            {
                a = amplitude;
                s = p / TwoPi * (float)Math.Asin(1 / a);
            }
            if (easeIn)
            {
                t -= 1;
                return -(a * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - s) * TwoPi / p));
            }
            return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / p) + 1f;
        }

        static float BounceOut(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        public static float Func(EaseType ease, float elapsed, float startValue, float changeValue, float duration, float overshootOrAmplitude, float period)
        {
            return startValue + changeValue * Evaluate(ease, elapsed, duration, overshootOrAmplitude, period);
        }
    }
}

namespace Holoville.HOTween.Core.Easing
{
    public static class Linear
    {
        public static float EaseNone(float time, float startValue, float changeValue, float duration, float unusedOvershootOrAmplitude, float unusedPeriod)
        {
            return EaseMath.Func(EaseType.Linear, time, startValue, changeValue, duration, unusedOvershootOrAmplitude, unusedPeriod);
        }
    }

    /// <summary>
    /// Each class here has only one easing method, while HOTween's Quad, Cubic, Expo, Circ, Back,
    /// Elastic and Bounce each also provide the other variants of EaseIn, EaseOut and EaseInOut.
    /// </summary>
    public static class Quad
    {
        public static float EaseOut(float time, float startValue, float changeValue, float duration, float unusedOvershootOrAmplitude, float unusedPeriod)
        {
            return EaseMath.Func(EaseType.EaseOutQuad, time, startValue, changeValue, duration, unusedOvershootOrAmplitude, unusedPeriod);
        }
    }

    public static class Cubic
    {
        public static float EaseIn(float time, float startValue, float changeValue, float duration, float unusedOvershootOrAmplitude, float unusedPeriod)
        {
            return EaseMath.Func(EaseType.EaseInCubic, time, startValue, changeValue, duration, unusedOvershootOrAmplitude, unusedPeriod);
        }
    }

    public static class Expo
    {
        public static float EaseOut(float time, float startValue, float changeValue, float duration, float unusedOvershootOrAmplitude, float unusedPeriod)
        {
            return EaseMath.Func(EaseType.EaseOutExpo, time, startValue, changeValue, duration, unusedOvershootOrAmplitude, unusedPeriod);
        }
    }

    public static class Circ
    {
        public static float EaseOut(float time, float startValue, float changeValue, float duration, float unusedOvershootOrAmplitude, float unusedPeriod)
        {
            return EaseMath.Func(EaseType.EaseOutCirc, time, startValue, changeValue, duration, unusedOvershootOrAmplitude, unusedPeriod);
        }
    }

    public static class Back
    {
        public static float EaseInOut(float time, float startValue, float changeValue, float duration, float overshoot, float unusedPeriod)
        {
            return EaseMath.Func(EaseType.EaseInOutBack, time, startValue, changeValue, duration, overshoot, unusedPeriod);
        }
    }

    public static class Elastic
    {
        public static float EaseIn(float time, float startValue, float changeValue, float duration, float amplitude, float period)
        {
            return EaseMath.Func(EaseType.EaseInElastic, time, startValue, changeValue, duration, amplitude, period);
        }

        public static float EaseOut(float time, float startValue, float changeValue, float duration, float amplitude, float period)
        {
            return EaseMath.Func(EaseType.EaseOutElastic, time, startValue, changeValue, duration, amplitude, period);
        }
    }

    public static class Bounce
    {
        public static float EaseOut(float time, float startValue, float changeValue, float duration, float unusedOvershootOrAmplitude, float unusedPeriod)
        {
            return EaseMath.Func(EaseType.EaseOutBounce, time, startValue, changeValue, duration, unusedOvershootOrAmplitude, unusedPeriod);
        }
    }
}

namespace Holoville.HOTween.Plugins
{
    public class PlugVector3Path
    {
        readonly Vector3[] _points;

        /// <summary>
        /// The path type is ignored and the path is always evaluated as a curve, whereas HOTween
        /// also draws straight-line paths for PathType.Linear.
        /// </summary>
        public PlugVector3Path(Vector3[] path, PathType pathType)
        {
            _points = (Vector3[])path.Clone();
        }

        // A point along the curve through the start value and the path's points (Catmull-Rom, by chord length).
        internal Vector3 Evaluate(Vector3 start, float f)
        {
            var pts = new Vector3[_points.Length + 1];
            pts[0] = start;
            Array.Copy(_points, 0, pts, 1, _points.Length);
            if (pts.Length == 1)
            {
                return start;
            }
            var lengths = new float[pts.Length - 1];
            var total = 0f;
            for (var i = 0; i < lengths.Length; i++)
            {
                lengths[i] = Vector3.Distance(pts[i], pts[i + 1]);
                total += lengths[i];
            }
            var d = Math.Max(0f, Math.Min(f, 1f)) * total;
            var seg = 0;
            while (seg < lengths.Length - 1 && d > lengths[seg])
            {
                d -= lengths[seg];
                seg++;
            }
            var u = lengths[seg] > 0f ? Math.Min(d / lengths[seg], 1f) : 1f;
            var p0 = pts[Math.Max(seg - 1, 0)];
            var p1 = pts[seg];
            var p2 = pts[seg + 1];
            var p3 = pts[Math.Min(seg + 2, pts.Length - 1)];
            var u2 = u * u;
            var u3 = u2 * u;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}
