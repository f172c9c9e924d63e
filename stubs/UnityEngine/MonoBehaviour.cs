// Stand-in for UnityEngine.MonoBehaviour: a script; the stand-in's frame loop (Engine) calls its Awake, OnEnable, Start,
// FixedUpdate, Update, LateUpdate, OnDisable and OnDestroy and runs its coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool started;
        internal bool enableCalled;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        internal bool Runnable
        {
            get { return !destroyed && go != null && go.activeInHierarchy; }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMessageMethod(GetType(), methodName, value);
            var routine = m == null ? null : Engine.Call(this, m, value) as IEnumerator;
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: no coroutine named " + methodName + " on " + GetType().Name);
                return null;
            }
            return Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            routine?.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.routine == routine)
                {
                    c.Stop();
                }
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.methodName == methodName)
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var c in routines.ToArray())
            {
                c.Stop();
            }
        }
    }
}
