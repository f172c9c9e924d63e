// Stand-in for UnityEngine.SendMessageOptions: whether SendMessage reports a message nobody receives.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }
}
