// Stand-in for UnityEngine.SerializeFieldAttribute: a non-public field that is part of the saved object (placeholder prefabs fill it like a public one).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeFieldAttribute : Attribute
    {
    }
}
