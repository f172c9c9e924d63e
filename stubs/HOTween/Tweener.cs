// Stand-in for HOTween's Tweener and Sequence: a Tweener moves named fields or properties (float, int, Vector2/3/4,
// Color, Quaternion, or a Vector3 along a PlugVector3Path) from start to end along its ease; a Sequence plays
// appended tweens and intervals one after another.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        /// <summary>
        /// Internal field here; HOTween's Tweener exposes the tweened object through a public
        /// read-only target property.
        /// </summary>
        internal readonly object target;
        readonly bool _isFrom;
        readonly EaseType _ease;
        readonly float _amplitude, _period;
        readonly List<TweenProp> _props;
        readonly List<PropTween> _running = new List<PropTween>();

        internal Tweener(object target, float duration, TweenParms parms, bool isFrom)
        {
            this.target = target;
            this.duration = duration;
            _isFrom = isFrom;
            parms.ApplyTo(this);
            _ease = parms.ease;
            _amplitude = parms.amplitude;
            _period = parms.period;
            _props = new List<TweenProp>(parms.props);
            delay = delayLeft = parms.delay;
            paused = parms.pause;
            HOTween.Register(this);
            if (isFrom)
            {
                started = true;
                Startup();
                Render(0f);
            }
        }

        // A destroyed Unity object is tweened no more (and a tween of its own is killed).
        bool TargetDestroyed
        {
            get
            {
                var unityTarget = target as UnityEngine.Object;
                return !ReferenceEquals(unityTarget, null) && unityTarget == null;
            }
        }

        internal override void Step(float dt)
        {
            if (TargetDestroyed)
            {
                Kill();
                return;
            }
            base.Step(dt);
        }

        internal override void Startup()
        {
            _running.Clear();
            foreach (var p in _props)
            {
                var access = Accessor.Find(target, p.name);
                if (access == null)
                {
                    Debug.LogWarning("HOTween: " + (target == null ? "null" : target.GetType().Name) + " has no field or property " + p.name);
                    continue;
                }
                var current = access.Get(target);
                var pt = new PropTween { access = access };
                var path = p.value as PlugVector3Path;
                if (path != null)
                {
                    pt.path = path;
                    pt.start = current;
                }
                else
                {
                    var value = ValueMath.Coerce(p.value, access.type);
                    var other = p.relative ? ValueMath.Add(current, value) : value;
                    pt.start = _isFrom ? other : current;
                    pt.end = _isFrom ? current : other;
                }
                _running.Add(pt);
            }
        }

        internal override void ApplyAt(float time, int increment)
        {
            if (TargetDestroyed)
            {
                return;
            }
            var f = duration <= 0f ? 1f : EaseMath.Evaluate(_ease, time, duration, _amplitude, _period);
            foreach (var pt in _running)
            {
                var value = pt.path != null
                    ? pt.path.Evaluate((Vector3)pt.start, f)
                    : ValueMath.Lerp(pt.start, pt.end, f + increment);
                pt.access.Set(target, value);
            }
        }

        class PropTween
        {
            public Accessor access;
            public object start, end;
            public PlugVector3Path path;
        }
    }

    public class Sequence : ABSTweenComponent
    {
        readonly List<Item> _items = new List<Item>();

        public Sequence()
            : this(new SequenceParms())
        {
        }

        public Sequence(SequenceParms parms)
        {
            parms.ApplyTo(this);
            paused = true;
            HOTween.Register(this);
        }

        public override float Append(IHOTweenComponent twMember)
        {
            var member = (ABSTweenComponent)twMember;
            HOTween.Unregister(member);
            member.inSequence = true;
            member.killed = false;
            member.paused = false;
            member.Rewind();
            _items.Add(new Item { tween = member, at = duration });
            duration += member.delay + (member.loops < 0 ? member.duration : member.FullDuration);
            return duration;
        }

        public override float AppendInterval(float duration)
        {
            this.duration += duration;
            return this.duration;
        }

        internal override void Startup()
        {
        }

        internal override void ApplyAt(float time, int increment)
        {
            for (var i = _items.Count - 1; i >= 0; i--)
            {
                var item = _items[i];
                if (item.at > time && item.tween.started && item.last != 0f)
                {
                    item.tween.Rewind();
                    item.last = 0f;
                }
            }
            foreach (var item in _items)
            {
                if (item.at > time)
                {
                    continue;
                }
                var member = item.tween;
                var local = Math.Min(Math.Max(time - item.at - member.delay, 0f), member.FullDuration);
                if (local != item.last || !member.started)
                {
                    item.last = local;
                    member.GoToTime(local);
                }
            }
        }

        internal void CollectByTarget(object target, List<Tweener> result)
        {
            foreach (var item in _items)
            {
                var tweener = item.tween as Tweener;
                if (tweener != null && ReferenceEquals(tweener.target, target))
                {
                    result.Add(tweener);
                }
                var seq = item.tween as Sequence;
                if (seq != null)
                {
                    seq.CollectByTarget(target, result);
                }
            }
        }

        class Item
        {
            public ABSTweenComponent tween;
            public float at;
            public float last = -1f;
        }
    }

    internal class Accessor
    {
        public Type type;
        PropertyInfo _property;
        FieldInfo _field;

        public static Accessor Find(object target, string name)
        {
            if (target == null)
            {
                return null;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var property = t.GetProperty(name, flags);
                if (property != null && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    return new Accessor { type = property.PropertyType, _property = property };
                }
                var field = t.GetField(name, flags);
                if (field != null)
                {
                    return new Accessor { type = field.FieldType, _field = field };
                }
            }
            return null;
        }

        public object Get(object target)
        {
            return _property != null ? _property.GetValue(target) : _field.GetValue(target);
        }

        public void Set(object target, object value)
        {
            value = ValueMath.Coerce(value, type);
            if (_property != null)
            {
                _property.SetValue(target, value);
            }
            else
            {
                _field.SetValue(target, value);
            }
        }
    }

    internal static class ValueMath
    {
        public static object Coerce(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsPrimitive && value is IConvertible)
            {
                if ((type == typeof(int) || type == typeof(long) || type == typeof(short)) && !(value is int || value is long || value is short))
                {
                    value = Math.Round(Convert.ToDouble(value));
                }
                return Convert.ChangeType(value, type);
            }
            if (type == typeof(Vector2) && value is Vector3)
            {
                return (Vector2)(Vector3)value;
            }
            if (type == typeof(Vector3) && value is Vector2)
            {
                return (Vector3)(Vector2)value;
            }
            // A rotation's target given as euler angles (HOTween's PlugQuaternion takes a Vector3).
            if (type == typeof(Quaternion) && value is Vector3)
            {
                return Quaternion.Euler((Vector3)value);
            }
            return value;
        }

        public static object Add(object a, object b)
        {
            if (a is float) return (float)a + Convert.ToSingle(b);
            if (a is int) return (int)a + Convert.ToInt32(b);
            if (a is Vector2) return (Vector2)a + (Vector2)b;
            if (a is Vector3) return (Vector3)a + (Vector3)b;
            if (a is Vector4) return (Vector4)a + (Vector4)b;
            if (a is Color) return (Color)a + (Color)b;
            if (a is Quaternion) return (Quaternion)a * (Quaternion)b;
            throw new NotSupportedException("HOTween: cannot tween a value of type " + (a == null ? "null" : a.GetType().Name));
        }

        public static object Lerp(object a, object b, float f)
        {
            if (a is float) return (float)a + ((float)b - (float)a) * f;
            if (a is int) return (int)Math.Round((int)a + ((int)b - (int)a) * (double)f);
            if (a is Vector2) return (Vector2)a + ((Vector2)b - (Vector2)a) * f;
            if (a is Vector3) return (Vector3)a + ((Vector3)b - (Vector3)a) * f;
            if (a is Vector4) return (Vector4)a + ((Vector4)b - (Vector4)a) * f;
            if (a is Color) return (Color)a + ((Color)b - (Color)a) * f;
            if (a is Quaternion) return Quaternion.Slerp((Quaternion)a, (Quaternion)b, f);
            throw new NotSupportedException("HOTween: cannot tween a value of type " + (a == null ? "null" : a.GetType().Name));
        }
    }
}
