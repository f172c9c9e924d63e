// Stand-in for UnityEngine.AsyncOperation: a scene load or resource load in progress; a coroutine yielding it resumes when done.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        public int priority { get; set; }
    }
}
