// Stand-in for UnityEngine.SystemLanguage: the device languages the game tells apart (the stand-in reports Engine.Language).
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Korean = 23,
        Thai = 33,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }
}
