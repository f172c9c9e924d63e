// Stand-in for UnityEngine.WaitForFixedUpdate: a coroutine yielding it resumes after the next FixedUpdate step.
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
