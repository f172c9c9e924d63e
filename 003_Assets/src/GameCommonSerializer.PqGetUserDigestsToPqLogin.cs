/*
 * Encodes and decodes several request message types with protobuf-net's ProtoReader and
 * ProtoWriter, as part of a TypeModel subclass. Each Write method first checks that the object's
 * runtime type is exactly the declared message type. It then writes each field with a field
 * header, skipping fields that hold their default value. Each Read method loops over incoming
 * field headers, assigns the fields it knows and skips the rest. It creates the target object only
 * when needed and registers it with the reader through NoteObject. PqLogin's Write maps every enum
 * member to an explicit wire integer through a switch and reports unlisted values through
 * ThrowEnumException.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
public sealed partial class GameCommonSerializer : TypeModel {
		/// <summary>
		/// Accepts an existing instance or null. Field 1 appends integers to Uids. The result is
		/// never null, because the object is created on the first field or after the loop.
		/// </summary>
		private static GameCommon.Message.PqGetUserDigests Read(GameCommon.Message.PqGetUserDigests a, ProtoReader b) {
			int num;
			// ReadFieldHeader returns 0 when the message or sub-item has no more fields, which
			// ends the loop.
			while((num = b.ReadFieldHeader()) > 0) {
			    switch(num) {
					case (1): {
						// Creates the instance lazily and registers it with the reader before any
						// field is stored on it. The same block repeats in each branch and after
						// the loop.
						if(a == null) {
							GameCommon.Message.PqGetUserDigests c = new GameCommon.Message.PqGetUserDigests();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						// list1 keeps the original Uids reference, so the code can tell afterwards
						// whether a fresh list had to be created.
						List<int> list = a.Uids;
						List<int> list1 = list;
						if(list == null) {
							list = new List<int>();
						}
						// A wire type other than String means unpacked encoding, where each value
						// carries its own header. TryReadFieldHeader consumes the next header only
						// if it is also field 1, so a run such as 1:5, 1:7 is read in one pass
						// into [5, 7].
						if(b.WireType != WireType.String) {
							int key = b.FieldNumber;
							do {
								list.Add(b.ReadInt32());
							}
							while(b.TryReadFieldHeader(key));
						}
						else {
							// Packed encoding is one length-prefixed block of varints. HasSubValue
							// stays true until that block's bytes are used up, and EndSubItem
							// closes the block so reading resumes after it.
							SubItemToken subItemToken = ProtoReader.StartSubItem(b);
							while(ProtoReader.HasSubValue(WireType.Variant, b)) {
								list.Add(b.ReadInt32());
							}
							ProtoReader.EndSubItem(subItemToken, b);
						}
						// The result is non-null only when a new list was created, so only then is
						// it stored back. An existing Uids list was already extended in place.
						// Repeated occurrences of field 1 therefore add to the same list.
						list1 = list1 != list ? list : null;
						if(list1 != null) {
							a.Uids = list1;
						}
						break;
					}
					// Unknown field numbers are skipped, but the instance is still created, so a
					// message with only unknown fields yields an object.
					default: {
						if(a == null) {
							GameCommon.Message.PqGetUserDigests c = new GameCommon.Message.PqGetUserDigests();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			// Empty input with a null argument produces a new instance with default values.
			if(a == null) {
				GameCommon.Message.PqGetUserDigests c = new GameCommon.Message.PqGetUserDigests();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// Writes Uid as field 1, a varint. The exact-type check rejects derived types, and a null
        /// argument fails at GetType.
        /// </summary>
        private static void Write(GameCommon.Message.PqGetUserVisitData a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqGetUserVisitData)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqGetUserVisitData), a.GetType());
			int num = a.Uid;
			// Zero is not written; Read leaves Uid at its default in that case, so the value
			// round-trips.
			if(num != 0) {
				ProtoWriter.WriteFieldHeader(1, WireType.Variant, b);
				ProtoWriter.WriteInt32(num, b);
			}
        }
		private static GameCommon.Message.PqGetUserVisitData Read(GameCommon.Message.PqGetUserVisitData a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					case (1): {
						if(a == null) {
							GameCommon.Message.PqGetUserVisitData c = new GameCommon.Message.PqGetUserVisitData();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						// If field 1 appears more than once, each read overwrites Uid and the last
						// value wins.
						int num1 = b.ReadInt32();
						a.Uid = num1;
						break;
					}
					default: {
						if(a == null) {
							GameCommon.Message.PqGetUserVisitData c = new GameCommon.Message.PqGetUserVisitData();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqGetUserVisitData c = new GameCommon.Message.PqGetUserVisitData();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// The message has no fields, so after the exact-type check nothing is written and the
        /// encoded body is empty.
        /// </summary>
        private static void Write(GameCommon.Message.PqGuildReputationHallOfFame a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqGuildReputationHallOfFame)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqGuildReputationHallOfFame), a.GetType());
        }
		/// <summary>
		/// No case handles a field number, so every field present is skipped and the result is a
		/// default instance or the one passed in.
		/// </summary>
		private static GameCommon.Message.PqGuildReputationHallOfFame Read(GameCommon.Message.PqGuildReputationHallOfFame a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					default: {
						if(a == null) {
							GameCommon.Message.PqGuildReputationHallOfFame c = new GameCommon.Message.PqGuildReputationHallOfFame();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqGuildReputationHallOfFame c = new GameCommon.Message.PqGuildReputationHallOfFame();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// Same as the other fieldless writers: only the exact-type check runs.
        /// </summary>
        private static void Write(GameCommon.Message.PqHordeDailyHallOfFame a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqHordeDailyHallOfFame)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqHordeDailyHallOfFame), a.GetType());
        }
		/// <summary>
		/// Every field is skipped, and the only work is making sure an instance exists.
		/// </summary>
		private static GameCommon.Message.PqHordeDailyHallOfFame Read(GameCommon.Message.PqHordeDailyHallOfFame a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					default: {
						if(a == null) {
							GameCommon.Message.PqHordeDailyHallOfFame c = new GameCommon.Message.PqHordeDailyHallOfFame();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqHordeDailyHallOfFame c = new GameCommon.Message.PqHordeDailyHallOfFame();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// Only the exact-type check runs, so the body is empty.
        /// </summary>
        private static void Write(GameCommon.Message.PqHordeWeeklyHallOfFame a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqHordeWeeklyHallOfFame)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqHordeWeeklyHallOfFame), a.GetType());
        }
		/// <summary>
		/// Any field in the input is skipped, and a new or passed-in instance is returned.
		/// </summary>
		private static GameCommon.Message.PqHordeWeeklyHallOfFame Read(GameCommon.Message.PqHordeWeeklyHallOfFame a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					default: {
						if(a == null) {
							GameCommon.Message.PqHordeWeeklyHallOfFame c = new GameCommon.Message.PqHordeWeeklyHallOfFame();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqHordeWeeklyHallOfFame c = new GameCommon.Message.PqHordeWeeklyHallOfFame();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// Another fieldless message: the exact-type check is the whole method.
        /// </summary>
        private static void Write(GameCommon.Message.PqJoinChatChannel a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqJoinChatChannel)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqJoinChatChannel), a.GetType());
        }
		/// <summary>
		/// Skips every field, and the return value is never null.
		/// </summary>
		private static GameCommon.Message.PqJoinChatChannel Read(GameCommon.Message.PqJoinChatChannel a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					default: {
						if(a == null) {
							GameCommon.Message.PqJoinChatChannel c = new GameCommon.Message.PqJoinChatChannel();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqJoinChatChannel c = new GameCommon.Message.PqJoinChatChannel();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// GuildId goes out as field 1, a varint, only when it is nonzero.
        /// </summary>
        private static void Write(GameCommon.Message.PqJoinGuild a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqJoinGuild)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqJoinGuild), a.GetType());
			int num = a.GuildId;
			if(num != 0) {
				ProtoWriter.WriteFieldHeader(1, WireType.Variant, b);
				ProtoWriter.WriteInt32(num, b);
			}
        }
		/// <summary>
		/// Field 1 sets GuildId, other fields are skipped, and a GuildId of 0 is simply absent from
		/// the input.
		/// </summary>
		private static GameCommon.Message.PqJoinGuild Read(GameCommon.Message.PqJoinGuild a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					case (1): {
						if(a == null) {
							GameCommon.Message.PqJoinGuild c = new GameCommon.Message.PqJoinGuild();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						int num1 = b.ReadInt32();
						a.GuildId = num1;
						break;
					}
					default: {
						if(a == null) {
							GameCommon.Message.PqJoinGuild c = new GameCommon.Message.PqJoinGuild();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqJoinGuild c = new GameCommon.Message.PqJoinGuild();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// Channel is a long written as a varint with WriteInt64, and 0L is omitted.
        /// </summary>
        private static void Write(GameCommon.Message.PqJoinPrivateChatChannel a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqJoinPrivateChatChannel)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqJoinPrivateChatChannel), a.GetType());
			long num = a.Channel;
			if(num != 0L) {
				ProtoWriter.WriteFieldHeader(1, WireType.Variant, b);
				ProtoWriter.WriteInt64(num, b);
			}
        }
		/// <summary>
		/// Field 1 is read with ReadInt64 to match the writer; reading it as a 32-bit value would
		/// lose the upper bits.
		/// </summary>
		private static GameCommon.Message.PqJoinPrivateChatChannel Read(GameCommon.Message.PqJoinPrivateChatChannel a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					case (1): {
						if(a == null) {
							GameCommon.Message.PqJoinPrivateChatChannel c = new GameCommon.Message.PqJoinPrivateChatChannel();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						long num1 = b.ReadInt64();
						a.Channel = num1;
						break;
					}
					default: {
						if(a == null) {
							GameCommon.Message.PqJoinPrivateChatChannel c = new GameCommon.Message.PqJoinPrivateChatChannel();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqJoinPrivateChatChannel c = new GameCommon.Message.PqJoinPrivateChatChannel();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// TargetUid is written as field 1 only when nonzero.
        /// </summary>
        private static void Write(GameCommon.Message.PqKickGuildMember a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqKickGuildMember)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqKickGuildMember), a.GetType());
			int num = a.TargetUid;
			if(num != 0) {
				ProtoWriter.WriteFieldHeader(1, WireType.Variant, b);
				ProtoWriter.WriteInt32(num, b);
			}
        }
		/// <summary>
		/// Field 1 fills TargetUid, the last occurrence wins, and other fields are skipped.
		/// </summary>
		private static GameCommon.Message.PqKickGuildMember Read(GameCommon.Message.PqKickGuildMember a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					case (1): {
						if(a == null) {
							GameCommon.Message.PqKickGuildMember c = new GameCommon.Message.PqKickGuildMember();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						int num1 = b.ReadInt32();
						a.TargetUid = num1;
						break;
					}
					default: {
						if(a == null) {
							GameCommon.Message.PqKickGuildMember c = new GameCommon.Message.PqKickGuildMember();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqKickGuildMember c = new GameCommon.Message.PqKickGuildMember();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// Fieldless message: after the exact-type check nothing is written.
        /// </summary>
        private static void Write(GameCommon.Message.PqLeaveGuild a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqLeaveGuild)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqLeaveGuild), a.GetType());
        }
		/// <summary>
		/// Skips every field present and returns a non-null instance.
		/// </summary>
		private static GameCommon.Message.PqLeaveGuild Read(GameCommon.Message.PqLeaveGuild a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					default: {
						if(a == null) {
							GameCommon.Message.PqLeaveGuild c = new GameCommon.Message.PqLeaveGuild();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqLeaveGuild c = new GameCommon.Message.PqLeaveGuild();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// Uses the same 64-bit encoding for Channel as the join request, and a zero value is left
        /// out.
        /// </summary>
        private static void Write(GameCommon.Message.PqLeavePrivateChatChannel a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqLeavePrivateChatChannel)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqLeavePrivateChatChannel), a.GetType());
			long num = a.Channel;
			if(num != 0L) {
				ProtoWriter.WriteFieldHeader(1, WireType.Variant, b);
				ProtoWriter.WriteInt64(num, b);
			}
        }
		/// <summary>
		/// Reads field 1 as a 64-bit varint into Channel.
		/// </summary>
		private static GameCommon.Message.PqLeavePrivateChatChannel Read(GameCommon.Message.PqLeavePrivateChatChannel a, ProtoReader b) {
			int num;
			while((num = b.ReadFieldHeader()) > 0) {
				switch(num) {
					case (1): {
						if(a == null) {
							GameCommon.Message.PqLeavePrivateChatChannel c = new GameCommon.Message.PqLeavePrivateChatChannel();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						long num1 = b.ReadInt64();
						a.Channel = num1;
						break;
					}
					default: {
						if(a == null) {
							GameCommon.Message.PqLeavePrivateChatChannel c = new GameCommon.Message.PqLeavePrivateChatChannel();
							ProtoReader.NoteObject(c, b);
							a = c;
						}
						b.SkipField();
						break;
					}
				}
			}
			if(a == null) {
				GameCommon.Message.PqLeavePrivateChatChannel c = new GameCommon.Message.PqLeavePrivateChatChannel();
				ProtoReader.NoteObject(c, b);
				a = c;
			}
			return a;
        }
        /// <summary>
        /// Writes fields 1 to 11 in ascending order. Strings are written whenever they are
        /// non-null, so an empty string is still sent, while a null string is left out. Enums are
        /// translated by switch to fixed wire numbers rather than cast.
        /// </summary>
        private static void Write(GameCommon.Message.PqLogin a, ProtoWriter b) {
			if(a.GetType() != typeof(GameCommon.Message.PqLogin)) ThrowUnexpectedSubtype(typeof(GameCommon.Message.PqLogin), a.GetType());
			GameCommon.Data.AuthType num = a.AuthType;
			// The zero value of AuthType is treated as unset and not written. The field header is
			// emitted before the switch picks the value.
			if(num != default(GameCommon.Data.AuthType)) {
				ProtoWriter.WriteFieldHeader(1, WireType.Variant, b);
				switch(num) {
					case GameCommon.Data.AuthType.Guest: {
						ProtoWriter.WriteInt32(1, b);
						break;
					}
					case GameCommon.Data.AuthType.Device: {
						ProtoWriter.WriteInt32(2, b);
						break;
					}
					case GameCommon.Data.AuthType.FacebookToken: {
						ProtoWriter.WriteInt32(3, b);
						break;
					}
					case GameCommon.Data.AuthType.GameCenter: {
						ProtoWriter.WriteInt32(4, b);
						break;
					}
					case GameCommon.Data.AuthType.LegacyGuest: {
						ProtoWriter.WriteInt32(5, b);
						break;
					}
					// The wire numbers here skip 6, so GoogleUser is written as 7 and GooglePlayer
					// as 8. Any AuthType member not listed falls to ThrowEnumException.
					case GameCommon.Data.AuthType.GoogleUser: {
						ProtoWriter.WriteInt32(7, b);
						break;
					}
					case GameCommon.Data.AuthType.GooglePlayer: {
						ProtoWriter.WriteInt32(8, b);
						break;
					}
					default: {
						ProtoWriter.ThrowEnumException(b, num);
						break;
					}
				}
			}
			// Field 2 is written as a length-delimited string; the same rule applies to fields 3,
			// 6 and 8.
			string text = a.AuthToken;
			if(text != null) {
				ProtoWriter.WriteFieldHeader(2, WireType.String, b);
				ProtoWriter.WriteString(text, b);
			}
			string text1 = a.DeviceModel;
			if(text1 != null) {
				ProtoWriter.WriteFieldHeader(3, WireType.String, b);
				ProtoWriter.WriteString(text1, b);
			}
			GameCommon.Data.OsType osType = a.DeviceOs;
			// OsType.None is the omitted value. The four listed systems are written as 1 through 4
			// in the order shown.
			if(osType != GameCommon.Data.OsType.None) {
				ProtoWriter.WriteFieldHeader(4, WireType.Variant, b);
				switch(osType) {
					case GameCommon.Data.OsType.iOS: {
						ProtoWriter.WriteInt32(1, b);
						break;
					}
					case GameCommon.Data.OsType.Android: {
						ProtoWriter.WriteInt32(2, b);
						break;
					}
					case GameCommon.Data.OsType.Amazon: {
						ProtoWriter.WriteInt32(3, b);
						break;
					}
					case GameCommon.Data.OsType.Wp8: {
						ProtoWriter.WriteInt32(4, b);
						break;
					}
					default: {
						ProtoWriter.ThrowEnumException(b, osType);
						break;
					}
				}
			}
			GameCommon.Data.MarketType market = a.Market;
			// MarketType.None is omitted. The written values start at 11 and skip 13; for example,
			// Google is written as 12 and Amazon as 15.
			if(market != GameCommon.Data.MarketType.None) {
				ProtoWriter.WriteFieldHeader(5, WireType.Variant, b);
				switch(market) {
					case GameCommon.Data.MarketType.None: {
						ProtoWriter.WriteInt32(0, b);
						break;
					}
					case GameCommon.Data.MarketType.Apple: {
						ProtoWriter.WriteInt32(11, b);
						break;
					}
					case GameCommon.Data.MarketType.Google: {
						ProtoWriter.WriteInt32(12, b);
						break;
					}
					case GameCommon.Data.MarketType.KakaoStory: {
						ProtoWriter.WriteInt32(14, b);
						break;
					}
					case GameCommon.Data.MarketType.Amazon: {
						ProtoWriter.WriteInt32(15, b);
						break;
					}
					case GameCommon.Data.MarketType.Furcraft: {
						ProtoWriter.WriteInt32(16, b);
						break;
					}
					case GameCommon.Data.MarketType.SamsungGalaxyApps: {
						ProtoWriter.WriteInt32(17, b);
						break;
					}
					case GameCommon.Data.MarketType.GFan: {
						ProtoWriter.WriteInt32(18, b);
						break;
					}
					default: {
						ProtoWriter.ThrowEnumException(b, market);
						break;
					}
				}
			}
			string text2 = a.Country;
			if(text2 != null) {
				ProtoWriter.WriteFieldHeader(6, WireType.String, b);
				ProtoWriter.WriteString(text2, b);
			}
			Core.Utility.LocaleCode localeCode = a.Locale;
			// English is the omitted default. Every other listed locale is written as its fixed
			// integer; for example, Korean is written as 1042 and Thai as 1054.
			if(localeCode != Core.Utility.LocaleCode.English) {
				ProtoWriter.WriteFieldHeader(7, WireType.Variant, b);
				switch(localeCode) {
					case Core.Utility.LocaleCode.English: {
						ProtoWriter.WriteInt32(0, b);
						break;
					}
					case Core.Utility.LocaleCode.English_US: {
						ProtoWriter.WriteInt32(1033, b);
						break;
					}
					case Core.Utility.LocaleCode.Korean: {
						ProtoWriter.WriteInt32(1042, b);
						break;
					}
					case Core.Utility.LocaleCode.Japanese: {
						ProtoWriter.WriteInt32(1041, b);
						break;
					}
					case Core.Utility.LocaleCode.SimplifiedChinese: {
						ProtoWriter.WriteInt32(2052, b);
						break;
					}
					case Core.Utility.LocaleCode.TraditionalChinese: {
						ProtoWriter.WriteInt32(1028, b);
						break;
					}
					case Core.Utility.LocaleCode.German: {
						ProtoWriter.WriteInt32(1031, b);
						break;
					}
					case Core.Utility.LocaleCode.French: {
						ProtoWriter.WriteInt32(1036, b);
						break;
					}
					case Core.Utility.LocaleCode.Spanish: {
						ProtoWriter.WriteInt32(1034, b);
						break;
					}
					case Core.Utility.LocaleCode.Russian: {
						ProtoWriter.WriteInt32(1049, b);
						break;
					}
					case Core.Utility.LocaleCode.Thai: {
						ProtoWriter.WriteInt32(1054, b);
						break;
					}
					default: {
						ProtoWriter.ThrowEnumException(b, localeCode);
						break;
					}
				}
			}
			string text3 = a.PhoneNumber;
			if(text3 != null) {
				ProtoWriter.WriteFieldHeader(8, WireType.String, b);
				ProtoWriter.WriteString(text3, b);
			}
			// Field 9 uses the same AuthType-to-wire mapping as field 1, including the gap at 6
			// and the throw for unlisted members.
			GameCommon.Data.AuthType authType = a.AdditionalAuthType;
			if(authType != default(GameCommon.Data.AuthType)) {
				ProtoWriter.WriteFieldHeader(9, WireType.Variant, b);
				switch(authType) {
					case GameCommon.Data.AuthType.Guest: {
						ProtoWriter.WriteInt32(1, b);
						break;
					}
					case GameCommon.Data.AuthType.Device: {
						ProtoWriter.WriteInt32(2, b);
						break;
					}
					case GameCommon.Data.AuthType.FacebookToken: {
						ProtoWriter.WriteInt32(3, b);
						break;
					}
					case GameCommon.Data.AuthType.GameCenter: {
						ProtoWriter.WriteInt32(4, b);
						break;
					}
					case GameCommon.Data.AuthType.LegacyGuest: {
						ProtoWriter.WriteInt32(5, b);
						break;
					}
					case GameCommon.Data.AuthType.GoogleUser: {
						ProtoWriter.WriteInt32(7, b);
						break;
					}
					case GameCommon.Data.AuthType.GooglePlayer: {
						ProtoWriter.WriteInt32(8, b);
						break;
					}
					default: {
						ProtoWriter.ThrowEnumException(b, authType);
						break;
					}
				}
			}
			// ClientAppVersion is a plain int sent as field 10 only when nonzero, so a reader sees
			// 0 when the field is absent.
			int clientAppVersion = a.ClientAppVersion;
			if(clientAppVersion != 0) {
				ProtoWriter.WriteFieldHeader(10, WireType.Variant, b);
				ProtoWriter.WriteInt32(clientAppVersion, b);
			}
			// ClientBuildNumber follows the same rule as field 11: zero is not written.
			int clientBuildNumber = a.ClientBuildNumber;
			if(clientBuildNumber != 0) {
				ProtoWriter.WriteFieldHeader(11, WireType.Variant, b);
				ProtoWriter.WriteInt32(clientBuildNumber, b);
			}
		}
	}
