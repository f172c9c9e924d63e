// Stand-in for UnityEngine.ParticleSystem: keeps its settings and a playing clock on Time.time; emits nothing.
// It plays on creation (play on awake) and, as a one-shot, is alive for startDelay + duration + startLifetime after it starts.
// The clock is kept outside the component's fields, so an Instantiate clone (which copies fields) starts its own.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        sealed class Clock
        {
            public float startedAt = Time.time;
            public bool playing = true;
        }

        static readonly ConditionalWeakTable<ParticleSystem, Clock> _clocks = new ConditionalWeakTable<ParticleSystem, Clock>();

        public ParticleSystem()
        {
            _clocks.Add(this, new Clock());
        }

        Clock State
        {
            get { return _clocks.GetValue(this, _ => new Clock()); }
        }

        public float duration { get; set; } = 5f;
        public bool enableEmission { get; set; } = true;
        public float startDelay { get; set; }
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;

        public float time
        {
            get { return State.playing ? Mathf.Clamp(Elapsed, 0f, duration) : 0f; }
            set { State.startedAt = Time.time - startDelay - value; }
        }

        float Elapsed
        {
            get { return Time.time - State.startedAt - startDelay; }
        }

        public bool isPlaying
        {
            get { return IsAlive(); }
        }

        public void Play(bool withChildren = true)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.State.playing = true;
                ps.State.startedAt = Time.time;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.State.playing = false;
            }
        }

        // No particles exist, so there are none to clear; a playing system keeps playing, as in Unity.
        public void Clear(bool withChildren = true)
        {
        }

        public bool IsAlive(bool withChildren = true)
        {
            foreach (var ps in Family(withChildren))
            {
                if (ps.State.playing && ps.Elapsed < ps.duration + ps.startLifetime)
                {
                    return true;
                }
            }
            return false;
        }

        ParticleSystem[] Family(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }
}
