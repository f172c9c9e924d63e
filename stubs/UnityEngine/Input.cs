// Stand-in for UnityEngine.Input, KeyCode, Touch and TouchPhase: no button or touch is ever pressed (the Player clicks through NGUI);
// a key is released only where the Player says so (the device's back key is Escape).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        RightShift = 303,
        LeftShift = 304,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static KeyCode _released;
        static int _releasedFrame = -1;

        // The key is up in the next frame.
        public static void ReleaseKey(KeyCode key)
        {
            _released = key;
            _releasedFrame = Time.frameCount + 1;
        }

        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return key == _released && Time.frameCount == _releasedFrame; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }
}
