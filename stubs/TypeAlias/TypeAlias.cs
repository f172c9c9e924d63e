// Stand-in for the TypeAlias library: [TypeAlias] gives a message type a number; TypeAliasTable maps types to numbers and back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TypeAlias
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
    public sealed class TypeAliasAttribute : Attribute
    {
        public int Alias { get; private set; }

        public TypeAliasAttribute()
        {
        }

        public TypeAliasAttribute(int alias)
        {
            Alias = alias;
        }
    }

    public class TypeAliasTable
    {
        readonly Dictionary<Type, int> _aliasByType = new Dictionary<Type, int>();
        readonly Dictionary<int, Type> _typeByAlias = new Dictionary<int, Type>();

        public TypeAliasTable()
            : this(AppDomain.CurrentDomain.GetAssemblies())
        {
        }

        public TypeAliasTable(IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies.Where(a => !a.IsDynamic))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    var attr = type.GetCustomAttribute<TypeAliasAttribute>(false);
                    if (attr != null)
                        Add(type, attr.Alias != 0 ? attr.Alias : GetDefaultAlias(type));
                }
            }
        }

        // FNV-1a of the full name: the same number on client and server without a shared list.
        public static int GetDefaultAlias(Type type)
        {
            uint hash = 2166136261;
            foreach (char c in type.FullName)
                hash = (hash ^ c) * 16777619;
            int alias = (int)(hash & 0x7FFFFFFF);
            return alias < 0x10000 ? alias + 0x10000 : alias;
        }

        public void Add(Type type, int alias)
        {
            Type existing;
            if (_typeByAlias.TryGetValue(alias, out existing) && existing != type)
                throw new InvalidOperationException(string.Format("TypeAlias {0} of {1} is already used by {2}", alias, type, existing));
            _aliasByType[type] = alias;
            _typeByAlias[alias] = type;
        }

        public int GetAlias(Type type)
        {
            int alias;
            return _aliasByType.TryGetValue(type, out alias) ? alias : 0;
        }

        public Type GetType(int alias)
        {
            Type type;
            return _typeByAlias.TryGetValue(alias, out type) ? type : null;
        }
    }
}
