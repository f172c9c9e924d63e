// Stand-in for TemplateTable's [Ref(typeof(Row))]: marks a field that holds the id of a row in another template table.
// Global namespace: callers name it both with and without `using TemplateTable;` (GameCommon/Protocol/Struct.cs).
using System;

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class RefAttribute : Attribute
{
    public Type Type { get; private set; }
    public bool Strict { get; private set; }

    public RefAttribute(Type type, bool strict = true)
    {
        Type = type;
        Strict = strict;
    }
}
