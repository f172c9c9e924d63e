// Stand-in for UnityEngine.WaitForSeconds: a coroutine yielding it resumes after that much game (scaled) time.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
