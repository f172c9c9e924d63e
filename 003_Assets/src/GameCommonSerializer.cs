// Plumbing of the generated protobuf-net 2.x serializer: the key table that the static constructor
// fills, the by-key dispatch to the precompiled Write/Read methods of the other pieces, and
// protobuf-net's own runtime model for the known types that have no precompiled method.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GameCommonSerializer : TypeModel
{
    private static readonly Dictionary<Type, int> knownTypes;
    private static readonly object sync = new object();
    private static Type[] keyTypes;
    private static MethodInfo[] writers;
    private static MethodInfo[] readers;
    private static RuntimeTypeModel runtime;

    protected override void Serialize(int key, object value, ProtoWriter dest)
    {
        Prepare();
        if (writers[key] != null)
            writers[key].Invoke(null, BindingFlags.DoNotWrapExceptions, null, new[] { value, dest }, null);
        else
            RuntimeWrite(value, dest);
    }

    protected override object Deserialize(int key, object value, ProtoReader source)
    {
        Prepare();
        Type type = keyTypes[key];
        if (readers[key] == null)
            return RuntimeRead(value, type, source);
        if (value == null && type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
            value = Activator.CreateInstance(type);
        return readers[key].Invoke(null, BindingFlags.DoNotWrapExceptions, null, new[] { value, source }, null);
    }

    // DateTimes keep their Kind (UTC server times stay UTC) on both paths.
    protected override bool SerializeDateTimeKind()
    {
        return true;
    }

    // Piece code that writes or reads a nested type without a precompiled method lands here.
    private static void Write<T>(T value, ProtoWriter dest)
    {
        RuntimeWrite(value, dest);
    }

    private static T Read<T>(T value, ProtoReader source)
    {
        return (T)RuntimeRead(value, typeof(T), source);
    }

    private static void Prepare()
    {
        if (keyTypes != null)
            return;
        lock (sync)
        {
            if (keyTypes != null)
                return;
            var methods = new Dictionary<(string, Type), MethodInfo>();
            foreach (MethodInfo method in typeof(GameCommonSerializer).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                ParameterInfo[] parameters = method.GetParameters();
                if ((method.Name == "Write" || method.Name == "Read") && !method.IsGenericMethodDefinition && parameters.Length == 2)
                    methods[(method.Name, parameters[0].ParameterType)] = method;
            }
            var types = new Type[knownTypes.Count];
            writers = new MethodInfo[types.Length];
            readers = new MethodInfo[types.Length];
            foreach (KeyValuePair<Type, int> pair in knownTypes)
            {
                types[pair.Value] = pair.Key;
                methods.TryGetValue(("Write", pair.Key), out writers[pair.Value]);
                methods.TryGetValue(("Read", pair.Key), out readers[pair.Value]);
            }
            keyTypes = types;
        }
    }

    // protobuf-net's reflection model, with the TrackableData surrogates the generated model used.
    private static RuntimeTypeModel Runtime
    {
        get
        {
            lock (sync)
            {
                if (runtime == null)
                {
                    RuntimeTypeModel model = RuntimeTypeModel.Create();
                    model.IncludeDateTimeKind = true;
                    foreach (Type type in knownTypes.Keys)
                    {
                        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(TrackableData.TrackableDictionaryTracker<,>))
                            model.Add(type, false).SetSurrogate(typeof(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<,>).MakeGenericType(type.GetGenericArguments()));
                    }
                    model.Add(typeof(TrackableData.TrackablePocoTracker<GameCommon.Model.IUserData>), false).SetSurrogate(typeof(GameCommon.Model.TrackableUserDataTrackerSurrogate));
                    runtime = model;
                }
                return runtime;
            }
        }
    }

    // The runtime model writes the object on its own; its fields are then copied into dest.
    private static void RuntimeWrite(object value, ProtoWriter dest)
    {
        RuntimeTypeModel model = Runtime;
        using (var stream = new MemoryStream())
        {
            model.Serialize(stream, value);
            stream.Position = 0;
            using (ProtoReader reader = ProtoReader.Create(stream, model, null, stream.Length))
                CopyFields(reader, dest);
        }
    }

    // The fields up to the end of the current (sub-)message are copied out and read by the runtime model.
    private static object RuntimeRead(object value, Type type, ProtoReader source)
    {
        RuntimeTypeModel model = Runtime;
        using (var stream = new MemoryStream())
        {
            using (ProtoWriter writer = ProtoWriter.Create(stream, model, null))
            {
                CopyFields(source, writer);
                writer.Close();
            }
            stream.Position = 0;
            return model.Deserialize(stream, value, type);
        }
    }

    private static void CopyFields(ProtoReader source, ProtoWriter dest)
    {
        int field;
        while ((field = source.ReadFieldHeader()) > 0)
        {
            WireType wireType = source.WireType;
            ProtoWriter.WriteFieldHeader(field, wireType, dest);
            switch (wireType)
            {
                case WireType.Variant:
                case WireType.Fixed64:
                    ProtoWriter.WriteInt64(source.ReadInt64(), dest);
                    break;
                case WireType.Fixed32:
                    ProtoWriter.WriteInt32(source.ReadInt32(), dest);
                    break;
                case WireType.String:
                    ProtoWriter.WriteBytes(ProtoReader.AppendBytes(null, source), dest);
                    break;
                case WireType.StartGroup:
                    SubItemToken readToken = ProtoReader.StartSubItem(source);
                    SubItemToken writeToken = ProtoWriter.StartSubItem(null, dest);
                    CopyFields(source, dest);
                    ProtoReader.EndSubItem(readToken, source);
                    ProtoWriter.EndSubItem(writeToken, dest);
                    break;
                default:
                    source.SkipField();
                    break;
            }
        }
    }
}
