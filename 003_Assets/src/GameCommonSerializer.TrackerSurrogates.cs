/*
 * Reads and writes protobuf wire data for dictionary-tracker surrogates and their change entries,
 * for four enums, and for an int-keyed HallOfFameData pair, as static overloads on the partial
 * TypeModel. A surrogate Write emits each change entry as a length-delimited sub-item and hands it
 * to the matching change-entry Write; the surrogate Read does the same in reverse through the
 * matching change-entry Read. Each Read takes an existing value, fills it from the fields it finds
 * and returns it. Every StartSubItem token must be closed by its EndSubItem before the next
 * sibling field is touched. The enum overloads map members to fixed wire numbers and throw on any
 * value outside the map.
 */
#pragma warning disable 1591, 0612
#region Designer generated code

using pb = global::ProtoBuf;
using System;
using System.Collections.Generic;
using TrackableData.Protobuf;
public sealed partial class GameCommonSerializer : pb::Meta.TypeModel {
  /// <summary>
  /// Fills a caller-supplied change entry in place, so value must not be null. Fields absent from
  /// the stream leave the entry's existing properties untouched; for example, a stream holding only
  /// field 2 = 7 changes Key alone.
  /// </summary>
  private static TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<int, short>.Change Read(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<int, short>.Change value, pb::ProtoReader source) {
    // The local starts at the enum default but is copied to value.Operation only when field 1
    // actually appears.
    TrackableData.TrackableDictionaryOperation TrackableData_TrackableDictionaryTracker_Change_Operation__read = default(TrackableData.TrackableDictionaryOperation);
    int field;
    // A zero header ends the loop, which marks the end of the enclosing sub-item or stream.
    while ((field = source.ReadFieldHeader()) > 0) {
      switch (field) {
        case 1:
          // Wire numbers 0 to 3 map to None, Add, Remove and Modify; the same table is used by
          // every change-entry Read and Write here.
          int Operation__num = source.ReadInt32();
          switch (Operation__num) {
            case (int) 0: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.None; break;
            case (int) 1: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.Add; break;
            case (int) 2: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.Remove; break;
            case (int) 3: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.Modify; break;
            // Any other number, such as 4 or -1, raises the reader's enum exception instead of
            // storing an unmapped operation.
            default: source.ThrowEnumException(typeof(TrackableData.TrackableDictionaryOperation), Operation__num); break;
          }
          value.Operation = TrackableData_TrackableDictionaryTracker_Change_Operation__read;
          break;
        // The key is read as a 32-bit integer and the new value as a 16-bit one, matching the int
        // and short type arguments.
        case 2: value.Key = source.ReadInt32(); break;
        case 3: value.NewValue = source.ReadInt16(); break;
        // Unknown field numbers are skipped rather than rejected, so entries carrying extra fields
        // still read.
        default: source.SkipField(); break;
      }
    }
    return value;
  }
  /// <summary>
  /// Rejects any runtime subclass of the surrogate before writing. A null ChangeList and an empty
  /// one both produce no field at all.
  /// </summary>
  private static void Write(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime> value, pb::ProtoWriter dest) {
    if(value.GetType() != typeof(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>)) pb::Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>), value.GetType());
    List<TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>.Change> ChangeList__element_list = value.ChangeList;
    if (ChangeList__element_list != null) {
      foreach (var item in ChangeList__element_list) { 
        // Each entry is its own field-1 record, not a packed array, so a list of three entries
        // writes three field-1 headers.
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, dest);
        // The token brackets the nested entry so its length prefix can be written; null is passed
        // as the instance, so no object is handed to the writer for these entries.
        pb::SubItemToken token = pb::ProtoWriter.StartSubItem(null, dest);
        // Overload resolution sends this to the change-entry Write for the same type arguments.
        Write(item, dest);
        pb::ProtoWriter.EndSubItem(token, dest);
      }
    }
  }
  /// <summary>
  /// Accepts a null value and creates the surrogate lazily, so a message with no fields still
  /// returns a fresh, registered instance.
  /// </summary>
  private static TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime> Read(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime> value, pb::ProtoReader source) {
    int field;
    while ((field = source.ReadFieldHeader()) > 0) {
      switch (field) {
        case 1:
          // The instance is created and noted with the reader before any entries are read into it,
          // so the reader knows it while its children are decoded.
          if(value == null) {
            value = new TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>();
            pb::ProtoReader.NoteObject(value, source);
          }
          // The second local keeps the original list reference, which is how the code later tells
          // whether it made a new list.
          List<TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>.Change> ChangeList__element_list = value.ChangeList, ChangeList__element_list__ = ChangeList__element_list;
          var available_ChangeList__element_list = ChangeList__element_list != null;
          // An existing list is appended to rather than replaced, so entries already present on
          // the instance survive the read.
          if(!available_ChangeList__element_list) ChangeList__element_list = new List<TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>.Change>();
          // Remembers the field number so the loop below can consume a run of consecutive field-1
          // records in one pass.
          int ChangeList__key = source.FieldNumber;
          // For example, three back-to-back field-1 records are read by three iterations of this
          // loop before control returns to the outer switch.
          do {
            pb::SubItemToken token = pb::ProtoReader.StartSubItem(source);
            // Each element gets a fresh change entry, which satisfies the non-null precondition of
            // the change-entry Read.
            TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>.Change ChangeList__element_list__value = Read(new TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>.Change(), source);
            // EndSubItem must follow the element read so the reader returns to the parent
            // message's boundaries.
            pb::ProtoReader.EndSubItem(token, source);
            ChangeList__element_list.Add(ChangeList__element_list__value);
          } while (source.TryReadFieldHeader(ChangeList__key));
          // Stores the list back only when it was newly created; a reused list is already
          // referenced by the instance.
          if(ChangeList__element_list__ != ChangeList__element_list) value.ChangeList = ChangeList__element_list;
          break;
        default:
          // Unknown fields still force the instance into existence before they are skipped, so it
          // is noted with the reader in stream order.
          if(value == null) {
            value = new TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>();
            pb::ProtoReader.NoteObject(value, source);
          }
          source.SkipField();
          break;
      }
    }
    // Covers an empty message, where the loop body never runs.
    if(value == null) {
      value = new TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>();
      pb::ProtoReader.NoteObject(value, source);
    }
    return value;
  }
  /// <summary>
  /// Always writes Operation and Key, even when they hold their defaults, and always writes
  /// NewValue as well.
  /// </summary>
  private static void Write(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>.Change value, pb::ProtoWriter dest) {
    TrackableData.TrackableDictionaryOperation Operation__val = value.Operation;
    pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, dest);
