// Stand-in for UnityEngine.Screen, SleepTimeout, SystemInfo and QualitySettings: a fixed 1280x720 device that keeps its settings.

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "UnityStandIn"; } }
        public static string operatingSystem { get { return "Unity stand-in OS"; } }
        public static string processorType { get { return "StandInCPU"; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
