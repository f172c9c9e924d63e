// Stand-in for UnityEngine.RuntimePlatform: the platforms the game asks about (the stand-in reports Engine.Platform).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }
}
