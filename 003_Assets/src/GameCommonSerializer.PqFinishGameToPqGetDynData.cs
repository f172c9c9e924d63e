/*
 * Converts four message types (PqFinishGame, PqFinishHordeGame, PqGetChatChannelUsers and
 * PqGetDynData) to and from the protobuf wire format, through paired static Write and Read methods
 * on the shared GameCommonSerializer type model. Each Write rejects subclasses, then emits fields
 * in ascending field number, leaving out any scalar or enum whose value is zero and mapping enums
 * to fixed wire numbers. Each Read loops over field headers until the reader reports none left. It
 * creates the target object when first needed and registers it with the reader, assigns each known
 * field and skips unknown ones. Enum values outside the mapped sets throw in both directions, so
 * each Write table must change together with its Read table.
 */
using System;
using System.Collections.Generic;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using ProtoBuf.Meta;

public sealed partial class GameCommonSerializer : TypeModel
{

	/// <summary>
	/// Emits the fourteen fields of a PqFinishGame, and a must not be null, since its GetType call
	/// runs first. Zero values stay off the wire. A message whose fields are all zero and whose
	/// WavePlayTimes list is null or empty writes no bytes at all, and it reads back as a freshly
	/// constructed instance.
	/// </summary>
	private static void Write(PqFinishGame a, global::ProtoBuf.ProtoWriter b)
	{
		// Only the exact type is accepted. An instance of a derived class throws here rather than
		// being written with this layout.
		if ((object)a.GetType() != typeof(PqFinishGame))
		{
			global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(PqFinishGame), a.GetType());
		}
		global::GameCommon.Message.GameResult result = a.Result;
		// An enum whose underlying value is zero is skipped like every other default, and the
		// reader then leaves Result as the new object has it.
		if (result != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
			// Each member maps to a fixed wire number, Victory 0 through Disconnect 5. The
			// matching Read translates these back, so this table and the one in Read must stay in
			// step.
			switch (result)
			{
			case GameResult.Victory:
				global::ProtoBuf.ProtoWriter.WriteInt32(0, b);
				break;
			case GameResult.Defeat:
				global::ProtoBuf.ProtoWriter.WriteInt32(1, b);
				break;
			case GameResult.GiveUp:
				global::ProtoBuf.ProtoWriter.WriteInt32(2, b);
				break;
			case GameResult.Leave:
				global::ProtoBuf.ProtoWriter.WriteInt32(3, b);
				break;
			case GameResult.Cheat:
				global::ProtoBuf.ProtoWriter.WriteInt32(4, b);
				break;
			case GameResult.Disconnect:
				global::ProtoBuf.ProtoWriter.WriteInt32(5, b);
				break;
			default:
				// Any value that is not one of the six named members, such as an integer cast to
				// GameResult, throws instead of being written.
				global::ProtoBuf.ProtoWriter.ThrowEnumException(b, result);
				break;
			}
		}
		float playTime = a.PlayTime;
		// Fixed32 stores the float's four bytes as they are. Because -0f equals 0f, negative zero
		// is also left out, while NaN compares unequal to zero and is written.
		if (playTime != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(playTime, b);
		}
		byte waveProgress = a.WaveProgress;
		if (waveProgress != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, b);
			// The byte goes out as a varint, so values 0 to 127 take one byte and 128 to 255 take
			// two.
			global::ProtoBuf.ProtoWriter.WriteByte(waveProgress, b);
		}
		float coreHealth = a.CoreHealth;
		if (coreHealth != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(coreHealth, b);
		}
		int coreMaxHp = a.CoreMaxHp;
		if (coreMaxHp != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, b);
			// A negative int still goes out as a varint, which protobuf sign-extends to ten bytes,
			// so negative counts cost more space than positive ones.
			global::ProtoBuf.ProtoWriter.WriteInt32(coreMaxHp, b);
		}
		int totalCoreHeal = a.TotalCoreHeal;
		if (totalCoreHeal != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt32(totalCoreHeal, b);
		}
		int totalCoreDamage = a.TotalCoreDamage;
		if (totalCoreDamage != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt32(totalCoreDamage, b);
		}
		int attackPower = a.AttackPower;
		if (attackPower != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt32(attackPower, b);
		}
		short skillUseCount = a.SkillUseCount;
		if (skillUseCount != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.Variant, b);
			// Written with WriteInt16 and read back with ReadInt16 in the matching Read, so the
			// value keeps the range of a short.
			global::ProtoBuf.ProtoWriter.WriteInt16(skillUseCount, b);
		}
		short manualMoveCount = a.ManualMoveCount;
		if (manualMoveCount != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt16(manualMoveCount, b);
		}
		float gameFpsAvg = a.GameFpsAvg;
		if (gameFpsAvg != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(11, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(gameFpsAvg, b);
		}
		float gameFpsMin = a.GameFpsMin;
		if (gameFpsMin != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(12, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(gameFpsMin, b);
		}
		List<float> wavePlayTimes = a.WavePlayTimes;
		// A null list writes nothing, and so does an empty one. Read cannot tell the two apart, so
		// after a round trip the property holds whatever the new object was constructed with.
		if (wavePlayTimes != null)
		{
			List<float> list = wavePlayTimes;
			// Elements are written unpacked, each under its own field 13 header, in list order. A
			// list of 3 floats costs 3 one-byte headers plus 12 bytes of data, 15 bytes in all.
			foreach (float value in list)
			{
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(13, global::ProtoBuf.WireType.Fixed32, b);
				global::ProtoBuf.ProtoWriter.WriteSingle(value, b);
			}
		}
		float pauseTime = a.PauseTime;
		if (pauseTime != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(14, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(pauseTime, b);
		}
	}

	/// <summary>
	/// Fills a, or a new PqFinishGame if a is null, until the reader reports the end of the
	/// message, and returns the instance it used. Fields may arrive in any order. If a scalar field
	/// appears twice, the later value wins, because each case simply assigns.
	/// </summary>
	private static PqFinishGame Read(PqFinishGame a, global::ProtoBuf.ProtoReader b)
	{
		long num;
		// ReadFieldHeader yields the next field number, or zero once the message is exhausted,
		// which ends the loop.
		while ((num = b.ReadFieldHeader()) > 0L)
		{
			switch ((int)num)
			{
			case 1:
			{
				// The object is created on the first field and passed to NoteObject, which
				// registers it with the reader before any property is set. Every case repeats
				// this, so whichever field comes first does the creation.
				if (a == null)
				{
					PqFinishGame pqFinishGame = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame, b);
					a = pqFinishGame;
				}
				// The enum arrives as a plain int and is translated below rather than cast, so
				// wire numbers stay independent of the enum's underlying values.
				int num2 = b.ReadInt32();
				GameResult gameResult = default(GameResult);
				// Wire numbers map back to members through the same table Write uses. For example
				// 3 becomes Leave, while 6 or -1 falls to the default branch.
				switch (num2)
				{
				case 0:
					gameResult = GameResult.Victory;
					break;
				case 1:
					gameResult = GameResult.Defeat;
					break;
				case 2:
					gameResult = GameResult.GiveUp;
					break;
				case 3:
					gameResult = GameResult.Leave;
					break;
				case 4:
					gameResult = GameResult.Cheat;
					break;
				case 5:
					gameResult = GameResult.Disconnect;
					break;
				default:
					b.ThrowEnumException(typeof(GameResult), num2);
					break;
				}
				a.Result = gameResult;
				// The continue bypasses the skip logic after the switch, which is reserved for
				// field numbers with no case.
				continue;
			}
			case 2:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame2 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame2, b);
					a = pqFinishGame2;
				}
				// ReadSingle consumes the four bytes that Write produced with WriteSingle under a
				// Fixed32 header.
				float num3 = b.ReadSingle();
				a.PlayTime = num3;
				continue;
			}
			case 3:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame3 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame3, b);
					a = pqFinishGame3;
				}
				// ReadByte matches the varint byte Write emits for field 3.
				byte b2 = b.ReadByte();
				a.WaveProgress = b2;
				continue;
			}
			case 4:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame4 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame4, b);
					a = pqFinishGame4;
				}
				float num4 = b.ReadSingle();
				a.CoreHealth = num4;
				continue;
			}
			case 5:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame5 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame5, b);
					a = pqFinishGame5;
				}
				int num5 = b.ReadInt32();
				a.CoreMaxHp = num5;
				continue;
			}
			case 6:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame6 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame6, b);
					a = pqFinishGame6;
				}
				int num6 = b.ReadInt32();
				a.TotalCoreHeal = num6;
				continue;
			}
			case 7:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame7 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame7, b);
					a = pqFinishGame7;
				}
				int num7 = b.ReadInt32();
				a.TotalCoreDamage = num7;
				continue;
			}
			case 8:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame8 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame8, b);
					a = pqFinishGame8;
				}
				int num8 = b.ReadInt32();
				a.AttackPower = num8;
				continue;
			}
			case 9:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame9 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame9, b);
					a = pqFinishGame9;
				}
				short num9 = b.ReadInt16();
				a.SkillUseCount = num9;
				continue;
			}
			case 10:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame10 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame10, b);
					a = pqFinishGame10;
				}
				short num10 = b.ReadInt16();
				a.ManualMoveCount = num10;
				continue;
			}
			case 11:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame11 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame11, b);
					a = pqFinishGame11;
				}
				float num11 = b.ReadSingle();
				a.GameFpsAvg = num11;
				continue;
			}
			case 12:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame12 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame12, b);
					a = pqFinishGame12;
				}
				float num12 = b.ReadSingle();
				a.GameFpsMin = num12;
				continue;
			}
			case 13:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame13 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame13, b);
					a = pqFinishGame13;
				}
				// Values are appended to any list already on a, not replacing it. Reading wire
				// values 2 and 3 into an object whose WavePlayTimes is [1.5] yields [1.5, 2, 3].
				List<float> list = a.WavePlayTimes;
				// list2 keeps the original reference so the code can tell afterwards whether a new
				// list had to be made.
				List<float> list2 = list;
				if (list == null)
				{
					list = new List<float>();
				}
				// Both encodings are accepted. Anything but a length-delimited field is read as
				// unpacked values, one per header, and a length-delimited field is read as a
				// packed block of floats.
				if (b.WireType != global::ProtoBuf.WireType.String)
				{
					int fieldNumber = b.FieldNumber;
					// The first value follows the header already read. TryReadFieldHeader then
					// consumes further headers only while they carry this same field number, so a
					// run of field 13 entries is gathered in one pass and a different field is
					// left for the outer loop.
					do
					{
						List<float> list3 = list;
						float item = b.ReadSingle();
						list3.Add(item);
					}
					while (b.TryReadFieldHeader(fieldNumber));
				}
				else
				{
					// StartSubItem reads the length prefix. HasSubValue keeps the loop going while
					// bytes of that block remain, and EndSubItem returns the reader to the
					// enclosing message.
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(b);
					while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Fixed32, b))
					{
						List<float> list4 = list;
						float item2 = b.ReadSingle();
						list4.Add(item2);
					}
					global::ProtoBuf.ProtoReader.EndSubItem(token, b);
				}
				// If the list was already on a, it was filled in place and needs no assignment, so
				// only a newly created list is set on the property.
				list2 = ((list2 == list) ? null : list);
				if (list2 != null)
				{
					a.WavePlayTimes = list2;
				}
				continue;
			}
			case 14:
			{
				if (a == null)
				{
					PqFinishGame pqFinishGame14 = new PqFinishGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame14, b);
					a = pqFinishGame14;
				}
				float num13 = b.ReadSingle();
				a.PauseTime = num13;
				continue;
			}
			}
			// Reached only for field numbers without a case. The object is still created, so even
			// a message made entirely of unknown fields yields an instance, and the field's bytes
			// are skipped so reading resumes at the next header.
			if (a == null)
			{
				PqFinishGame pqFinishGame15 = new PqFinishGame();
				global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame15, b);
				a = pqFinishGame15;
			}
			b.SkipField();
		}
		// Empty input never enters the loop, so the instance is created here, and the method never
		// returns null.
		if (a == null)
		{
			PqFinishGame pqFinishGame16 = new PqFinishGame();
			global::ProtoBuf.ProtoReader.NoteObject(pqFinishGame16, b);
			a = pqFinishGame16;
		}
		return a;
	}

	/// <summary>
	/// Same layout as the PqFinishGame writer, matching field numbers and wire types one for one,
	/// so bytes written from either type can be read by either type's Read.
	/// </summary>
	private static void Write(PqFinishHordeGame a, global::ProtoBuf.ProtoWriter b)
	{
		if ((object)a.GetType() != typeof(PqFinishHordeGame))
		{
			global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(PqFinishHordeGame), a.GetType());
		}
		// A zero Result is omitted exactly as in the PqFinishGame writer.
		global::GameCommon.Message.GameResult result = a.Result;
		if (result != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
			// Same GameResult table as the other writers and readers here. Changing one wire
			// number means changing all four copies.
			switch (result)
			{
			case GameResult.Victory:
				global::ProtoBuf.ProtoWriter.WriteInt32(0, b);
				break;
			case GameResult.Defeat:
				global::ProtoBuf.ProtoWriter.WriteInt32(1, b);
				break;
			case GameResult.GiveUp:
				global::ProtoBuf.ProtoWriter.WriteInt32(2, b);
				break;
			case GameResult.Leave:
				global::ProtoBuf.ProtoWriter.WriteInt32(3, b);
				break;
			case GameResult.Cheat:
				global::ProtoBuf.ProtoWriter.WriteInt32(4, b);
				break;
			case GameResult.Disconnect:
				global::ProtoBuf.ProtoWriter.WriteInt32(5, b);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(b, result);
				break;
			}
		}
		float playTime = a.PlayTime;
		if (playTime != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(playTime, b);
		}
		byte waveProgress = a.WaveProgress;
		if (waveProgress != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteByte(waveProgress, b);
		}
		float coreHealth = a.CoreHealth;
		if (coreHealth != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(coreHealth, b);
		}
		int coreMaxHp = a.CoreMaxHp;
		if (coreMaxHp != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt32(coreMaxHp, b);
		}
		int totalCoreHeal = a.TotalCoreHeal;
		if (totalCoreHeal != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt32(totalCoreHeal, b);
		}
		int totalCoreDamage = a.TotalCoreDamage;
		if (totalCoreDamage != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(7, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt32(totalCoreDamage, b);
		}
		int attackPower = a.AttackPower;
		if (attackPower != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(8, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt32(attackPower, b);
		}
		short skillUseCount = a.SkillUseCount;
		if (skillUseCount != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(9, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt16(skillUseCount, b);
		}
		short manualMoveCount = a.ManualMoveCount;
		if (manualMoveCount != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(10, global::ProtoBuf.WireType.Variant, b);
			global::ProtoBuf.ProtoWriter.WriteInt16(manualMoveCount, b);
		}
		float gameFpsAvg = a.GameFpsAvg;
		if (gameFpsAvg != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(11, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(gameFpsAvg, b);
		}
		float gameFpsMin = a.GameFpsMin;
		if (gameFpsMin != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(12, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(gameFpsMin, b);
		}
		List<float> wavePlayTimes = a.WavePlayTimes;
		// Null and empty lists both write nothing, and each element gets its own field 13 header.
		if (wavePlayTimes != null)
		{
			List<float> list = wavePlayTimes;
			foreach (float value in list)
			{
				global::ProtoBuf.ProtoWriter.WriteFieldHeader(13, global::ProtoBuf.WireType.Fixed32, b);
				global::ProtoBuf.ProtoWriter.WriteSingle(value, b);
			}
		}
		float pauseTime = a.PauseTime;
		if (pauseTime != 0f)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(14, global::ProtoBuf.WireType.Fixed32, b);
			global::ProtoBuf.ProtoWriter.WriteSingle(pauseTime, b);
		}
	}

	/// <summary>
	/// Mirrors the PqFinishGame reader. It appends wave times to an existing list, accepts packed
	/// and unpacked field 13 alike, skips unknown fields and always returns an instance.
	/// </summary>
	private static PqFinishHordeGame Read(PqFinishHordeGame a, global::ProtoBuf.ProtoReader b)
	{
		long num;
		while ((num = b.ReadFieldHeader()) > 0L)
		{
			switch ((int)num)
			{
			case 1:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame, b);
					a = pqFinishHordeGame;
				}
				int num2 = b.ReadInt32();
				GameResult gameResult = default(GameResult);
				switch (num2)
				{
				case 0:
					gameResult = GameResult.Victory;
					break;
				case 1:
					gameResult = GameResult.Defeat;
					break;
				case 2:
					gameResult = GameResult.GiveUp;
					break;
				case 3:
					gameResult = GameResult.Leave;
					break;
				case 4:
					gameResult = GameResult.Cheat;
					break;
				case 5:
					gameResult = GameResult.Disconnect;
					break;
				default:
					b.ThrowEnumException(typeof(GameResult), num2);
					break;
				}
				a.Result = gameResult;
				continue;
			}
			case 2:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame2 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame2, b);
					a = pqFinishHordeGame2;
				}
				float num3 = b.ReadSingle();
				a.PlayTime = num3;
				continue;
			}
			case 3:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame3 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame3, b);
					a = pqFinishHordeGame3;
				}
				byte b2 = b.ReadByte();
				a.WaveProgress = b2;
				continue;
			}
			case 4:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame4 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame4, b);
					a = pqFinishHordeGame4;
				}
				float num4 = b.ReadSingle();
				a.CoreHealth = num4;
				continue;
			}
			case 5:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame5 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame5, b);
					a = pqFinishHordeGame5;
				}
				int num5 = b.ReadInt32();
				a.CoreMaxHp = num5;
				continue;
			}
			case 6:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame6 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame6, b);
					a = pqFinishHordeGame6;
				}
				int num6 = b.ReadInt32();
				a.TotalCoreHeal = num6;
				continue;
			}
			case 7:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame7 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame7, b);
					a = pqFinishHordeGame7;
				}
				int num7 = b.ReadInt32();
				a.TotalCoreDamage = num7;
				continue;
			}
			case 8:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame8 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame8, b);
					a = pqFinishHordeGame8;
				}
				int num8 = b.ReadInt32();
				a.AttackPower = num8;
				continue;
			}
			case 9:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame9 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame9, b);
					a = pqFinishHordeGame9;
				}
				short num9 = b.ReadInt16();
				a.SkillUseCount = num9;
				continue;
			}
			case 10:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame10 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame10, b);
					a = pqFinishHordeGame10;
				}
				short num10 = b.ReadInt16();
				a.ManualMoveCount = num10;
				continue;
			}
			case 11:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame11 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame11, b);
					a = pqFinishHordeGame11;
				}
				float num11 = b.ReadSingle();
				a.GameFpsAvg = num11;
				continue;
			}
			case 12:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame12 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame12, b);
					a = pqFinishHordeGame12;
				}
				float num12 = b.ReadSingle();
				a.GameFpsMin = num12;
				continue;
			}
			case 13:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame13 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame13, b);
					a = pqFinishHordeGame13;
				}
				// An existing list is extended in place, and a new one is assigned only when the
				// property was null.
				List<float> list = a.WavePlayTimes;
				List<float> list2 = list;
				if (list == null)
				{
					list = new List<float>();
				}
				if (b.WireType != global::ProtoBuf.WireType.String)
				{
					int fieldNumber = b.FieldNumber;
					do
					{
						List<float> list3 = list;
						float item = b.ReadSingle();
						list3.Add(item);
					}
					while (b.TryReadFieldHeader(fieldNumber));
				}
				else
				{
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(b);
					while (global::ProtoBuf.ProtoReader.HasSubValue(global::ProtoBuf.WireType.Fixed32, b))
					{
						List<float> list4 = list;
						float item2 = b.ReadSingle();
						list4.Add(item2);
					}
					global::ProtoBuf.ProtoReader.EndSubItem(token, b);
				}
				list2 = ((list2 == list) ? null : list);
				if (list2 != null)
				{
					a.WavePlayTimes = list2;
				}
				continue;
			}
			case 14:
			{
				if (a == null)
				{
					PqFinishHordeGame pqFinishHordeGame14 = new PqFinishHordeGame();
					global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame14, b);
					a = pqFinishHordeGame14;
				}
				float num13 = b.ReadSingle();
				a.PauseTime = num13;
				continue;
			}
			}
			if (a == null)
			{
				PqFinishHordeGame pqFinishHordeGame15 = new PqFinishHordeGame();
				global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame15, b);
				a = pqFinishHordeGame15;
			}
			b.SkipField();
		}
		if (a == null)
		{
			PqFinishHordeGame pqFinishHordeGame16 = new PqFinishHordeGame();
			global::ProtoBuf.ProtoReader.NoteObject(pqFinishHordeGame16, b);
			a = pqFinishHordeGame16;
		}
		return a;
	}

	/// <summary>
	/// Writes the channel id as field 1 and the channel type as field 2, leaving out either one
	/// when it is zero.
	/// </summary>
	private static void Write(PqGetChatChannelUsers a, global::ProtoBuf.ProtoWriter b)
	{
		if ((object)a.GetType() != typeof(PqGetChatChannelUsers))
		{
			global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(PqGetChatChannelUsers), a.GetType());
		}
		long channel = a.Channel;
		// A zero channel id is omitted, so the reader leaves Channel at the new object's value.
		if (channel != 0L)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
			// Int64 varint, so large or negative ids take up to ten bytes.
			global::ProtoBuf.ProtoWriter.WriteInt64(channel, b);
		}
		global::GameCommon.Model.ChatChannelType type = a.Type;
		if (type != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, b);
			// System through Whisper map to wire numbers 0 to 3, and the Read below must use the
			// same table.
			switch (type)
			{
			case ChatChannelType.System:
				global::ProtoBuf.ProtoWriter.WriteInt32(0, b);
				break;
			case ChatChannelType.Lobby:
				global::ProtoBuf.ProtoWriter.WriteInt32(1, b);
				break;
			case ChatChannelType.Game:
				global::ProtoBuf.ProtoWriter.WriteInt32(2, b);
				break;
			case ChatChannelType.Whisper:
				global::ProtoBuf.ProtoWriter.WriteInt32(3, b);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(b, type);
				break;
			}
		}
	}

	/// <summary>
	/// Reads Channel and Type into a or a new instance. Any other field number is skipped, and a
	/// type number outside 0 to 3 reaches ThrowEnumException.
	/// </summary>
	private static PqGetChatChannelUsers Read(PqGetChatChannelUsers a, global::ProtoBuf.ProtoReader b)
	{
		long num;
		while ((num = b.ReadFieldHeader()) > 0L)
		{
			switch ((int)num)
			{
			case 1:
			{
				if (a == null)
				{
					PqGetChatChannelUsers pqGetChatChannelUsers = new PqGetChatChannelUsers();
					global::ProtoBuf.ProtoReader.NoteObject(pqGetChatChannelUsers, b);
					a = pqGetChatChannelUsers;
				}
				long num2 = b.ReadInt64();
				a.Channel = num2;
				continue;
			}
			case 2:
			{
				if (a == null)
				{
					PqGetChatChannelUsers pqGetChatChannelUsers2 = new PqGetChatChannelUsers();
					global::ProtoBuf.ProtoReader.NoteObject(pqGetChatChannelUsers2, b);
					a = pqGetChatChannelUsers2;
				}
				// The wire int is translated through the table below, so for example 2 becomes
				// Game.
				int num3 = b.ReadInt32();
				ChatChannelType chatChannelType = default(ChatChannelType);
				switch (num3)
				{
				case 0:
					chatChannelType = ChatChannelType.System;
					break;
				case 1:
					chatChannelType = ChatChannelType.Lobby;
					break;
				case 2:
					chatChannelType = ChatChannelType.Game;
					break;
				case 3:
					chatChannelType = ChatChannelType.Whisper;
					break;
				default:
					b.ThrowEnumException(typeof(ChatChannelType), num3);
					break;
				}
				a.Type = chatChannelType;
				continue;
			}
			}
			if (a == null)
			{
				PqGetChatChannelUsers pqGetChatChannelUsers3 = new PqGetChatChannelUsers();
				global::ProtoBuf.ProtoReader.NoteObject(pqGetChatChannelUsers3, b);
				a = pqGetChatChannelUsers3;
			}
			b.SkipField();
		}
		if (a == null)
		{
			PqGetChatChannelUsers pqGetChatChannelUsers4 = new PqGetChatChannelUsers();
			global::ProtoBuf.ProtoReader.NoteObject(pqGetChatChannelUsers4, b);
			a = pqGetChatChannelUsers4;
		}
		return a;
	}

	/// <summary>
	/// Writes only DataId, as field 1, and nothing at all when its underlying value is zero.
	/// </summary>
	private static void Write(PqGetDynData a, global::ProtoBuf.ProtoWriter b)
	{
		if ((object)a.GetType() != typeof(PqGetDynData))
		{
			global::ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(PqGetDynData), a.GetType());
		}
		global::GameCommon.Data.DynDataId dataId = a.DataId;
		if (dataId != 0)
		{
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, b);
			// Wire numbers are 1, 2 and 11, not consecutive. A value in the gap, such as 5, has no
			// member and is rejected by Read, so a new member needs an entry here and in Read.
			switch (dataId)
			{
			case DynDataId.TdMaxScore:
				global::ProtoBuf.ProtoWriter.WriteInt32(1, b);
				break;
			case DynDataId.BdMaxScore:
				global::ProtoBuf.ProtoWriter.WriteInt32(2, b);
				break;
			case DynDataId.CompetitionResults:
				global::ProtoBuf.ProtoWriter.WriteInt32(11, b);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(b, dataId);
				break;
			}
		}
	}

	/// <summary>
	/// Same loop as the other readers, written as an if on the field number: field 1 carries DataId
	/// and anything else is skipped.
	/// </summary>
	private static PqGetDynData Read(PqGetDynData a, global::ProtoBuf.ProtoReader b)
	{
		long num;
		while ((num = b.ReadFieldHeader()) > 0L)
		{
			// Every field number other than 1, including repeats of unknown fields, takes this
			// branch, and the object is still created so the result is never null.
			if (num != 1L)
			{
				if (a == null)
				{
					PqGetDynData pqGetDynData = new PqGetDynData();
					global::ProtoBuf.ProtoReader.NoteObject(pqGetDynData, b);
					a = pqGetDynData;
				}
				b.SkipField();
			}
			else
			{
				if (a == null)
				{
					PqGetDynData pqGetDynData2 = new PqGetDynData();
					global::ProtoBuf.ProtoReader.NoteObject(pqGetDynData2, b);
					a = pqGetDynData2;
				}
				int num2 = b.ReadInt32();
				// default(DynDataId) only seeds the variable. Each listed wire number overwrites
				// it before the assignment to DataId.
				DynDataId dynDataId = default(DynDataId);
				switch (num2)
				{
				case 1:
					dynDataId = DynDataId.TdMaxScore;
					break;
				case 2:
					dynDataId = DynDataId.BdMaxScore;
					break;
				case 11:
					dynDataId = DynDataId.CompetitionResults;
					break;
				default:
					b.ThrowEnumException(typeof(DynDataId), num2);
					break;
				}
				a.DataId = dynDataId;
			}
		}
		// Input with no fields never enters the loop, so the instance is created here.
		if (a == null)
		{
			PqGetDynData pqGetDynData3 = new PqGetDynData();
			global::ProtoBuf.ProtoReader.NoteObject(pqGetDynData3, b);
			a = pqGetDynData3;
		}
		return a;
	}
}
