// Stand-in for UnityEngine.Coroutine: a running IEnumerator owned by a MonoBehaviour; the scheduler resumes it by what it
// yielded (null: next frame; WaitForSeconds; WaitForFixedUpdate; WaitForEndOfFrame; a Coroutine or IEnumerator: when that ends;
// AsyncOperation or anything with isDone, e.g. WWW: when done).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase
        {
            Update,
            Fixed,
            EndOfFrame,
        }

        static readonly List<Coroutine> _all = new List<Coroutine>();
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        bool _done, _stopped, _running;
        Phase _phase;
        int _stepFrame, _stepFixed;
        double _until;
        Coroutine _waitingOn;
        readonly List<Coroutine> _waiters = new List<Coroutine>();
        AsyncOperation _op;
        object _waitObj;
        PropertyInfo _isDone;

        Coroutine()
        {
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (!owner.Runnable)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            _all.Add(c);
            owner.routines.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            _stopped = true;
            owner.routines.Remove(this);
        }

        void Step()
        {
            if (_done || _stopped || _running)
            {
                return;
            }
            if (!owner.Runnable)
            {
                Stop();
                return;
            }
            _stepFrame = Time.frames;
            _stepFixed = Time.fixedSteps;
            bool more;
            _running = true;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            _running = false;
            if (_stopped)
            {
                return;
            }
            if (!more)
            {
                _done = true;
                owner.routines.Remove(this);
                foreach (var w in _waiters.ToArray())
                {
                    if (w._waitingOn == this)
                    {
                        w._waitingOn = null;
                        w.Step();
                    }
                }
                return;
            }
            Wait(routine.Current);
        }

        void Wait(object y)
        {
            _phase = Phase.Update;
            _until = -1;
            _op = null;
            _waitObj = null;
            _isDone = null;
            if (y is WaitForSeconds ws)
            {
                _until = Time.now + ws.seconds;
            }
            else if (y is WaitForFixedUpdate)
            {
                _phase = Phase.Fixed;
            }
            else if (y is WaitForEndOfFrame)
            {
                // Such a routine resumes after LateUpdate in the same Engine.Frame, with nothing
                // rendered; Unity resumes it once the frame has been rendered.
                _phase = Phase.EndOfFrame;
            }
            else if (y is AsyncOperation op)
            {
                _op = op;
            }
            else if (y is Coroutine || y is IEnumerator)
            {
                var c = y as Coroutine ?? Start(owner, (IEnumerator)y, null);
                if (c != null && !c._done)
                {
                    _waitingOn = c;
                    c._waiters.Add(this);
                }
            }
            else if (y != null)
            {
                // A yielded object of any other type that has a public bool isDone holds the
                // routine until that property reads true; Unity instead treats an object it does
                // not know as a wait of one frame.
                var p = y.GetType().GetProperty("isDone", BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.PropertyType == typeof(bool))
                {
                    _waitObj = y;
                    _isDone = p;
                }
            }
        }

        bool Ready(Phase phase)
        {
            if (_done || _stopped || _waitingOn != null || _phase != phase)
            {
                return false;
            }
            if ((phase == Phase.Update && _stepFrame == Time.frames) || (phase == Phase.Fixed && _stepFixed == Time.fixedSteps))
            {
                return false;
            }
            if (_until >= 0 && Time.now < _until - 1e-6)
            {
                return false;
            }
            if (_op != null && !_op.isDone)
            {
                return false;
            }
            return _isDone == null || (bool)_isDone.GetValue(_waitObj);
        }

        internal static void Run(Phase phase)
        {
            foreach (var c in _all.ToArray())
            {
                if (c.Ready(phase))
                {
                    c.Step();
                }
            }
            if (phase == Phase.EndOfFrame)
            {
                _all.RemoveAll(c => c._done || c._stopped);
            }
        }
    }
}
