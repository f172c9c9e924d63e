// Stand-in for UnityEngine.Animation (and its AnimationState): keeps the played clip names and times; animates nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        // Unity names this AnimationState; nested here so it does not clash with Spine.AnimationState in files using both.
        public sealed class State
        {
            public State(string name)
            {
                this.name = name;
            }

            public string name { get; private set; }
            public float time { get; set; }
            public bool enabled { get; set; }
        }

        readonly Dictionary<string, State> _states = new Dictionary<string, State>();

        public State this[string name]
        {
            get
            {
                State state;
                if (!_states.TryGetValue(name, out state))
                {
                    state = new State(name);
                    _states[name] = state;
                }
                return state;
            }
        }

        public bool Play()
        {
            return Play("Default");
        }

        public bool Play(string animation)
        {
            Stop();
            var state = this[animation];
            state.enabled = true;
            state.time = 0f;
            return true;
        }

        public void Stop()
        {
            foreach (var s in _states.Values)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }
    }
}
