/*
 * Converts a group of request message types to and from the protobuf wire format, using one static
 * Write and one static Read overload per message type. Each Write method first rejects subclasses.
 * It then emits every property that is nonzero, non-null or true as a field header followed by its
 * value, so properties left at their default take no space. Each Read method loops over field
 * headers until the reader reports none left, creates the message on the first header or at the
 * end, sets the matching property and skips any field number it does not handle. Apart from the
 * tutorial value, enum fields read from the wire go through explicit switches, so an unlisted
 * number reaches ThrowEnumException instead of becoming an undefined enum value. Nested items and
 * packed int lists rely on reader and writer sub-item tokens, which must be started and ended in
 * pairs around the nested content.
 */
#pragma warning disable CS1591


    using ProtoBuf;
    using ProtoBuf.Meta;
    using System;
    using System.Collections.Generic;
    
    
    public sealed partial class GameCommonSerializer : TypeModel {
        
        /// <summary>
        /// Builds a PqLogin, or fills a caller-supplied one, from the reader; only fields present
        /// in the stream overwrite properties. Fields 1, 4, 5, 7 and 9 carry enum numbers, fields
        /// 2, 3, 6 and 8 carry strings, and fields 10 and 11 carry plain ints.
        /// </summary>
        private static global::GameCommon.Message.PqLogin Read(global::GameCommon.Message.PqLogin instance, ProtoBuf.ProtoReader reader) {
            // These locals hold the mapped enum value between each switch and its property
            // assignment. authType is shared by fields 1 and 9, which does no harm because each
            // switch either assigns it or calls ThrowEnumException before it is used.
            global::GameCommon.Data.AuthType authType = default;
            global::GameCommon.Data.OsType osType = default;
            global::GameCommon.Data.MarketType market = default;
            global::Core.Utility.LocaleCode locale = default;
            int field;
            // ReadFieldHeader returns the next field number and returns zero once the message or
            // current sub-item has no more data, which ends the loop.
            while ((field = reader.ReadFieldHeader()) > 0) {
                int value;
                // Branches test the field number in ascending order and end with continue, so a
                // recognised header never reaches the skip path at the bottom of the loop.
                if (field == 1) {
                    // The message object is created only when a field actually arrives, and
                    // NoteObject records it with the reader right after construction, before any
                    // value is read into it; every field branch repeats this same check.
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    // The wire value is the enum's numeric value; for example a 3 read here
                    // becomes GuestAccount. Numbers without a case, such as 0 or 6, go to
                    // ThrowEnumException instead of being cast.
                    switch (value) {
                        case 1: authType = global::GameCommon.Data.AuthType.GoogleAccount; break;
                        case 2: authType = global::GameCommon.Data.AuthType.FacebookAccount; break;
                        case 3: authType = global::GameCommon.Data.AuthType.GuestAccount; break;
                        case 4: authType = global::GameCommon.Data.AuthType.GameCenter; break;
                        case 5: authType = global::GameCommon.Data.AuthType.TwitterAccount; break;
                        case 7: authType = global::GameCommon.Data.AuthType.Dortedor; break;
                        case 8: authType = global::GameCommon.Data.AuthType.Line; break;
                        default: reader.ThrowEnumException(typeof(global::GameCommon.Data.AuthType), value); break;
                    }
                    // The assignment comes after the switch, so a number that fails the switch
                    // never reaches the property.
                    instance.AuthType = authType;
                    continue;
                }
                // text is declared once and reused by every string field (2, 3, 6 and 8).
                string text;
                if (field == 2) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    text = reader.ReadString();
                    // The property is set only for a non-null string, so a null result keeps
                    // whatever value the instance already held.
                    if (text != null) {
                        instance.AuthToken = text;
                    }
                    continue;
                }
                if (field == 3) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    text = reader.ReadString();
                    if (text != null) {
                        instance.DeviceModel = text;
                    }
                    continue;
                }
                if (field == 4) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // Field 4 holds the device OS: values 1 to 4 map to IPhone, IPad, Andoroid and
                    // WinPhone in that order, and anything else goes to ThrowEnumException.
                    value = reader.ReadInt32();
                    switch (value) {
                        case 1: osType = global::GameCommon.Data.OsType.IPhone; break;
                        case 2: osType = global::GameCommon.Data.OsType.IPad; break;
                        case 3: osType = global::GameCommon.Data.OsType.Andoroid; break;
                        case 4: osType = global::GameCommon.Data.OsType.WinPhone; break;
                        default: reader.ThrowEnumException(typeof(global::GameCommon.Data.OsType), value); break;
                    }
                    instance.DeviceOs = osType;
                    continue;
                }
                if (field == 5) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    // Market numbers are sparse: 0 maps to MarketTypeNone, 11, 12 and 14 to 18 map
                    // to the other markets, and numbers such as 10 or 13 go to ThrowEnumException.
                    switch (value) {
                        case 0: market = global::GameCommon.Data.MarketType.MarketTypeNone; break;
                        case 11: market = global::GameCommon.Data.MarketType.MarketTypeApp; break;
                        case 12: market = global::GameCommon.Data.MarketType.MarketTypeCoplay; break;
                        case 14: market = global::GameCommon.Data.MarketType.MarketTypeGoogle; break;
                        case 15: market = global::GameCommon.Data.MarketType.MarketTypeIos; break;
                        case 16: market = global::GameCommon.Data.MarketType.MarketTypeYahoo; break;
                        case 17: market = global::GameCommon.Data.MarketType.MarketTypeAmazon; break;
                        case 18: market = global::GameCommon.Data.MarketType.MarketTypeOneStore; break;
                        default: reader.ThrowEnumException(typeof(global::GameCommon.Data.MarketType), value); break;
                    }
                    instance.Market = market;
                    continue;
                }
                if (field == 6) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    text = reader.ReadString();
                    if (text != null) {
                        instance.Country = text;
                    }
                    continue;
                }
                if (field == 7) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    // Locale values are scattered four-digit numbers rather than a dense range;
                    // for example 1042 maps to KoKr and 1033 to EnUs, 0 maps to Unknown, and any
                    // number not listed goes to ThrowEnumException.
                    switch (value) {
                        case 0: locale = global::Core.Utility.LocaleCode.Unknown; break;
                        case 1033: locale = global::Core.Utility.LocaleCode.EnUs; break;
                        case 1042: locale = global::Core.Utility.LocaleCode.KoKr; break;
                        case 1041: locale = global::Core.Utility.LocaleCode.JaJp; break;
                        case 2052: locale = global::Core.Utility.LocaleCode.ZhCheans; break;
                        case 1028: locale = global::Core.Utility.LocaleCode.ZhChant; break;
                        case 1031: locale = global::Core.Utility.LocaleCode.DeDe; break;
                        case 1036: locale = global::Core.Utility.LocaleCode.FrFr; break;
                        case 1034: locale = global::Core.Utility.LocaleCode.EsEs; break;
                        case 1049: locale = global::Core.Utility.LocaleCode.RuRu; break;
                        case 1054: locale = global::Core.Utility.LocaleCode.ThTh; break;
                        default: reader.ThrowEnumException(typeof(global::Core.Utility.LocaleCode), value); break;
                    }
                    instance.Locale = locale;
                    continue;
                }
                if (field == 8) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    text = reader.ReadString();
                    if (text != null) {
                        instance.PhoneNumber = text;
                    }
                    continue;
                }
                if (field == 9) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // Field 9 uses the same AuthType table as field 1 but stores its result in
                    // AdditionalAuthType, so both auth values accept exactly the same numbers.
                    value = reader.ReadInt32();
                    switch (value) {
                        case 1: authType = global::GameCommon.Data.AuthType.GoogleAccount; break;
                        case 2: authType = global::GameCommon.Data.AuthType.FacebookAccount; break;
                        case 3: authType = global::GameCommon.Data.AuthType.GuestAccount; break;
                        case 4: authType = global::GameCommon.Data.AuthType.GameCenter; break;
                        case 5: authType = global::GameCommon.Data.AuthType.TwitterAccount; break;
                        case 7: authType = global::GameCommon.Data.AuthType.Dortedor; break;
                        case 8: authType = global::GameCommon.Data.AuthType.Line; break;
                        default: reader.ThrowEnumException(typeof(global::GameCommon.Data.AuthType), value); break;
                    }
                    instance.AdditionalAuthType = authType;
                    continue;
                }
                if (field == 10) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // Version and build numbers are stored exactly as read, with no range check; a
                    // negative varint becomes a negative int.
                    value = reader.ReadInt32();
                    instance.ClientAppVersion = value;
                    continue;
                }
                if (field == 11) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqLogin();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.ClientBuildNumber = value;
                    continue;
                }
                // An unrecognised field number still causes the instance to be created, so a
                // message made only of unknown fields comes back non-null. SkipField then discards
                // the value according to its wire type.
                if (instance == null) {
                    instance = new global::GameCommon.Message.PqLogin();
                    ProtoBuf.ProtoReader.NoteObject(instance, reader);
                }
                reader.SkipField();
            }
            // This runs when the caller passed null and the stream held no fields. In that case an
            // empty message yields a freshly constructed PqLogin with its constructor defaults
            // instead of null.
            if (instance == null) {
                instance = new global::GameCommon.Message.PqLogin();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }
        
        /// <summary>
        /// PqProcessDayChange has no fields, so a valid instance encodes to nothing; the method
        /// only checks the runtime type.
        /// </summary>
        private static void Write(global::GameCommon.Message.PqProcessDayChange instance, ProtoBuf.ProtoWriter writer) {
            // Only the exact type passes; a subclass instance is reported through
            // ThrowUnexpectedSubtype before anything is written.
            if (instance.GetType() != typeof(global::GameCommon.Message.PqProcessDayChange)) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::GameCommon.Message.PqProcessDayChange), instance.GetType());
            }
        }

        /// <summary>
        /// Every field in the stream is skipped, so reading only produces or returns the instance;
        /// any data present is discarded.
        /// </summary>
        private static global::GameCommon.Message.PqProcessDayChange Read(global::GameCommon.Message.PqProcessDayChange instance, ProtoBuf.ProtoReader reader) {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0) {
                if (instance == null) {
                    instance = new global::GameCommon.Message.PqProcessDayChange();
                    ProtoBuf.ProtoReader.NoteObject(instance, reader);
                }
                reader.SkipField();
            }
            // Same end-of-loop fallback as in PqLogin: with a null argument and no fields, a new
            // instance is created so the result is never null.
            if (instance == null) {
                instance = new global::GameCommon.Message.PqProcessDayChange();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }

        /// <summary>
        /// Writes Tutorial as field 1 only when it differs from the enum's default; an instance
        /// still at the default produces an empty message.
        /// </summary>
        private static void Write(global::GameCommon.Message.PqProgressTutorial instance, ProtoBuf.ProtoWriter writer) {
            if (instance.GetType() != typeof(global::GameCommon.Message.PqProgressTutorial)) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::GameCommon.Message.PqProgressTutorial), instance.GetType());
            }
            global::GameCommon.Model.UserTutorial tutorial = instance.Tutorial;
            if (tutorial != default(global::GameCommon.Model.UserTutorial)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                // The enum is written by a plain cast to int with no range check, so any
                // underlying value goes on the wire, including one with no named member.
                ProtoBuf.ProtoWriter.WriteInt32((int)tutorial, writer);
            }
        }

        /// <summary>
        /// Reads field 1 into Tutorial and skips every other field number.
        /// </summary>
        private static global::GameCommon.Message.PqProgressTutorial Read(global::GameCommon.Message.PqProgressTutorial instance, ProtoBuf.ProtoReader reader) {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0) {
                if (field == 1) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqProgressTutorial();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // Unlike the switch-mapped enums in this file, the read int is cast directly,
                    // so an unknown number is stored as an unnamed enum value rather than raising
                    // an error.
                    global::GameCommon.Model.UserTutorial tutorial = (global::GameCommon.Model.UserTutorial)reader.ReadInt32();
                    instance.Tutorial = tutorial;
                    continue;
                }
                if (instance == null) {
                    instance = new global::GameCommon.Message.PqProgressTutorial();
                    ProtoBuf.ProtoReader.NoteObject(instance, reader);
                }
                reader.SkipField();
            }
            if (instance == null) {
                instance = new global::GameCommon.Message.PqProgressTutorial();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }

        /// <summary>
        /// No fields, like PqProcessDayChange: only the exact-type check runs.
        /// </summary>
        private static void Write(global::GameCommon.Message.PqQueryConnectPoint instance, ProtoBuf.ProtoWriter writer) {
            if (instance.GetType() != typeof(global::GameCommon.Message.PqQueryConnectPoint)) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::GameCommon.Message.PqQueryConnectPoint), instance.GetType());
            }
        }

        /// <summary>
        /// Consumes and discards all fields, then returns the supplied instance or a new one.
        /// </summary>
        private static global::GameCommon.Message.PqQueryConnectPoint Read(global::GameCommon.Message.PqQueryConnectPoint instance, ProtoBuf.ProtoReader reader) {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0) {
                if (instance == null) {
                    instance = new global::GameCommon.Message.PqQueryConnectPoint();
                    ProtoBuf.ProtoReader.NoteObject(instance, reader);
                }
                reader.SkipField();
            }
            if (instance == null) {
                instance = new global::GameCommon.Message.PqQueryConnectPoint();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }

        /// <summary>
        /// Another message with no fields; a valid instance produces empty output.
        /// </summary>
        private static void Write(global::GameCommon.Message.PqQueryConnectPointData instance, ProtoBuf.ProtoWriter writer) {
            if (instance.GetType() != typeof(global::GameCommon.Message.PqQueryConnectPointData)) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::GameCommon.Message.PqQueryConnectPointData), instance.GetType());
            }
        }

        /// <summary>
        /// Same skip-all pattern as the other messages without fields.
        /// </summary>
        private static global::GameCommon.Message.PqQueryConnectPointData Read(global::GameCommon.Message.PqQueryConnectPointData instance, ProtoBuf.ProtoReader reader) {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0) {
                if (instance == null) {
                    instance = new global::GameCommon.Message.PqQueryConnectPointData();
                    ProtoBuf.ProtoReader.NoteObject(instance, reader);
                }
                reader.SkipField();
            }
            if (instance == null) {
                instance = new global::GameCommon.Message.PqQueryConnectPointData();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }

        /// <summary>
        /// Writes up to four varint fields, numbered 1 to 4, each left out when zero. For example,
        /// StageId 0, InstanceId 7, TeamId 0 and EnterableRaidCount 0 encode to field 2 alone.
        /// </summary>
        private static void Write(global::GameCommon.Message.PqQuickPlayFriendRaid instance, ProtoBuf.ProtoWriter writer) {
            if (instance.GetType() != typeof(global::GameCommon.Message.PqQuickPlayFriendRaid)) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::GameCommon.Message.PqQuickPlayFriendRaid), instance.GetType());
            }
            // Each property is copied to a local, compared with its type's default and written
            // only when different, so a header and its value appear together or not at all.
            int stageId = instance.StageId;
            if (stageId != default(int)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32(stageId, writer);
            }
            int instanceId = instance.InstanceId;
            if (instanceId != default(int)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32(instanceId, writer);
            }
            byte teamId = instance.TeamId;
            if (teamId != default(byte)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
                // TeamId is a byte sent as a varint; ReadByte on field 3 in the matching reader
                // turns it back into a byte.
                ProtoBuf.ProtoWriter.WriteByte(teamId, writer);
            }
            int enterableRaidCount = instance.EnterableRaidCount;
            if (enterableRaidCount != default(int)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32(enterableRaidCount, writer);
            }
        }

        /// <summary>
        /// Reads fields 1 to 4 back into the same properties. Zero values are never written, so an
        /// absent field leaves the property as it was rather than setting it to zero.
        /// </summary>
        private static global::GameCommon.Message.PqQuickPlayFriendRaid Read(global::GameCommon.Message.PqQuickPlayFriendRaid instance, ProtoBuf.ProtoReader reader) {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0) {
                int value;
                if (field == 1) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayFriendRaid();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.StageId = value;
                    continue;
                }
                if (field == 2) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayFriendRaid();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.InstanceId = value;
                    continue;
                }
                if (field == 3) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayFriendRaid();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // This branch uses its own local because field 3 is a byte, not the int shared
                    // by the other branches.
                    byte teamId = reader.ReadByte();
                    instance.TeamId = teamId;
                    continue;
                }
                if (field == 4) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayFriendRaid();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.EnterableRaidCount = value;
                    continue;
                }
                if (instance == null) {
                    instance = new global::GameCommon.Message.PqQuickPlayFriendRaid();
                    ProtoBuf.ProtoReader.NoteObject(instance, reader);
                }
                reader.SkipField();
            }
            if (instance == null) {
                instance = new global::GameCommon.Message.PqQuickPlayFriendRaid();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }

        /// <summary>
        /// Field numbers run 1 and 3 to 8; the numbering leaves out 2 in both this writer and the
        /// matching reader, so a field 2 arriving on the wire is skipped.
        /// </summary>
        private static void Write(global::GameCommon.Message.PqQuickPlayGame instance, ProtoBuf.ProtoWriter writer) {
            if (instance.GetType() != typeof(global::GameCommon.Message.PqQuickPlayGame)) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::GameCommon.Message.PqQuickPlayGame), instance.GetType());
            }
            int stageId = instance.StageId;
            if (stageId != default(int)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32(stageId, writer);
            }
            byte teamId = instance.TeamId;
            if (teamId != default(byte)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(3, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteByte(teamId, writer);
            }
            // A CoplayUid of zero is left out like the other ints, and on reading CoplayUid is
            // then left untouched.
            int coplayUid = instance.CoplayUid;
            if (coplayUid != default(int)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(4, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32(coplayUid, writer);
            }
            // Booleans are written only when true; false is left out and reads back as the
            // property's existing value.
            bool coplayQuickBonus = instance.CoplayQuickBonus;
            if (coplayQuickBonus) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(5, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteBoolean(coplayQuickBonus, writer);
            }
            // The friend item is a nested message sent as length-delimited field 6, and it is
            // emitted only when non-null.
            global::GameCommon.Model.UserItem coplayFriendItem = instance.CoplayFriendItem;
            if (coplayFriendItem != null) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(6, ProtoBuf.WireType.String, writer);
                // StartSubItem opens a length-prefixed block and returns a token that EndSubItem
                // needs to close it; the UserItem overload of Write fills the block in between, so
                // the two calls must pair up around that nested write.
                ProtoBuf.SubItemToken token = ProtoBuf.ProtoWriter.StartSubItem(coplayFriendItem, writer);
                Write(coplayFriendItem, writer);
                ProtoBuf.ProtoWriter.EndSubItem(token, writer);
            }
            // CoplayType is left out when it equals its default. Otherwise only the four named
            // values are written, and any other value goes to the writer's ThrowEnumException.
            global::GameCommon.Data.CoplayType coplayType = instance.CoplayType;
            if (coplayType != default(global::GameCommon.Data.CoplayType)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(7, ProtoBuf.WireType.Variant, writer);
                switch (coplayType) {
                    case global::GameCommon.Data.CoplayType.Normal:
                    case global::GameCommon.Data.CoplayType.Assist:
                    case global::GameCommon.Data.CoplayType.DpsRobbery:
                    case global::GameCommon.Data.CoplayType.Rabbit:
                        ProtoBuf.ProtoWriter.WriteInt32((int)coplayType, writer);
                        break;
                    default:
                        ProtoBuf.ProtoWriter.ThrowEnumException(writer, coplayType);
                        break;
                }
            }
            // Field 8 is a bool and follows the same true-only rule as field 5.
            bool coplayFriendSecondaryItem = instance.CoplayFriendSecondaryItem;
            if (coplayFriendSecondaryItem) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(8, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteBoolean(coplayFriendSecondaryItem, writer);
            }
        }

        /// <summary>
        /// Reads the same field numbers the writer emits; fields 6 and 7 need extra handling for
        /// the nested item and the checked enum.
        /// </summary>
        private static global::GameCommon.Message.PqQuickPlayGame Read(global::GameCommon.Message.PqQuickPlayGame instance, ProtoBuf.ProtoReader reader) {
            // Declared outside the loop and reassigned for every field 7 occurrence, so the last
            // occurrence wins.
            global::GameCommon.Data.CoplayType coplayType = default;
            int field;
            while ((field = reader.ReadFieldHeader()) > 0) {
                int value;
                if (field == 1) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayGame();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.StageId = value;
                    continue;
                }
                if (field == 3) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayGame();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    byte teamId = reader.ReadByte();
                    instance.TeamId = teamId;
                    continue;
                }
                if (field == 4) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayGame();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.CoplayUid = value;
                    continue;
                }
                // flag is shared by the two boolean fields, 5 and 8.
                bool flag;
                if (field == 5) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayGame();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    flag = reader.ReadBoolean();
                    instance.CoplayQuickBonus = flag;
                    continue;
                }
                if (field == 6) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayGame();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // The current item is passed in as the starting instance for the nested read.
                    global::GameCommon.Model.UserItem existingItem = instance.CoplayFriendItem;
                    // The token brackets the nested message. Between StartSubItem and EndSubItem
                    // the reader is confined to the item's bytes, so the inner Read stops at the
                    // item's end instead of consuming the rest of the outer message.
                    ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                    global::GameCommon.Model.UserItem readItem = Read(existingItem, reader);
                    ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    // A null result leaves the previous CoplayFriendItem in place.
                    if (readItem != null) {
                        instance.CoplayFriendItem = readItem;
                    }
                    continue;
                }
                if (field == 7) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayGame();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    // Numbers 0 to 3 map to Normal, Assist, DpsRobbery and Rabbit in that order;
                    // for example 2 yields DpsRobbery, while 4 goes to ThrowEnumException.
                    switch (value) {
                        case 0: coplayType = global::GameCommon.Data.CoplayType.Normal; break;
                        case 1: coplayType = global::GameCommon.Data.CoplayType.Assist; break;
                        case 2: coplayType = global::GameCommon.Data.CoplayType.DpsRobbery; break;
                        case 3: coplayType = global::GameCommon.Data.CoplayType.Rabbit; break;
                        default: reader.ThrowEnumException(typeof(global::GameCommon.Data.CoplayType), value); break;
                    }
                    instance.CoplayType = coplayType;
                    continue;
                }
                // Same true-only boolean handling as field 5, stored in CoplayFriendSecondaryItem.
                if (field == 8) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqQuickPlayGame();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    flag = reader.ReadBoolean();
                    instance.CoplayFriendSecondaryItem = flag;
                    continue;
                }
                if (instance == null) {
                    instance = new global::GameCommon.Message.PqQuickPlayGame();
                    ProtoBuf.ProtoReader.NoteObject(instance, reader);
                }
                reader.SkipField();
            }
            if (instance == null) {
                instance = new global::GameCommon.Message.PqQuickPlayGame();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }

        /// <summary>
        /// Writes TargetItemId as field 1 when nonzero, then every element of MaterialItemIds as
        /// its own field 2 entry.
        /// </summary>
        private static void Write(global::GameCommon.Message.PqRaiseItem instance, ProtoBuf.ProtoWriter writer) {
            if (instance.GetType() != typeof(global::GameCommon.Message.PqRaiseItem)) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::GameCommon.Message.PqRaiseItem), instance.GetType());
            }
            int targetItemId = instance.TargetItemId;
            if (targetItemId != default(int)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32(targetItemId, writer);
            }
            System.Collections.Generic.List<int> materialItemIds = instance.MaterialItemIds;
            if (materialItemIds != null) {
                // The list is written unpacked, with one header per element, so [5, 9] becomes
                // header 2, value 5, header 2, value 9. An empty or null list writes nothing for
                // field 2.
                foreach (int materialItemId in materialItemIds) {
                    ProtoBuf.ProtoWriter.WriteFieldHeader(2, ProtoBuf.WireType.Variant, writer);
                    ProtoBuf.ProtoWriter.WriteInt32(materialItemId, writer);
                }
            }
        }

        /// <summary>
        /// Reads field 1 as a plain int and field 2 as a repeated int, which may arrive either
        /// unpacked or packed.
        /// </summary>
        private static global::GameCommon.Message.PqRaiseItem Read(global::GameCommon.Message.PqRaiseItem instance, ProtoBuf.ProtoReader reader) {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0) {
                int value;
                if (field == 1) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqRaiseItem();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    value = reader.ReadInt32();
                    instance.TargetItemId = value;
                    continue;
                }
                if (field == 2) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqRaiseItem();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    // Elements are appended to any list already on the instance, so reading into
                    // an existing message extends its list instead of replacing it.
                    System.Collections.Generic.List<int> materialItemIds = instance.MaterialItemIds;
                    // Keeps the starting reference so the code can tell afterwards whether a new
                    // list had to be allocated.
                    System.Collections.Generic.List<int> originalItemIds = materialItemIds;
                    if (materialItemIds == null) {
                        materialItemIds = new System.Collections.Generic.List<int>();
                    }
                    // A wire type other than length-delimited means unpacked elements: the current
                    // value is read, then TryReadFieldHeader keeps consuming headers that
                    // immediately follow with the same field number, so consecutive entries are
                    // gathered in one pass.
                    if (reader.WireType != ProtoBuf.WireType.String) {
                        // value is reused here to hold the field number, 2, that
                        // TryReadFieldHeader compares each following header against.
                        value = reader.FieldNumber;
                        do {
                            materialItemIds.Add(reader.ReadInt32());
                        } while (reader.TryReadFieldHeader(value));
                    }
                    else {
                        // A length-delimited wire type means packed elements: all varints sit
                        // inside one length-prefixed block, and HasSubValue reports whether
                        // another value remains before the block ends. For example, a packed block
                        // holding 5 and 9 adds 5, then 9, and then HasSubValue returns false.
                        ProtoBuf.SubItemToken token = ProtoBuf.ProtoReader.StartSubItem(reader);
                        while (ProtoBuf.ProtoReader.HasSubValue(ProtoBuf.WireType.Variant, reader)) {
                            materialItemIds.Add(reader.ReadInt32());
                        }
                        ProtoBuf.ProtoReader.EndSubItem(token, reader);
                    }
                    // Only a newly allocated list is assigned. When the instance already had a
                    // list, the elements were added to it directly and no assignment is needed;
                    // when the property started as null, this sets the fresh list.
                    System.Collections.Generic.List<int> newItemIds = originalItemIds == materialItemIds ? null : materialItemIds;
                    if (newItemIds != null) {
                        instance.MaterialItemIds = newItemIds;
                    }
                    continue;
                }
                if (instance == null) {
                    instance = new global::GameCommon.Message.PqRaiseItem();
                    ProtoBuf.ProtoReader.NoteObject(instance, reader);
                }
                reader.SkipField();
            }
            if (instance == null) {
                instance = new global::GameCommon.Message.PqRaiseItem();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }

        /// <summary>
        /// A single field: TankId as field 1, left out when zero.
        /// </summary>
        private static void Write(global::GameCommon.Message.PqRaiseTank instance, ProtoBuf.ProtoWriter writer) {
            if (instance.GetType() != typeof(global::GameCommon.Message.PqRaiseTank)) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::GameCommon.Message.PqRaiseTank), instance.GetType());
            }
            int tankId = instance.TankId;
            if (tankId != default(int)) {
                ProtoBuf.ProtoWriter.WriteFieldHeader(1, ProtoBuf.WireType.Variant, writer);
                ProtoBuf.ProtoWriter.WriteInt32(tankId, writer);
            }
        }

        /// <summary>
        /// Reads field 1 into TankId and skips any other field number.
        /// </summary>
        private static global::GameCommon.Message.PqRaiseTank Read(global::GameCommon.Message.PqRaiseTank instance, ProtoBuf.ProtoReader reader) {
            int field;
            while ((field = reader.ReadFieldHeader()) > 0) {
                if (field == 1) {
                    if (instance == null) {
                        instance = new global::GameCommon.Message.PqRaiseTank();
                        ProtoBuf.ProtoReader.NoteObject(instance, reader);
                    }
                    int tankId = reader.ReadInt32();
                    instance.TankId = tankId;
                    continue;
                }
                if (instance == null) {
                    instance = new global::GameCommon.Message.PqRaiseTank();
                    ProtoBuf.ProtoReader.NoteObject(instance, reader);
                }
                reader.SkipField();
            }
            if (instance == null) {
                instance = new global::GameCommon.Message.PqRaiseTank();
                ProtoBuf.ProtoReader.NoteObject(instance, reader);
            }
            return instance;
        }

        /// <summary>
        /// No fields: a valid instance writes nothing, and only the exact-type check runs.
        /// </summary>
        private static void Write(global::GameCommon.Message.PqRefillRaidStamina instance, ProtoBuf.ProtoWriter writer) {
            if (instance.GetType() != typeof(global::GameCommon.Message.PqRefillRaidStamina)) {
                ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(global::GameCommon.Message.PqRefillRaidStamina), instance.GetType());
            }
        }
    }
#pragma warning restore CS1591