// Unmapped operations throw through the writer instead of writing an arbitrary number.
switch(Operation__val) {
case TrackableData.TrackableDictionaryOperation.None:
    pb::ProtoWriter.WriteInt32((int) 0, dest);
    break;
case TrackableData.TrackableDictionaryOperation.Add:
    pb::ProtoWriter.WriteInt32((int) 1, dest);
    break;
case TrackableData.TrackableDictionaryOperation.Remove:
    pb::ProtoWriter.WriteInt32((int) 2, dest);
    break;
case TrackableData.TrackableDictionaryOperation.Modify:
    pb::ProtoWriter.WriteInt32((int) 3, dest);
    break;
default:
    pb::ProtoWriter.ThrowEnumException(dest, Operation__val);
    break;
}
    short Key__val = value.Key;
    pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.Variant, dest);
    // The short key is written as a varint under field 2; negative keys still encode, as a
    // sign-extended varint.
    pb::ProtoWriter.WriteInt16(Key__val, dest);
    System.DateTime NewValue__val = value.NewValue;
    // The DateTime goes out with String wire type because BclHelpers encodes it as a nested
    // length-delimited value, not a plain varint.
    pb::ProtoWriter.WriteFieldHeader(3, pb::WireType.String, dest);
    // This field is written unconditionally, unlike NewValue in the byte-keyed entry, which is
    // omitted when zero.
    pb::BclHelpers.WriteDateTime(NewValue__val, dest);
  }
  /// <summary>
  /// Same shape as the int-keyed entry Read, but the key is a 16-bit integer and NewValue is
  /// decoded through BclHelpers to match how Write encodes it.
  /// </summary>
  private static TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>.Change Read(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<short, System.DateTime>.Change value, pb::ProtoReader source) {
    TrackableData.TrackableDictionaryOperation TrackableData_TrackableDictionaryTracker_Change_Operation__read = default(TrackableData.TrackableDictionaryOperation);
    int field;
    while ((field = source.ReadFieldHeader()) > 0) {
      switch (field) {
        case 1:
          int Operation__num = source.ReadInt32();
          switch (Operation__num) {
            case (int) 0: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.None; break;
            case (int) 1: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.Add; break;
            case (int) 2: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.Remove; break;
            case (int) 3: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.Modify; break;
            default: source.ThrowEnumException(typeof(TrackableData.TrackableDictionaryOperation), Operation__num); break;
          }
          value.Operation = TrackableData_TrackableDictionaryTracker_Change_Operation__read;
          break;
        case 2: value.Key = source.ReadInt16(); break;
        // ReadDateTime consumes the nested value whose header the loop has just read for field 3.
        case 3: value.NewValue = pb::BclHelpers.ReadDateTime(source); break;
        default: source.SkipField(); break;
      }
    }
    return value;
  }
  /// <summary>
  /// Same layout as the short-keyed surrogate Write: exact type check, then one field-1 sub-item
  /// per entry, with nothing written for a null or empty list.
  /// </summary>
  private static void Write(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short> value, pb::ProtoWriter dest) {
    if(value.GetType() != typeof(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>)) pb::Meta.TypeModel.ThrowUnexpectedSubtype(typeof(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>), value.GetType());
    List<TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>.Change> ChangeList__element_list = value.ChangeList;
    if (ChangeList__element_list != null) {
      foreach (var item in ChangeList__element_list) { 
        pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.String, dest);
        pb::SubItemToken token = pb::ProtoWriter.StartSubItem(null, dest);
        Write(item, dest);
        pb::ProtoWriter.EndSubItem(token, dest);
      }
    }
  }
  /// <summary>
  /// Mirrors the short-keyed surrogate Read: lazy creation, reuse of an existing ChangeList, and a
  /// final creation step for empty messages.
  /// </summary>
  private static TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short> Read(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short> value, pb::ProtoReader source) {
    int field;
    while ((field = source.ReadFieldHeader()) > 0) {
      switch (field) {
        case 1:
          if(value == null) {
            value = new TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>();
            pb::ProtoReader.NoteObject(value, source);
          }
          List<TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>.Change> ChangeList__element_list = value.ChangeList, ChangeList__element_list__ = ChangeList__element_list;
          var available_ChangeList__element_list = ChangeList__element_list != null;
          if(!available_ChangeList__element_list) ChangeList__element_list = new List<TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>.Change>();
          int ChangeList__key = source.FieldNumber;
          do {
            pb::SubItemToken token = pb::ProtoReader.StartSubItem(source);
            TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>.Change ChangeList__element_list__value = Read(new TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>.Change(), source);
            pb::ProtoReader.EndSubItem(token, source);
            ChangeList__element_list.Add(ChangeList__element_list__value);
          } while (source.TryReadFieldHeader(ChangeList__key));
          if(ChangeList__element_list__ != ChangeList__element_list) value.ChangeList = ChangeList__element_list;
          break;
        default:
          if(value == null) {
            value = new TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>();
            pb::ProtoReader.NoteObject(value, source);
          }
          source.SkipField();
          break;
      }
    }
    if(value == null) {
      value = new TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>();
      pb::ProtoReader.NoteObject(value, source);
    }
    return value;
  }
  /// <summary>
  /// Operation and Key are always written; NewValue is written only when it is non-zero.
  /// </summary>
  private static void Write(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>.Change value, pb::ProtoWriter dest) {
    TrackableData.TrackableDictionaryOperation Operation__val = value.Operation;
    pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, dest);
