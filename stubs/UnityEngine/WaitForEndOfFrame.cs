// Stand-in for UnityEngine.WaitForEndOfFrame: a coroutine yielding it resumes at the end of the current frame.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
