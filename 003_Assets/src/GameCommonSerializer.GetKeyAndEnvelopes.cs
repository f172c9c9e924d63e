/*
 * Serializes and deserializes a locale-code envelope and two enums for protobuf-net, as part of a
 * custom TypeModel. GetKeyImpl maps a Type to its integer key through knownTypes. Each enum writer
 * emits field 1 as a varint by switching over the enum's named members, and each reader maps the
 * raw int back the same way, so values outside the named set throw in both directions. The
 * envelope writer omits field 1 when it holds the default value. The envelope reader creates its
 * object only when needed and registers each new instance with NoteObject before using it.
 */
using System;

using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GameCommonSerializer : TypeModel {
    /// <summary>
    /// Returns the key stored for the type, or -1 when the type has no entry in knownTypes.
    /// </summary>
    protected override int GetKeyImpl(Type a) => knownTypes.TryGetValue(a, out var b) ? b : -1;

    static void Write(TrackableData.EnvelopedObject<Core.Utility.LocaleCode> obj, ProtoWriter writer) {
        // Exact type match: a subclass of the envelope throws through ThrowUnexpectedSubtype
        // instead of being written as the base type, because this writer knows only field 1.
        if (obj.GetType() != typeof(TrackableData.EnvelopedObject<Core.Utility.LocaleCode>)) ThrowUnexpectedSubtype(typeof(TrackableData.EnvelopedObject<Core.Utility.LocaleCode>), obj.GetType());
        var value = obj.Value;
        // A default value writes nothing at all, so an envelope holding the default serializes to
        // zero bytes. On reading, no field 1 arrives, Value is never assigned, and Read ends up
        // returning the passed object or a newly constructed one.
        if (value != default(Core.Utility.LocaleCode)) {
            ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
            // Each named member writes its own integer. An unnamed integer cast to LocaleCode
            // falls through to ThrowEnumException, so nothing invalid reaches the stream.
            switch (value) {
                case Core.Utility.LocaleCode.None: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.None, writer); break;
                case Core.Utility.LocaleCode.en_US: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.en_US, writer); break;
                case Core.Utility.LocaleCode.ko_KR: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.ko_KR, writer); break;
                case Core.Utility.LocaleCode.ja_JP: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.ja_JP, writer); break;
                case Core.Utility.LocaleCode.zh_CN: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.zh_CN, writer); break;
                case Core.Utility.LocaleCode.zh_TW: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.zh_TW, writer); break;
                case Core.Utility.LocaleCode.de_DE: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.de_DE, writer); break;
                case Core.Utility.LocaleCode.fr_FR: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.fr_FR, writer); break;
                case Core.Utility.LocaleCode.es_ES: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.es_ES, writer); break;
                case Core.Utility.LocaleCode.ru_RU: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.ru_RU, writer); break;
                case Core.Utility.LocaleCode.th_TH: ProtoWriter.WriteInt32((int)Core.Utility.LocaleCode.th_TH, writer); break;
                default: ProtoWriter.ThrowEnumException(writer, value); break;
            }
        }
    }
    /// <summary>
    /// Merges into obj when it is non-null and otherwise builds a new envelope. Either way, the
    /// returned reference is the one callers must keep.
    /// </summary>
    static TrackableData.EnvelopedObject<Core.Utility.LocaleCode> Read(TrackableData.EnvelopedObject<Core.Utility.LocaleCode> obj, ProtoReader reader) {
        var value = default(Core.Utility.LocaleCode);
        int field;
        // Loops until ReadFieldHeader returns zero or less, which ends the message. Each header is
        // then handled by its field number.
        while ((field = reader.ReadFieldHeader()) > 0) switch (field) {
            case 1:
                // Creation waits until a field actually arrives. NoteObject records the new
                // instance with the reader before it is filled.
                if (obj == default(TrackableData.EnvelopedObject<Core.Utility.LocaleCode>)) {
                    var created = new TrackableData.EnvelopedObject<Core.Utility.LocaleCode>();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                // The raw int must match a named LocaleCode. Any other number throws through
                // ThrowEnumException rather than producing an unnamed enum value.
                var raw = reader.ReadInt32();
                switch (raw) {
                    case (int)Core.Utility.LocaleCode.None: value = Core.Utility.LocaleCode.None; break;
                    case (int)Core.Utility.LocaleCode.en_US: value = Core.Utility.LocaleCode.en_US; break;
                    case (int)Core.Utility.LocaleCode.ko_KR: value = Core.Utility.LocaleCode.ko_KR; break;
                    case (int)Core.Utility.LocaleCode.ja_JP: value = Core.Utility.LocaleCode.ja_JP; break;
                    case (int)Core.Utility.LocaleCode.zh_CN: value = Core.Utility.LocaleCode.zh_CN; break;
                    case (int)Core.Utility.LocaleCode.zh_TW: value = Core.Utility.LocaleCode.zh_TW; break;
                    case (int)Core.Utility.LocaleCode.de_DE: value = Core.Utility.LocaleCode.de_DE; break;
                    case (int)Core.Utility.LocaleCode.fr_FR: value = Core.Utility.LocaleCode.fr_FR; break;
                    case (int)Core.Utility.LocaleCode.es_ES: value = Core.Utility.LocaleCode.es_ES; break;
                    case (int)Core.Utility.LocaleCode.ru_RU: value = Core.Utility.LocaleCode.ru_RU; break;
                    case (int)Core.Utility.LocaleCode.th_TH: value = Core.Utility.LocaleCode.th_TH; break;
                    default: reader.ThrowEnumException(typeof(Core.Utility.LocaleCode), raw); break;
                }
                // If field 1 appears more than once, each pass overwrites Value, so the last
                // occurrence wins.
                obj.Value = value;
                break;
            default:
                // An unrecognized field still forces the envelope into existence. The field's
                // payload is then skipped, so newer data with extra fields still loads.
                if (obj == default(TrackableData.EnvelopedObject<Core.Utility.LocaleCode>)) {
                    var created = new TrackableData.EnvelopedObject<Core.Utility.LocaleCode>();
                    ProtoReader.NoteObject(created, reader);
                    obj = created;
                }
                reader.SkipField();
                break;
        }
        // Covers an empty message with a null obj, so Read always returns a non-null envelope.
        if (obj == default(TrackableData.EnvelopedObject<Core.Utility.LocaleCode>)) {
            var created = new TrackableData.EnvelopedObject<Core.Utility.LocaleCode>();
            ProtoReader.NoteObject(created, reader);
            obj = created;
        }
        return obj;
    }
    /// <summary>
    /// Unlike the envelope writer, this one writes field 1 for every value, including the enum's
    /// default.
    /// </summary>
    static void Write(GameCommon.Data.MissionState value, ProtoWriter writer) {
        ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
        switch (value) {
            case GameCommon.Data.MissionState.Available: ProtoWriter.WriteInt32((int)GameCommon.Data.MissionState.Available, writer); break;
            case GameCommon.Data.MissionState.InProgress: ProtoWriter.WriteInt32((int)GameCommon.Data.MissionState.InProgress, writer); break;
            case GameCommon.Data.MissionState.PendingApproval: ProtoWriter.WriteInt32((int)GameCommon.Data.MissionState.PendingApproval, writer); break;
            case GameCommon.Data.MissionState.Approved: ProtoWriter.WriteInt32((int)GameCommon.Data.MissionState.Approved, writer); break;
            case GameCommon.Data.MissionState.Rejected: ProtoWriter.WriteInt32((int)GameCommon.Data.MissionState.Rejected, writer); break;
            case GameCommon.Data.MissionState.Canceled: ProtoWriter.WriteInt32((int)GameCommon.Data.MissionState.Canceled, writer); break;
            case GameCommon.Data.MissionState.NotAvailable: ProtoWriter.WriteInt32((int)GameCommon.Data.MissionState.NotAvailable, writer); break;
            default: ProtoWriter.ThrowEnumException(writer, value); break;
        }
    }
    /// <summary>
    /// The incoming value parameter is not used: result starts at the default and is replaced by
    /// the mapped int. Only the int32 at the reader's current position is read here; no field
    /// header is consumed first.
    /// </summary>
    static GameCommon.Data.MissionState Read(GameCommon.Data.MissionState value, ProtoReader reader) {
        var result = default(GameCommon.Data.MissionState);
        var raw = reader.ReadInt32();
        switch (raw) {
            case (int)GameCommon.Data.MissionState.Available: result = GameCommon.Data.MissionState.Available; break;
            case (int)GameCommon.Data.MissionState.InProgress: result = GameCommon.Data.MissionState.InProgress; break;
            case (int)GameCommon.Data.MissionState.PendingApproval: result = GameCommon.Data.MissionState.PendingApproval; break;
            case (int)GameCommon.Data.MissionState.Approved: result = GameCommon.Data.MissionState.Approved; break;
            case (int)GameCommon.Data.MissionState.Rejected: result = GameCommon.Data.MissionState.Rejected; break;
            case (int)GameCommon.Data.MissionState.Canceled: result = GameCommon.Data.MissionState.Canceled; break;
            case (int)GameCommon.Data.MissionState.NotAvailable: result = GameCommon.Data.MissionState.NotAvailable; break;
            // An unmatched number throws, so an unknown state from the stream never becomes a
            // MissionState.
            default: reader.ThrowEnumException(typeof(GameCommon.Data.MissionState), raw); break;
        }
        return result;
    }
    /// <summary>
    /// Same scheme as the MissionState writer: field 1 is written as a varint for every value, and
    /// only the four named operations are accepted.
    /// </summary>
    static void Write(TrackableData.TrackableDictionaryOperation value, ProtoWriter writer) {
        ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
        switch (value) {
            case TrackableData.TrackableDictionaryOperation.None: ProtoWriter.WriteInt32((int)TrackableData.TrackableDictionaryOperation.None, writer); break;
            case TrackableData.TrackableDictionaryOperation.Add: ProtoWriter.WriteInt32((int)TrackableData.TrackableDictionaryOperation.Add, writer); break;
            case TrackableData.TrackableDictionaryOperation.Remove: ProtoWriter.WriteInt32((int)TrackableData.TrackableDictionaryOperation.Remove, writer); break;
            case TrackableData.TrackableDictionaryOperation.Modify: ProtoWriter.WriteInt32((int)TrackableData.TrackableDictionaryOperation.Modify, writer); break;
            default: ProtoWriter.ThrowEnumException(writer, value); break;
        }
    }
    /// <summary>
    /// Reads a single int32 without a field header and ignores its value parameter. For example, a
    /// raw 2 yields Remove only if Remove's underlying value is 2; any unnamed number throws.
    /// </summary>
    static TrackableData.TrackableDictionaryOperation Read(TrackableData.TrackableDictionaryOperation value, ProtoReader reader) {
        var result = default(TrackableData.TrackableDictionaryOperation);
        var raw = reader.ReadInt32();
        switch (raw) {
            case (int)TrackableData.TrackableDictionaryOperation.None: result = TrackableData.TrackableDictionaryOperation.None; break;
            case (int)TrackableData.TrackableDictionaryOperation.Add: result = TrackableData.TrackableDictionaryOperation.Add; break;
            case (int)TrackableData.TrackableDictionaryOperation.Remove: result = TrackableData.TrackableDictionaryOperation.Remove; break;
            case (int)TrackableData.TrackableDictionaryOperation.Modify: result = TrackableData.TrackableDictionaryOperation.Modify; break;
            default: reader.ThrowEnumException(typeof(TrackableData.TrackableDictionaryOperation), raw); break;
        }
        return result;
    }
}
