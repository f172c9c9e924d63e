// Stand-in for UnityEngine.DisallowMultipleComponentAttribute: one such component per object in the editor; nothing reads it here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponentAttribute : Attribute
    {
    }
}
