using System;

namespace GameCommon.Data
{
    // Marks a field holding the id of a row in another table (Required: 0 is not allowed).
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RefAttribute : Attribute
    {
        public Type Target { get; private set; }
        public bool Required { get; private set; }

        public RefAttribute(Type target, bool required = true)
        {
            Target = target;
            Required = required;
        }
    }
}
