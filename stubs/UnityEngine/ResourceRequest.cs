// Stand-in for UnityEngine.ResourceRequest: the result of Resources.LoadAsync.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