switch(Operation__val) {
case TrackableData.TrackableDictionaryOperation.None:
    pb::ProtoWriter.WriteInt32((int) 0, dest);
    break;
case TrackableData.TrackableDictionaryOperation.Add:
    pb::ProtoWriter.WriteInt32((int) 1, dest);
    break;
case TrackableData.TrackableDictionaryOperation.Remove:
    pb::ProtoWriter.WriteInt32((int) 2, dest);
    break;
case TrackableData.TrackableDictionaryOperation.Modify:
    pb::ProtoWriter.WriteInt32((int) 3, dest);
    break;
default:
    pb::ProtoWriter.ThrowEnumException(dest, Operation__val);
    break;
}
    byte Key__val = value.Key;
    pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.Variant, dest);
    // The byte key is written as a varint, taking one byte on the wire for keys 0 to 127 and two
    // for 128 to 255.
    pb::ProtoWriter.WriteByte(Key__val, dest);
    short NewValue__val = value.NewValue;
    // A NewValue of 0 produces no field 3, so the reader sees no value and leaves NewValue as the
    // fresh entry holds it; for example, Key 5 with NewValue 0 encodes only fields 1 and 2.
    if(!object.Equals(NewValue__val, default(short))){
            pb::ProtoWriter.WriteFieldHeader(3, pb::WireType.Variant, dest);
      pb::ProtoWriter.WriteInt16(NewValue__val, dest);
    }
  }
  /// <summary>
  /// Same as the other entry Reads apart from the field types: field 2 is read as a byte and field
  /// 3 as a 16-bit integer.
  /// </summary>
  private static TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>.Change Read(TrackableData.Protobuf.TrackableDictionaryTrackerSurrogate<byte, short>.Change value, pb::ProtoReader source) {
    TrackableData.TrackableDictionaryOperation TrackableData_TrackableDictionaryTracker_Change_Operation__read = default(TrackableData.TrackableDictionaryOperation);
    int field;
    while ((field = source.ReadFieldHeader()) > 0) {
      switch (field) {
        case 1:
          int Operation__num = source.ReadInt32();
          switch (Operation__num) {
            case (int) 0: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.None; break;
            case (int) 1: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.Add; break;
            case (int) 2: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.Remove; break;
            case (int) 3: TrackableData_TrackableDictionaryTracker_Change_Operation__read = TrackableData.TrackableDictionaryOperation.Modify; break;
            default: source.ThrowEnumException(typeof(TrackableData.TrackableDictionaryOperation), Operation__num); break;
          }
          value.Operation = TrackableData_TrackableDictionaryTracker_Change_Operation__read;
          break;
        // Matches WriteByte on the write side; the key field uses the same varint header.
        case 2: value.Key = source.ReadByte(); break;
        case 3: value.NewValue = source.ReadInt16(); break;
        default: source.SkipField(); break;
      }
    }
    return value;
  }
  /// <summary>
  /// Writes its own field-1 varint header before the number, so the enum always lands as field 1 of
  /// whatever message is currently open.
  /// </summary>
  private static void Write(GameCommon.Data.GoodsType value, pb::ProtoWriter dest)
        {
			pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, dest);

            switch(value)
            {
				// The numbers are not contiguous: 5 to 10, 17, 19, 20 and 25 to 30 are unused, and
				// each member's number must match the Read table below exactly.
				case GameCommon.Data.GoodsType.Coin:			pb::ProtoWriter.WriteInt32((int) 0, dest); break;
				case GameCommon.Data.GoodsType.Ruby:			pb::ProtoWriter.WriteInt32((int) 1, dest); break;
				case GameCommon.Data.GoodsType.Honor:			pb::ProtoWriter.WriteInt32((int) 2, dest); break;
				case GameCommon.Data.GoodsType.Rideable:		pb::ProtoWriter.WriteInt32((int) 3, dest); break;
				case GameCommon.Data.GoodsType.AlchemiaCore:	pb::ProtoWriter.WriteInt32((int) 4, dest); break;
				case GameCommon.Data.GoodsType.Weapon:			pb::ProtoWriter.WriteInt32((int) 11, dest); break;
				case GameCommon.Data.GoodsType.Armor:			pb::ProtoWriter.WriteInt32((int) 12, dest); break;
				case GameCommon.Data.GoodsType.Accessory:		pb::ProtoWriter.WriteInt32((int) 13, dest); break;
				case GameCommon.Data.GoodsType.Costume:			pb::ProtoWriter.WriteInt32((int) 14, dest); break;
				case GameCommon.Data.GoodsType.Food:			pb::ProtoWriter.WriteInt32((int) 15, dest); break;
				case GameCommon.Data.GoodsType.Charm:			pb::ProtoWriter.WriteInt32((int) 16, dest); break;
				case GameCommon.Data.GoodsType.Exp:				pb::ProtoWriter.WriteInt32((int) 18, dest); break;
				case GameCommon.Data.GoodsType.HeroTicket:		pb::ProtoWriter.WriteInt32((int) 21, dest); break;
				case GameCommon.Data.GoodsType.Stat:			pb::ProtoWriter.WriteInt32((int) 22, dest); break;
				case GameCommon.Data.GoodsType.Parts:			pb::ProtoWriter.WriteInt32((int) 23, dest); break;
				case GameCommon.Data.GoodsType.CatalystResolve:	pb::ProtoWriter.WriteInt32((int) 24, dest); break;
				case GameCommon.Data.GoodsType.Relic:			pb::ProtoWriter.WriteInt32((int) 31, dest); break;
				// Any member without a row here throws rather than being written.
				default: pb::ProtoWriter.ThrowEnumException(dest, value); break;
            }
        }
    
        /// <summary>
        /// Reads only the number and no header, so the caller must already have consumed the field
        /// header; it ignores the incoming value unless no mapping applies.
        /// </summary>
        private static GameCommon.Data.GoodsType Read(GameCommon.Data.GoodsType value, pb::ProtoReader source)
        {
			// For example, 18 maps to Exp and 31 to Relic, while 17 or 25 reach the default branch
			// and throw.
			int num = source.ReadInt32();
			switch(num)
            {
				case (int) 0: value = GameCommon.Data.GoodsType.Coin; break;
				case (int) 1: value = GameCommon.Data.GoodsType.Ruby; break;
				case (int) 2: value = GameCommon.Data.GoodsType.Honor; break;
				case (int) 3: value = GameCommon.Data.GoodsType.Rideable; break;
				case (int) 4: value = GameCommon.Data.GoodsType.AlchemiaCore; break;
				case (int) 11: value = GameCommon.Data.GoodsType.Weapon; break;
				case (int) 12: value = GameCommon.Data.GoodsType.Armor; break;
				case (int) 13: value = GameCommon.Data.GoodsType.Accessory; break;
				case (int) 14: value = GameCommon.Data.GoodsType.Costume; break;
				case (int) 15: value = GameCommon.Data.GoodsType.Food; break;
				case (int) 16: value = GameCommon.Data.GoodsType.Charm; break;
				case (int) 18: value = GameCommon.Data.GoodsType.Exp; break;
				case (int) 21: value = GameCommon.Data.GoodsType.HeroTicket; break;
				case (int) 22: value = GameCommon.Data.GoodsType.Stat; break;
				case (int) 23: value = GameCommon.Data.GoodsType.Parts; break;
				case (int) 24: value = GameCommon.Data.GoodsType.CatalystResolve; break;
				case (int) 31: value = GameCommon.Data.GoodsType.Relic; break;
				default: source.ThrowEnumException(typeof(GameCommon.Data.GoodsType), num); break;
            }
			return value;
        }

  /// <summary>
  /// Only three members are mapped, to 1, 2 and 11; 0 has no member, so it is never written.
  /// </summary>
  private static void Write(GameCommon.Data.DynDataId value, pb::ProtoWriter dest)
        {
			pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, dest);

            switch(value)
            {
				case GameCommon.Data.DynDataId.WeaponEvolveCount:		pb::ProtoWriter.WriteInt32((int) 1, dest); break;
				case GameCommon.Data.DynDataId.ACCEvolveId:				pb::ProtoWriter.WriteInt32((int) 2, dest); break;
				case GameCommon.Data.DynDataId.AccessoryEvolveCount:	pb::ProtoWriter.WriteInt32((int) 11, dest); break;
				default: pb::ProtoWriter.ThrowEnumException(dest, value); break;
            }
        }
    
        /// <summary>
        /// A stored 0 or any number other than 1, 2 or 11 throws on read.
        /// </summary>
        private static GameCommon.Data.DynDataId Read(GameCommon.Data.DynDataId value, pb::ProtoReader source)
        {
			int num = source.ReadInt32();
			switch(num)
            {
				case (int) 1: value = GameCommon.Data.DynDataId.WeaponEvolveCount; break;
				case (int) 2: value = GameCommon.Data.DynDataId.ACCEvolveId; break;
				case (int) 11: value = GameCommon.Data.DynDataId.AccessoryEvolveCount; break;
				default: source.ThrowEnumException(typeof(GameCommon.Data.DynDataId), num); break;
            }
			return value;
        }

  /// <summary>
  /// Members map in order to 0 through 7, from None up to SSS.
  /// </summary>
  private static void Write(GameCommon.Model.UserStageGrade value, pb::ProtoWriter dest)
        {
			pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, dest);

            switch(value)
            {
				case GameCommon.Model.UserStageGrade.None:	pb::ProtoWriter.WriteInt32((int) 0, dest); break;
				case GameCommon.Model.UserStageGrade.D:		pb::ProtoWriter.WriteInt32((int) 1, dest); break;
				case GameCommon.Model.UserStageGrade.C:		pb::ProtoWriter.WriteInt32((int) 2, dest); break;
				case GameCommon.Model.UserStageGrade.B:		pb::ProtoWriter.WriteInt32((int) 3, dest); break;
				case GameCommon.Model.UserStageGrade.A:		pb::ProtoWriter.WriteInt32((int) 4, dest); break;
				case GameCommon.Model.UserStageGrade.S:		pb::ProtoWriter.WriteInt32((int) 5, dest); break;
				case GameCommon.Model.UserStageGrade.SS:	pb::ProtoWriter.WriteInt32((int) 6, dest); break;
				case GameCommon.Model.UserStageGrade.SSS:	pb::ProtoWriter.WriteInt32((int) 7, dest); break;
				default: pb::ProtoWriter.ThrowEnumException(dest, value); break;
            }
        }
    
        /// <summary>
        /// For example, 4 reads back as A and 8 throws, since the table stops at 7.
        /// </summary>
        private static GameCommon.Model.UserStageGrade Read(GameCommon.Model.UserStageGrade value, pb::ProtoReader source)
        {
			int num = source.ReadInt32();
			switch(num)
            {
				case (int) 0: value = GameCommon.Model.UserStageGrade.None; break;
				case (int) 1: value = GameCommon.Model.UserStageGrade.D; break;
				case (int) 2: value = GameCommon.Model.UserStageGrade.C; break;
				case (int) 3: value = GameCommon.Model.UserStageGrade.B; break;
				case (int) 4: value = GameCommon.Model.UserStageGrade.A; break;
				case (int) 5: value = GameCommon.Model.UserStageGrade.S; break;
				case (int) 6: value = GameCommon.Model.UserStageGrade.SS; break;
				case (int) 7: value = GameCommon.Model.UserStageGrade.SSS; break;
				default: source.ThrowEnumException(typeof(GameCommon.Model.UserStageGrade), num); break;
            }
			return value;
        }

  /// <summary>
  /// Members map in order to 0 through 5, from Bronze to Master.
  /// </summary>
  private static void Write(GameCommon.Data.EndlessGuildLeagueType value, pb::ProtoWriter dest)
        {
			pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, dest);

            switch(value)
            {
				case GameCommon.Data.EndlessGuildLeagueType.Bronze:		pb::ProtoWriter.WriteInt32((int) 0, dest); break;
				case GameCommon.Data.EndlessGuildLeagueType.Silver:		pb::ProtoWriter.WriteInt32((int) 1, dest); break;
				case GameCommon.Data.EndlessGuildLeagueType.Gold:		pb::ProtoWriter.WriteInt32((int) 2, dest); break;
				case GameCommon.Data.EndlessGuildLeagueType.Platinum:	pb::ProtoWriter.WriteInt32((int) 3, dest); break;
				case GameCommon.Data.EndlessGuildLeagueType.Diamond:	pb::ProtoWriter.WriteInt32((int) 4, dest); break;
				case GameCommon.Data.EndlessGuildLeagueType.Master:		pb::ProtoWriter.WriteInt32((int) 5, dest); break;
				default: pb::ProtoWriter.ThrowEnumException(dest, value); break;
            }
        }
    
        /// <summary>
        /// The inverse of the Write table above; 6 or above, and any negative number, reach the
        /// default branch and throw.
        /// </summary>
        private static GameCommon.Data.EndlessGuildLeagueType Read(GameCommon.Data.EndlessGuildLeagueType value, pb::ProtoReader source)
        {
			int num = source.ReadInt32();
			switch(num)
            {
				case (int) 0: value = GameCommon.Data.EndlessGuildLeagueType.Bronze; break;
				case (int) 1: value = GameCommon.Data.EndlessGuildLeagueType.Silver; break;
				case (int) 2: value = GameCommon.Data.EndlessGuildLeagueType.Gold; break;
				case (int) 3: value = GameCommon.Data.EndlessGuildLeagueType.Platinum; break;
				case (int) 4: value = GameCommon.Data.EndlessGuildLeagueType.Diamond; break;
				case (int) 5: value = GameCommon.Data.EndlessGuildLeagueType.Master; break;
				default: source.ThrowEnumException(typeof(GameCommon.Data.EndlessGuildLeagueType), num); break;
            }
			return value;
        }

  /// <summary>
  /// The key is always written as field 1; the value becomes field 2 only when it is non-null, so a
  /// pair holding null encodes as its key alone.
  /// </summary>
  private static void Write(System.Collections.Generic.KeyValuePair<int, GameCommon.Message.HallOfFameData> value, pb::ProtoWriter dest)
        {
            int Key__val = value.Key;
            pb::ProtoWriter.WriteFieldHeader(1, pb::WireType.Variant, dest);
            pb::ProtoWriter.WriteInt32(Key__val, dest);
            GameCommon.Message.HallOfFameData Value__val = value.Value;
            if(Value__val != null) {
              pb::ProtoWriter.WriteFieldHeader(2, pb::WireType.String, dest);
              // Unlike the change entries, the value object itself is handed to StartSubItem.
              pb::SubItemToken token = pb::ProtoWriter.StartSubItem(Value__val, dest);
              // Resolves to the HallOfFameData overload of Write; the sub-item token wraps its
              // output with a length prefix.
              Write(Value__val, dest);
              pb::ProtoWriter.EndSubItem(token, dest);
            }
        }

        /// <summary>
        /// A KeyValuePair cannot be changed in place, so the key and value are held in locals
        /// seeded from the incoming pair, and a new pair is built after the loop.
        /// </summary>
        private static System.Collections.Generic.KeyValuePair<int, GameCommon.Message.HallOfFameData> Read(System.Collections.Generic.KeyValuePair<int, GameCommon.Message.HallOfFameData> value, pb::ProtoReader source)
        {
            // A missing field 1 keeps the incoming key, so an empty message returns the incoming
            // pair's contents unchanged.
            int Key__val = value.Key;
            GameCommon.Message.HallOfFameData Value__val = value.Value;
            int field;
            while ((field = source.ReadFieldHeader()) > 0)
            {
                    switch (field)
            {
                    case 1:
                Key__val = source.ReadInt32();
                break;
                    case 2:
                pb::SubItemToken token = pb::ProtoReader.StartSubItem(source);
                // The existing value is passed in, so the HallOfFameData Read can fill it rather
                // than start from nothing.
                GameCommon.Message.HallOfFameData Value__read = Read(Value__val, source);
                pb::ProtoReader.EndSubItem(token, source);
                // A null result keeps the previous value instead of clearing it.
                if(Value__read != null) Value__val = Value__read;
                break;
                    default:
                source.SkipField();
                break;
                    }
            }
            // For example, an incoming default pair (0, null) and a stream with field 1 = 5 and a
            // field-2 message return a new pair with key 5 and the value just read.
            value = new System.Collections.Generic.KeyValuePair<int, GameCommon.Message.HallOfFameData>(Key__val, Value__val);
            return value;
        }
}

#endregion
