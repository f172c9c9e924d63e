// Stand-in for UnityEngine.RequireComponentAttribute: AddComponent adds the named component types first when missing.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponentAttribute : Attribute
    {
        internal readonly Type required;

        public RequireComponentAttribute(Type requiredComponent)
        {
            required = requiredComponent;
        }
    }
}
