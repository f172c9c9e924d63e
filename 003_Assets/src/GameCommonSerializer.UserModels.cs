/*
 * Converts four player-record models (friend, item, mission and mail post) to and from the
 * protobuf wire format through static Write and Read overloads on this partial TypeModel class.
 * Each Write first rejects any runtime subtype. It then emits fields in ascending field number,
 * always writing DateTime fields and leaving out numeric, enum and string fields that hold zero,
 * their first enum member or null. Each Read loops over field headers until the reader reports
 * none are left. It creates and registers the target object on the first header, or after the loop
 * for an empty message, and skips field numbers it does not know. The integer tables in the enum
 * switches set each member's wire number explicitly, so those tables, not the enum declarations,
 * define the encoded values.
 */
using System;
using ProtoBuf;
using ProtoBuf.Meta;

public sealed partial class GameCommonSerializer: TypeModel {
  /// <summary>
  /// Writes one UserFriend as the body of a message, with field headers 1 to 4 in ascending order,
  /// into a writer shared with the caller; nothing here starts or ends an enclosing message.
  /// </summary>
  private static void Write(global::GameCommon.Model.UserFriend value, ProtoWriter writer)
  {
    // Comparing exact Type references means a subclass of UserFriend is refused rather than
    // written with only the base fields; ThrowUnexpectedSubtype receives both the expected and the
    // actual type.
    if ((object)((object)value).GetType() != (object)typeof(global::GameCommon.Model.UserFriend))
      global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (global::GameCommon.Model.UserFriend), ((object) value).GetType());
    // CoplayLastTime is written unconditionally, even at DateTime.MinValue, so field 1 appears in
    // every encoded friend.
    System.DateTime coplayLastTime = value.CoplayLastTime;
    // BclHelpers writes the DateTime as a nested length-delimited value, which is why the header
    // uses WireType.String rather than Variant.
    ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
    BclHelpers.WriteDateTime(coplayLastTime, writer);
    short coplayCoolTime = value.CoplayCoolTime;
    // Zero is the value a fresh object already has on reading, so it is left out; a cool time of 0
    // adds no bytes, while 30 adds a one-byte tag and a one-byte varint.
    if ((int) coplayCoolTime != 0)
    {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
      ProtoWriter.WriteInt16(coplayCoolTime, writer);
    }
    // Like CoplayLastTime, RegisterTime is always written, here as field 3.
    System.DateTime registerTime = value.RegisterTime;
    ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
    BclHelpers.WriteDateTime(registerTime, writer);
    byte rewardCount = value.RewardCount;
    // RewardCount of zero is omitted like the cool time; a byte above 127 still goes out as a
    // two-byte varint.
    if (rewardCount != (byte) 0)
    {
      ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
      ProtoWriter.WriteByte(rewardCount, writer);
    }
  }
  /// <summary>
  /// Fills a UserFriend from the current message. The caller may pass an existing instance to merge
  /// into, or null to have one created; either way the object that received the fields is returned.
  /// </summary>
  private static global::GameCommon.Model.UserFriend Read(global::GameCommon.Model.UserFriend value, ProtoReader reader)
  {
    int fieldNumber;
    // ReadFieldHeader yields 0 at the end of the message, which ends the loop. Each known case
    // ends with continue so it bypasses the SkipField at the bottom, which only unknown field
    // numbers reach.
    while ((fieldNumber = reader.ReadFieldHeader()) > 0)
    {
      switch (fieldNumber)
      {
        case 1:
          // The instance is created on the first field and passed to NoteObject before any
          // property is set, so the reader can track it as the object being built. The block is
          // repeated in every case because any field may arrive first.
          if (value == null)
          {
            global::GameCommon.Model.UserFriend userFriend = new global::GameCommon.Model.UserFriend();
            ProtoReader.NoteObject((object) userFriend, reader);
            value = userFriend;
          }
          System.DateTime coplayLastTime = BclHelpers.ReadDateTime(reader);
          // If a field number occurs twice in the stream, the later value overwrites the earlier
          // one.
          value.CoplayLastTime = coplayLastTime;
          continue;
        case 2:
          if (value == null)
          {
            global::GameCommon.Model.UserFriend userFriend = new global::GameCommon.Model.UserFriend();
            ProtoReader.NoteObject((object) userFriend, reader);
            value = userFriend;
          }
          // Each case reads with the same width the writer used: Int16 for field 2, Byte for field
          // 4, DateTime for fields 1 and 3.
          short coplayCoolTime = reader.ReadInt16();
          value.CoplayCoolTime = coplayCoolTime;
          continue;
        case 3:
          if (value == null)
          {
            global::GameCommon.Model.UserFriend userFriend = new global::GameCommon.Model.UserFriend();
            ProtoReader.NoteObject((object) userFriend, reader);
            value = userFriend;
          }
          System.DateTime registerTime = BclHelpers.ReadDateTime(reader);
          value.RegisterTime = registerTime;
          continue;
        case 4:
          if (value == null)
          {
            global::GameCommon.Model.UserFriend userFriend = new global::GameCommon.Model.UserFriend();
            ProtoReader.NoteObject((object) userFriend, reader);
            value = userFriend;
          }
          byte rewardCount = reader.ReadByte();
          value.RewardCount = rewardCount;
          continue;
        // An unknown field number still forces the instance into existence. It then leaves the
        // switch and reaches SkipField, which consumes that field's payload according to its wire
        // type so the next header is read from the right position.
        default:
          if (value == null)
          {
            global::GameCommon.Model.UserFriend userFriend = new global::GameCommon.Model.UserFriend();
            ProtoReader.NoteObject((object) userFriend, reader);
            value = userFriend;
            break;
          }
          break;
      }
      reader.SkipField();
    }
    // An empty message never enters the switch, so this creates and registers a default
    // UserFriend, and Read never returns null. Fields that Write left out because they were zero
    // stay 0 on a fresh object, but on an instance passed in they keep their previous values.
    if (value == null)
    {
      global::GameCommon.Model.UserFriend userFriend = new global::GameCommon.Model.UserFriend();
      ProtoReader.NoteObject((object) userFriend, reader);
      value = userFriend;
    }
    return value;
  }
  /// <summary>
  /// Writes a UserItem as fields 1 to 9 in ascending order: the Time stamp always, then each of the
  /// eight integer properties only when it is non-zero.
  /// </summary>
  private static void Write(global::GameCommon.Model.UserItem value, ProtoWriter writer)
  {
    // The exact-type check runs before anything is written, so a subclass is refused with no
    // partial output.
    if ((object)((object)value).GetType() != (object)typeof(global::GameCommon.Model.UserItem))
      global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (global::GameCommon.Model.UserItem), ((object) value).GetType());
    // Time is written even at its default value, so field 1 is present in every encoded item.
    System.DateTime time = value.Time;
    ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
    BclHelpers.WriteDateTime(time, writer);
    int characterId = value.CharacterId;
    // For example, an item with CharacterId 0, Level 5 and every other integer 0 encodes as field
    // 1 plus field 4 only.
    if (characterId != 0)
    {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
      ProtoWriter.WriteInt32(characterId, writer);
    }
    byte flag = value.Flag;
    if (flag != (byte) 0)
    {
      ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
      ProtoWriter.WriteByte(flag, writer);
    }
    short level = value.Level;
    if ((int) level != 0)
    {
      ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
      ProtoWriter.WriteInt16(level, writer);
    }
    int exp = value.Exp;
    if (exp != 0)
    {
      ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
      ProtoWriter.WriteInt32(exp, writer);
    }
    short powerLevel = value.PowerLevel;
    if ((int) powerLevel != 0)
    {
      ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
      ProtoWriter.WriteInt16(powerLevel, writer);
    }
    byte transcendence = value.Transcendence;
    if (transcendence != (byte) 0)
    {
      ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
      ProtoWriter.WriteByte(transcendence, writer);
    }
    int transcendenceExp = value.TranscendenceExp;
    if (transcendenceExp != 0)
    {
      ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
      ProtoWriter.WriteInt32(transcendenceExp, writer);
    }
    // AwakeningData is handled as a plain int32: zero is left out, and any other value, including
    // a negative one, is written as a varint.
    int awakeningData = value.AwakeningData;
    if (awakeningData != 0)
    {
      ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
      ProtoWriter.WriteInt32(awakeningData, writer);
    }
  }
  /// <summary>
  /// Rebuilds a UserItem. Fields 1 to 9 map back to the same properties, and the instance is
  /// created and registered on the first field.
  /// </summary>
  private static global::GameCommon.Model.UserItem Read(global::GameCommon.Model.UserItem value, ProtoReader reader)
  {
    int fieldNumber;
    // The loop ends when ReadFieldHeader returns 0. Known fields continue past SkipField, and only
    // unrecognised ones fall through to it.
    while ((fieldNumber = reader.ReadFieldHeader()) > 0)
    {
      switch (fieldNumber)
      {
        case 1:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
          }
          System.DateTime time = BclHelpers.ReadDateTime(reader);
          value.Time = time;
          continue;
        case 2:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
          }
          // Read widths match the writer field by field: Int32 for fields 2, 5, 8 and 9, Int16 for
          // fields 4 and 6, Byte for fields 3 and 7.
          int characterId = reader.ReadInt32();
          value.CharacterId = characterId;
          continue;
        case 3:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
          }
          byte flag = reader.ReadByte();
          value.Flag = flag;
          continue;
        case 4:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
          }
          short level = reader.ReadInt16();
          value.Level = level;
          continue;
        case 5:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
          }
          int exp = reader.ReadInt32();
          value.Exp = exp;
          continue;
        case 6:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
          }
          short powerLevel = reader.ReadInt16();
          value.PowerLevel = powerLevel;
          continue;
        case 7:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
          }
          byte transcendence = reader.ReadByte();
          value.Transcendence = transcendence;
          continue;
        case 8:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
          }
          int transcendenceExp = reader.ReadInt32();
          value.TranscendenceExp = transcendenceExp;
          continue;
        case 9:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
          }
          int awakeningData = reader.ReadInt32();
          value.AwakeningData = awakeningData;
          continue;
        // A field number outside 1 to 9, such as 10, creates the instance if needed and is then
        // skipped, so an extra field does not fail the read.
        default:
          if (value == null)
          {
            global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
            ProtoReader.NoteObject((object) userItem, reader);
            value = userItem;
            break;
          }
          break;
      }
      reader.SkipField();
    }
    // An empty message still yields a registered default UserItem; on a fresh object, any integer
    // the writer omitted as zero stays zero.
    if (value == null)
    {
      global::GameCommon.Model.UserItem userItem = new global::GameCommon.Model.UserItem();
      ProtoReader.NoteObject((object) userItem, reader);
      value = userItem;
    }
    return value;
  }
  /// <summary>
  /// Writes a UserMission as an optional State enum in field 1 and an optional Progress in field 2.
  /// </summary>
  private static void Write(global::GameCommon.Model.UserMission value, ProtoWriter writer)
  {
    if ((object)((object)value).GetType() != (object)typeof(global::GameCommon.Model.UserMission))
      global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (global::GameCommon.Model.UserMission), ((object) value).GetType());
    global::GameCommon.Data.MissionState state = value.State;
    // Critical is the member encoded as 0, so it is left out like other zero values; a Critical
    // mission with Progress 0 produces an empty message.
    if (state != global::GameCommon.Data.MissionState.Critical)
    {
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
      // The switch maps each member to its wire number explicitly, from Critical at 0 to NotActive
      // at 6, instead of casting the enum to an int.
      switch (state)
      {
        case global::GameCommon.Data.MissionState.Critical:
          ProtoWriter.WriteInt32(0, writer);
          break;
        case global::GameCommon.Data.MissionState.Complete:
          ProtoWriter.WriteInt32(1, writer);
          break;
        case global::GameCommon.Data.MissionState.ContinueCritical:
          ProtoWriter.WriteInt32(2, writer);
          break;
        case global::GameCommon.Data.MissionState.ContinueComplete:
          ProtoWriter.WriteInt32(3, writer);
          break;
        case global::GameCommon.Data.MissionState.RejectCritical:
          ProtoWriter.WriteInt32(4, writer);
          break;
        case global::GameCommon.Data.MissionState.RejectComplete:
          ProtoWriter.WriteInt32(5, writer);
          break;
        case global::GameCommon.Data.MissionState.NotActive:
          ProtoWriter.WriteInt32(6, writer);
          break;
        // A value outside the seven listed members, such as an arbitrary integer cast to
        // MissionState, goes to ThrowEnumException instead of being written.
        default:
          ProtoWriter.ThrowEnumException(writer, (object) state);
          break;
      }
    }
    // Progress of zero is omitted, so the reader leaves the property unassigned.
    int progress = value.Progress;
    if (progress != 0)
    {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
      ProtoWriter.WriteInt32(progress, writer);
    }
  }
  /// <summary>
  /// Rebuilds a UserMission. The local state carries the decoded enum from the inner switch to the
  /// property assignment.
  /// </summary>
  private static global::GameCommon.Model.UserMission Read(global::GameCommon.Model.UserMission value, ProtoReader reader)
  {
    // The initial value keeps the variable definitely assigned for the compiler, because the inner
    // default branch only calls a method and assigns nothing.
    global::GameCommon.Data.MissionState state = global::GameCommon.Data.MissionState.Critical;
    int fieldNumber;
    while ((fieldNumber = reader.ReadFieldHeader()) > 0)
    {
      switch (fieldNumber)
      {
        case 1:
          if (value == null)
          {
            global::GameCommon.Model.UserMission userMission = new global::GameCommon.Model.UserMission();
            ProtoReader.NoteObject((object) userMission, reader);
            value = userMission;
          }
          int stateValue = reader.ReadInt32();
          // Inverse of the writer's table: the numbers 0 to 6 map back to the same seven members,
          // so 3, for example, becomes ContinueComplete.
          switch (stateValue)
          {
            case 0:
              state = global::GameCommon.Data.MissionState.Critical;
              break;
            case 1:
              state = global::GameCommon.Data.MissionState.Complete;
              break;
            case 2:
              state = global::GameCommon.Data.MissionState.ContinueCritical;
              break;
            case 3:
              state = global::GameCommon.Data.MissionState.ContinueComplete;
              break;
            case 4:
              state = global::GameCommon.Data.MissionState.RejectCritical;
              break;
            case 5:
              state = global::GameCommon.Data.MissionState.RejectComplete;
              break;
            case 6:
              state = global::GameCommon.Data.MissionState.NotActive;
              break;
            // An unlisted number such as 7 is passed to ThrowEnumException together with the enum
            // type and the raw value.
            default:
              reader.ThrowEnumException(typeof (global::GameCommon.Data.MissionState), stateValue);
              break;
          }
          // State is set only when field 1 appears, so an omitted Critical relies on the object's
          // own initial State value.
          value.State = state;
          continue;
        case 2:
          if (value == null)
          {
            global::GameCommon.Model.UserMission userMission = new global::GameCommon.Model.UserMission();
            ProtoReader.NoteObject((object) userMission, reader);
            value = userMission;
          }
          int progress = reader.ReadInt32();
          value.Progress = progress;
          continue;
        default:
          if (value == null)
          {
            global::GameCommon.Model.UserMission userMission = new global::GameCommon.Model.UserMission();
            ProtoReader.NoteObject((object) userMission, reader);
            value = userMission;
            break;
          }
          break;
      }
      reader.SkipField();
    }
    // A message with no fields still produces a registered default UserMission.
    if (value == null)
    {
      global::GameCommon.Model.UserMission userMission = new global::GameCommon.Model.UserMission();
      ProtoReader.NoteObject((object) userMission, reader);
      value = userMission;
    }
    return value;
  }
  /// <summary>
  /// Writes a UserPost as fields 1 to 10. The two timestamps in fields 3 and 4 are always written,
  /// and every other field only when it differs from zero, null or its first enum member.
  /// </summary>
  private static void Write(global::GameCommon.Model.UserPost value, ProtoWriter writer)
  {
    if ((object)((object)value).GetType() != (object)typeof(global::GameCommon.Model.UserPost))
      global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof (global::GameCommon.Model.UserPost), ((object) value).GetType());
    int senderUid = value.SenderUid;
    if (senderUid != 0)
    {
      ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
      ProtoWriter.WriteInt32(senderUid, writer);
    }
    global::GameCommon.Model.PostSendReason postSendReason = value.SendReason;
    // Unknown is the member encoded as 0, so it is omitted.
    if (postSendReason != global::GameCommon.Model.PostSendReason.Unknown)
    {
      ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
      // The wire numbers are not contiguous: they jump from 5 (MissionAchieve) to 11 (GoldGacha),
      // from 26 to 31 and from 35 to 51, skip 60, and end with Other at 255, which takes two
      // varint bytes. Decoding has to use this same table.
      switch (postSendReason)
      {
        case global::GameCommon.Model.PostSendReason.Unknown:
          ProtoWriter.WriteInt32(0, writer);
          break;
        case global::GameCommon.Model.PostSendReason.Server:
          ProtoWriter.WriteInt32(1, writer);
          break;
        case global::GameCommon.Model.PostSendReason.Deploy:
          ProtoWriter.WriteInt32(2, writer);
          break;
        case global::GameCommon.Model.PostSendReason.Period:
          ProtoWriter.WriteInt32(3, writer);
          break;
        case global::GameCommon.Model.PostSendReason.Batch:
          ProtoWriter.WriteInt32(4, writer);
          break;
        case global::GameCommon.Model.PostSendReason.MissionAchieve:
          ProtoWriter.WriteInt32(5, writer);
          break;
        case global::GameCommon.Model.PostSendReason.GoldGacha:
          ProtoWriter.WriteInt32(11, writer);
          break;
        case global::GameCommon.Model.PostSendReason.FriendPoint:
          ProtoWriter.WriteInt32(12, writer);
          break;
        case global::GameCommon.Model.PostSendReason.StepCourse:
          ProtoWriter.WriteInt32(13, writer);
          break;
        case global::GameCommon.Model.PostSendReason.SuperRareGacha:
          ProtoWriter.WriteInt32(14, writer);
          break;
        case global::GameCommon.Model.PostSendReason.GachaStepup:
          ProtoWriter.WriteInt32(15, writer);
          break;
        case global::GameCommon.Model.PostSendReason.Login:
          ProtoWriter.WriteInt32(16, writer);
          break;
        case global::GameCommon.Model.PostSendReason.Rank:
          ProtoWriter.WriteInt32(17, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventParam:
          ProtoWriter.WriteInt32(18, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventTask:
          ProtoWriter.WriteInt32(19, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventBingo:
          ProtoWriter.WriteInt32(20, writer);
          break;
        case global::GameCommon.Model.PostSendReason.Ranking:
          ProtoWriter.WriteInt32(21, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingIndividual:
          ProtoWriter.WriteInt32(22, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingIndividualAggregated:
          ProtoWriter.WriteInt32(23, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingIndividualEnergy:
          ProtoWriter.WriteInt32(24, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingGuild:
          ProtoWriter.WriteInt32(25, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingGuildEvent:
          ProtoWriter.WriteInt32(26, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingGuildEventRealtime:
          ProtoWriter.WriteInt32(31, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingGuildBattle:
          ProtoWriter.WriteInt32(32, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingGuildBattleRealtime:
          ProtoWriter.WriteInt32(33, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingUnionBattle:
          ProtoWriter.WriteInt32(34, writer);
          break;
        case global::GameCommon.Model.PostSendReason.RankingUnionBattleRealtime:
          ProtoWriter.WriteInt32(35, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventFacility:
          ProtoWriter.WriteInt32(51, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventRaidMulti:
          ProtoWriter.WriteInt32(52, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventRaidScore:
          ProtoWriter.WriteInt32(53, writer);
          break;
        case global::GameCommon.Model.PostSendReason.BattleStamina:
          ProtoWriter.WriteInt32(54, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventGacha:
          ProtoWriter.WriteInt32(55, writer);
          break;
        case global::GameCommon.Model.PostSendReason.BattleLogReview:
          ProtoWriter.WriteInt32(56, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventBuyArm:
          ProtoWriter.WriteInt32(57, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventDelivery:
          ProtoWriter.WriteInt32(58, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventBigger:
          ProtoWriter.WriteInt32(59, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventMonsterDungeon:
          ProtoWriter.WriteInt32(61, writer);
          break;
        case global::GameCommon.Model.PostSendReason.EventCarnival:
          ProtoWriter.WriteInt32(62, writer);
          break;
        case global::GameCommon.Model.PostSendReason.Campaign:
          ProtoWriter.WriteInt32(63, writer);
          break;
        case global::GameCommon.Model.PostSendReason.Other:
          ProtoWriter.WriteInt32(255, writer);
          break;
        // Any value not listed here, including a number cast into PostSendReason, is refused
        // through ThrowEnumException.
        default:
          ProtoWriter.ThrowEnumException(writer, (object) postSendReason);
          break;
      }
    }
    // SentTime and ExpireTime are always present, as fields 3 and 4.
    System.DateTime sentTime = value.SentTime;
    ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
    BclHelpers.WriteDateTime(sentTime, writer);
    System.DateTime expireTime = value.ExpireTime;
    ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
    BclHelpers.WriteDateTime(expireTime, writer);
    // Type is a raw byte, not an enum, so no mapping table applies; 0 is omitted.
    byte type = value.Type;
    if (type != (byte) 0)
    {
      ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
      ProtoWriter.WriteByte(type, writer);
    }
    // The local is named postValue because the parameter is already called value.
    int postValue = value.Value;
    if (postValue != 0)
    {
      ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
      ProtoWriter.WriteInt32(postValue, writer);
    }
    int valueExtra = value.ValueExtra;
    if (valueExtra != 0)
    {
      ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
      ProtoWriter.WriteInt32(valueExtra, writer);
    }
    string comment = value.Comment;
    // Only null is omitted; an empty string is still written as field 8 with a length of zero.
    if (comment != null)
    {
      ProtoWriter.WriteFieldHeader(8, WireType.String, writer);
      ProtoWriter.WriteString(comment, writer);
    }
    // Normal is the member encoded as 0, so it is omitted.
    global::GameCommon.Model.PostCommentType postCommentType = value.CommentType;
    if (postCommentType != global::GameCommon.Model.PostCommentType.Normal)
    {
      ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
      // The numbers run from 0 to 19, leave 20 unused and resume with ClassAdvent at 21. Other is
      // 42 here rather than the highest number, because EventUnbonded, GuildBossUnbonded and
      // EventBingo2 follow at 43 to 45.
      switch (postCommentType)
      {
        case global::GameCommon.Model.PostCommentType.Normal:
          ProtoWriter.WriteInt32(0, writer);
          break;
        case global::GameCommon.Model.PostCommentType.NetBattle:
          ProtoWriter.WriteInt32(1, writer);
          break;
        case global::GameCommon.Model.PostCommentType.Epoch:
          ProtoWriter.WriteInt32(2, writer);
          break;
        case global::GameCommon.Model.PostCommentType.GuildBuilding:
          ProtoWriter.WriteInt32(3, writer);
          break;
        case global::GameCommon.Model.PostCommentType.FieldBoss:
          ProtoWriter.WriteInt32(4, writer);
          break;
        case global::GameCommon.Model.PostCommentType.Tournament:
          ProtoWriter.WriteInt32(5, writer);
          break;
        case global::GameCommon.Model.PostCommentType.ColloseumBet:
          ProtoWriter.WriteInt32(6, writer);
          break;
        case global::GameCommon.Model.PostCommentType.ColloseumWinCoin:
          ProtoWriter.WriteInt32(7, writer);
          break;
        case global::GameCommon.Model.PostCommentType.ColloseumSpecialReward:
          ProtoWriter.WriteInt32(8, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventRaid:
          ProtoWriter.WriteInt32(9, writer);
          break;
        case global::GameCommon.Model.PostCommentType.Variety:
          ProtoWriter.WriteInt32(10, writer);
          break;
        case global::GameCommon.Model.PostCommentType.GuildMassive:
          ProtoWriter.WriteInt32(11, writer);
          break;
        case global::GameCommon.Model.PostCommentType.NetBattleRevenge:
          ProtoWriter.WriteInt32(12, writer);
          break;
        case global::GameCommon.Model.PostCommentType.PvpBox:
          ProtoWriter.WriteInt32(13, writer);
          break;
        case global::GameCommon.Model.PostCommentType.ColloseumShopBuy:
          ProtoWriter.WriteInt32(14, writer);
          break;
        case global::GameCommon.Model.PostCommentType.TowerWin:
          ProtoWriter.WriteInt32(15, writer);
          break;
        case global::GameCommon.Model.PostCommentType.MasterOrb:
          ProtoWriter.WriteInt32(16, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventDelivery:
          ProtoWriter.WriteInt32(17, writer);
          break;
        case global::GameCommon.Model.PostCommentType.ExpeditionLend:
          ProtoWriter.WriteInt32(18, writer);
          break;
        case global::GameCommon.Model.PostCommentType.ExpeditionWin:
          ProtoWriter.WriteInt32(19, writer);
          break;
        case global::GameCommon.Model.PostCommentType.ClassAdvent:
          ProtoWriter.WriteInt32(21, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventBurst:
          ProtoWriter.WriteInt32(22, writer);
          break;
        case global::GameCommon.Model.PostCommentType.FikaChainAdd:
          ProtoWriter.WriteInt32(23, writer);
          break;
        case global::GameCommon.Model.PostCommentType.FikaComplete:
          ProtoWriter.WriteInt32(24, writer);
          break;
        case global::GameCommon.Model.PostCommentType.PvpMultiReward:
          ProtoWriter.WriteInt32(25, writer);
          break;
        case global::GameCommon.Model.PostCommentType.Trade:
          ProtoWriter.WriteInt32(26, writer);
          break;
        case global::GameCommon.Model.PostCommentType.PrizeBuyGacha:
          ProtoWriter.WriteInt32(27, writer);
          break;
        case global::GameCommon.Model.PostCommentType.PrizeBuyStage:
          ProtoWriter.WriteInt32(28, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventTotalLogin:
          ProtoWriter.WriteInt32(29, writer);
          break;
        case global::GameCommon.Model.PostCommentType.CardRegionWin:
          ProtoWriter.WriteInt32(30, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventDeliveryAo:
          ProtoWriter.WriteInt32(31, writer);
          break;
        case global::GameCommon.Model.PostCommentType.OfferWallClientReward:
          ProtoWriter.WriteInt32(32, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventBonusRoulette:
          ProtoWriter.WriteInt32(33, writer);
          break;
        case global::GameCommon.Model.PostCommentType.PvpLveBingo:
          ProtoWriter.WriteInt32(34, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventRandomSail:
          ProtoWriter.WriteInt32(35, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventDriftBottle:
          ProtoWriter.WriteInt32(36, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventShareReward:
          ProtoWriter.WriteInt32(37, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventBingo:
          ProtoWriter.WriteInt32(38, writer);
          break;
        case global::GameCommon.Model.PostCommentType.GachaStepupBonus:
          ProtoWriter.WriteInt32(39, writer);
          break;
        case global::GameCommon.Model.PostCommentType.PvpMultiBonus:
          ProtoWriter.WriteInt32(40, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventSpin:
          ProtoWriter.WriteInt32(41, writer);
          break;
        case global::GameCommon.Model.PostCommentType.Other:
          ProtoWriter.WriteInt32(42, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventUnbonded:
          ProtoWriter.WriteInt32(43, writer);
          break;
        case global::GameCommon.Model.PostCommentType.GuildBossUnbonded:
          ProtoWriter.WriteInt32(44, writer);
          break;
        case global::GameCommon.Model.PostCommentType.EventBingo2:
          ProtoWriter.WriteInt32(45, writer);
          break;
        // A comment type not listed above is refused instead of being written.
        default:
          ProtoWriter.ThrowEnumException(writer, (object) postCommentType);
          break;
      }
    }
    // CommentValue is the last field, so returning early when it is zero has the same effect as
    // the guarded blocks above. A field added after it would need the guarded form instead.
    int commentValue = value.CommentValue;
    if (commentValue == 0)
      return;
    ProtoWriter.WriteFieldHeader(10, WireType.Variant, writer);
    ProtoWriter.WriteInt32(commentValue, writer);
  }
}
