// Stand-in for UnityEngine.Time: game time that the stand-in's frame loop (Engine) advances a fixed step per frame, so runs repeat.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, fixedNow, real, levelStart;
        internal static float delta;
        internal static int frames, fixedSteps;
        internal static bool inFixed;
        static float _timeScale = 1f;
        static float _fixedDeltaTime = Engine.FrameStep;

        public static float time
        {
            get { return (float)(inFixed ? fixedNow : now); }
        }

        public static float deltaTime
        {
            get { return inFixed ? _fixedDeltaTime : delta; }
        }

        public static float unscaledDeltaTime
        {
            // This is zero before the first frame and Engine.FrameStep on every frame after it;
            // Unity measures the real time the last frame took.
            get { return frames > 0 ? Engine.FrameStep : 0f; }
        }

        public static float timeScale
        {
            get { return _timeScale; }
            set { _timeScale = Math.Max(0f, value); }
        }

        public static float fixedDeltaTime
        {
            get { return _fixedDeltaTime; }
            set { _fixedDeltaTime = Math.Max(0.0001f, value); }
        }

        public static float fixedTime
        {
            get { return (float)fixedNow; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)real; }
        }

        public static float timeSinceLevelLoad
        {
            get { return (float)(now - levelStart); }
        }

        public static int frameCount
        {
            get { return frames; }
        }
    }
}
