/*
 * Converts a clock sync record, a set of enums and an AuthType-to-string pair to and from
 * protobuf-net streams, as private static Write/Read overloads on this type model. Each Write
 * emits fields through a ProtoWriter, and each Read consumes them from a ProtoReader and returns
 * the result. Enum writers emit their own field header (tag 1, varint) before the value. Enum
 * readers read only the varint, so the field header must already have been read before they are
 * called. Enum readers and most enum writers accept only the listed members and report anything
 * else through protobuf-net's enum exception; the exception is the UserConfigFlag pair, which
 * passes any integer through. The two message readers loop over field headers and fill in the
 * value they are given, so a field missing from the stream keeps whatever that value already held.
 */
using scg = global::System.Collections.Generic;

public sealed partial class GameCommonSerializer : global::ProtoBuf.Meta.TypeModel {
	/// <summary>
	/// Fields 1 and 4 are always written. Fields 2, 3, 5 and 6 are left out when they hold
	/// TimeSpan.Zero, 0 or null, so on the wire a default value and an absent field look the same.
	/// </summary>
	private static void Write(Core.Utility.Clock.SyncData value, global::ProtoBuf.ProtoWriter writer) {
		var systemUtcNow = value.SystemUtcNow;
		// BclHelpers encodes a DateTime as a nested length-delimited message, which is why the
		// header uses WireType.String rather than Variant.
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.String, writer);
		global::ProtoBuf.BclHelpers.WriteDateTime(systemUtcNow, writer);
		var shiftOffset = value.ShiftOffset;
		// A zero shift writes nothing for tag 2. The Read below then leaves ShiftOffset at
		// whatever the target held before, rather than setting it to zero.
		if (shiftOffset != global::System.TimeSpan.Zero) {
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.BclHelpers.WriteTimeSpan(shiftOffset, writer);
		}
		var scale = value.Scale;
		// A Scale of 0 is skipped. If the receiving instance starts with Scale 3 and the sender's
		// Scale is 0, the result keeps 3, so both sides must start from matching defaults.
		if (scale != 0) {
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(3, global::ProtoBuf.WireType.Variant, writer);
			global::ProtoBuf.ProtoWriter.WriteInt32(scale, writer);
		}
		var scaleOrigin = value.ScaleOrigin;
		// Unlike the conditional fields around it, ScaleOrigin is written even when it is
		// default(DateTime), so tag 4 is present in every written record.
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(4, global::ProtoBuf.WireType.String, writer);
		global::ProtoBuf.BclHelpers.WriteDateTime(scaleOrigin, writer);
		var serviceTimeZoneId = value.ServiceTimeZoneId;
		// Only null is skipped; an empty string is still written as tag 5 with zero length and is
		// read back as an empty string.
		if (serviceTimeZoneId != null) {
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(5, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(serviceTimeZoneId, writer);
		}
		var serviceTimeBaseUtcOffset = value.ServiceTimeBaseUtcOffset;
		// Same rule as ShiftOffset: a zero base offset is omitted and leaves the receiver's value
		// untouched.
		if (serviceTimeBaseUtcOffset != global::System.TimeSpan.Zero) {
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(6, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.BclHelpers.WriteTimeSpan(serviceTimeBaseUtcOffset, writer);
		}
	}

	/// <summary>
	/// Fields are assigned onto the instance passed in, and that same value is returned. Each tag
	/// handled here matches the tag number and helper that Write uses, so changing a tag on one
	/// side breaks the round trip.
	/// </summary>
	private static Core.Utility.Clock.SyncData Read(Core.Utility.Clock.SyncData value, global::ProtoBuf.ProtoReader reader) {
		int tag;
		// ReadFieldHeader returns 0 at the end of the message, which ends the loop. Tags may come
		// in any order, and a repeated tag overwrites the earlier one, so the last occurrence
		// wins.
		while ((tag = reader.ReadFieldHeader()) > 0)
			switch (tag) {
				case 1:
					// Must use ReadDateTime to match the nested encoding from
					// BclHelpers.WriteDateTime; reading it as a plain varint would misread the
					// stream.
					value.SystemUtcNow = global::ProtoBuf.BclHelpers.ReadDateTime(reader);
					break;
				case 2:
					value.ShiftOffset = global::ProtoBuf.BclHelpers.ReadTimeSpan(reader);
					break;
				case 3:
					// Read as a plain Int32 varint, matching WireType.Variant on the write side.
					value.Scale = reader.ReadInt32();
					break;
				case 4:
					value.ScaleOrigin = global::ProtoBuf.BclHelpers.ReadDateTime(reader);
					break;
				case 5:
					// If ReadString yields null, the id already on the instance is kept rather
					// than cleared.
					value.ServiceTimeZoneId = reader.ReadString() ?? value.ServiceTimeZoneId;
					break;
				case 6:
					value.ServiceTimeBaseUtcOffset = global::ProtoBuf.BclHelpers.ReadTimeSpan(reader);
					break;
				default:
					// Any tag other than 1 to 6, such as 7, is skipped over so the fields after it
					// still parse.
					reader.SkipField();
					break;
			}
		return value;
	}

	/// <summary>
	/// The header for tag 1 is written before the switch, so a value outside the cases reaches
	/// ThrowEnumException with the header already in the stream.
	/// </summary>
	private static void Write(global::GameCommon.Message.KickedReason value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (value) {
			// Each case writes the member's own numeric value. The Read below accepts only 1 to 7
			// in this member order, so the round trip works only while Duplicate through
			// NotLoginTimeout keep the numbers 1 through 7.
			case global::GameCommon.Message.KickedReason.Duplicate:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.KickedReason.Duplicate, writer);
				break;
			case global::GameCommon.Message.KickedReason.Expired:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.KickedReason.Expired, writer);
				break;
			case global::GameCommon.Message.KickedReason.Maintenance:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.KickedReason.Maintenance, writer);
				break;
			case global::GameCommon.Message.KickedReason.Shutdown:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.KickedReason.Shutdown, writer);
				break;
			case global::GameCommon.Message.KickedReason.Ban:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.KickedReason.Ban, writer);
				break;
			case global::GameCommon.Message.KickedReason.Check:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.KickedReason.Check, writer);
				break;
			case global::GameCommon.Message.KickedReason.NotLoginTimeout:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.KickedReason.NotLoginTimeout, writer);
				break;
			default:
				// Reached for any value that is not one of the seven members, for example one cast
				// from the integer 99.
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
				break;
		}
	}

	/// <summary>
	/// Reads just the varint payload and maps 1 to 7 onto members in the order used by Write. For
	/// example, raw 5 gives Ban and raw 7 gives NotLoginTimeout.
	/// </summary>
	private static global::GameCommon.Message.KickedReason Read(global::GameCommon.Message.KickedReason value, global::ProtoBuf.ProtoReader reader) {
		// The result starts at default so that it is definitely assigned; each accepted case
		// overwrites it before the return.
		global::GameCommon.Message.KickedReason result = default;
		int raw = reader.ReadInt32();
		switch (raw) {
			case 1:
				result = global::GameCommon.Message.KickedReason.Duplicate;
				break;
			case 2:
				result = global::GameCommon.Message.KickedReason.Expired;
				break;
			case 3:
				result = global::GameCommon.Message.KickedReason.Maintenance;
				break;
			case 4:
				result = global::GameCommon.Message.KickedReason.Shutdown;
				break;
			case 5:
				result = global::GameCommon.Message.KickedReason.Ban;
				break;
			case 6:
				result = global::GameCommon.Message.KickedReason.Check;
				break;
			case 7:
				result = global::GameCommon.Message.KickedReason.NotLoginTimeout;
				break;
			default:
				// Any other integer, including 0 and 8, is rejected here.
				reader.ThrowEnumException(typeof(global::GameCommon.Message.KickedReason), raw);
				break;
		}
		return result;
	}

	/// <summary>
	/// Same shape as the other enum writers. Each member's numeric value must equal the number the
	/// matching Read maps it from; for example, Chat must be 102 to survive a round trip.
	/// </summary>
	private static void Write(global::GameCommon.Data.BadActionType value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (value) {
			case global::GameCommon.Data.BadActionType.UnknownUser:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.UnknownUser, writer);
				break;
			case global::GameCommon.Data.BadActionType.Setting:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Setting, writer);
				break;
			case global::GameCommon.Data.BadActionType.Login:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Login, writer);
				break;
			case global::GameCommon.Data.BadActionType.Guild:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Guild, writer);
				break;
			case global::GameCommon.Data.BadActionType.Shop:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Shop, writer);
				break;
			case global::GameCommon.Data.BadActionType.Auth:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Auth, writer);
				break;
			case global::GameCommon.Data.BadActionType.Vip:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Vip, writer);
				break;
			case global::GameCommon.Data.BadActionType.Chat:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Chat, writer);
				break;
			case global::GameCommon.Data.BadActionType.Mail:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Mail, writer);
				break;
			case global::GameCommon.Data.BadActionType.Chest:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Chest, writer);
				break;
			case global::GameCommon.Data.BadActionType.Friend:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Friend, writer);
				break;
			case global::GameCommon.Data.BadActionType.Room:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.BadActionType.Room, writer);
				break;
			default:
				// An undefined value, such as a cast from an unlisted integer, is rejected after
				// the tag 1 header has been written.
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
				break;
		}
	}

	/// <summary>
	/// The accepted values are sparse: 11, 21, 31–32, 41–43 and 102–106. For example, raw 104 gives
	/// Chest, while 33 or 101 fall through to the exception.
	/// </summary>
	private static global::GameCommon.Data.BadActionType Read(global::GameCommon.Data.BadActionType value, global::ProtoBuf.ProtoReader reader) {
		global::GameCommon.Data.BadActionType result = default;
		int raw = reader.ReadInt32();
		switch (raw) {
			case 11:
				result = global::GameCommon.Data.BadActionType.UnknownUser;
				break;
			case 21:
				result = global::GameCommon.Data.BadActionType.Setting;
				break;
			case 31:
				result = global::GameCommon.Data.BadActionType.Login;
				break;
			case 32:
				result = global::GameCommon.Data.BadActionType.Guild;
				break;
			case 41:
				result = global::GameCommon.Data.BadActionType.Shop;
				break;
			case 42:
				result = global::GameCommon.Data.BadActionType.Auth;
				break;
			case 43:
				result = global::GameCommon.Data.BadActionType.Vip;
				break;
			case 102:
				result = global::GameCommon.Data.BadActionType.Chat;
				break;
			case 103:
				result = global::GameCommon.Data.BadActionType.Mail;
				break;
			case 104:
				result = global::GameCommon.Data.BadActionType.Chest;
				break;
			case 105:
				result = global::GameCommon.Data.BadActionType.Friend;
				break;
			case 106:
				result = global::GameCommon.Data.BadActionType.Room;
				break;
			default:
				// Values in the gaps between the accepted groups, such as 12 or 44, end up here.
				reader.ThrowEnumException(typeof(global::GameCommon.Data.BadActionType), raw);
				break;
		}
		return result;
	}

	/// <summary>
	/// The written number is the member's numeric value, so Default must stay 0 and RoomParty 52
	/// for the Read below to accept them.
	/// </summary>
	private static void Write(global::GameCommon.Model.FriendRequestType value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (value) {
			case global::GameCommon.Model.FriendRequestType.Default:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.FriendRequestType.Default, writer);
				break;
			case global::GameCommon.Model.FriendRequestType.GameRoom:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.FriendRequestType.GameRoom, writer);
				break;
			case global::GameCommon.Model.FriendRequestType.Contact:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.FriendRequestType.Contact, writer);
				break;
			case global::GameCommon.Model.FriendRequestType.Traveler:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.FriendRequestType.Traveler, writer);
				break;
			case global::GameCommon.Model.FriendRequestType.Mitra:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.FriendRequestType.Mitra, writer);
				break;
			case global::GameCommon.Model.FriendRequestType.RoomParty:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.FriendRequestType.RoomParty, writer);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
				break;
		}
	}

	/// <summary>
	/// Zero is an accepted value here and decodes to Default, so a zero varint does not fail. The
	/// other accepted values are 20–23 and 52; for example, raw 23 gives Mitra.
	/// </summary>
	private static global::GameCommon.Model.FriendRequestType Read(global::GameCommon.Model.FriendRequestType value, global::ProtoBuf.ProtoReader reader) {
		global::GameCommon.Model.FriendRequestType result = default;
		int raw = reader.ReadInt32();
		switch (raw) {
			case 0:
				result = global::GameCommon.Model.FriendRequestType.Default;
				break;
			case 20:
				result = global::GameCommon.Model.FriendRequestType.GameRoom;
				break;
			case 21:
				result = global::GameCommon.Model.FriendRequestType.Contact;
				break;
			case 22:
				result = global::GameCommon.Model.FriendRequestType.Traveler;
				break;
			case 23:
				result = global::GameCommon.Model.FriendRequestType.Mitra;
				break;
			case 52:
				result = global::GameCommon.Model.FriendRequestType.RoomParty;
				break;
			default:
				// Anything else, such as 24 or 51, is rejected.
				reader.ThrowEnumException(typeof(global::GameCommon.Model.FriendRequestType), raw);
				break;
		}
		return result;
	}

	/// <summary>
	/// Writes the member's numeric value. The Read below expects 1–5 for Google through
	/// GooglePlayGames and 7–8 for the two Native members.
	/// </summary>
	private static void Write(global::GameCommon.Data.AuthType value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (value) {
			case global::GameCommon.Data.AuthType.Google:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.Google, writer);
				break;
			case global::GameCommon.Data.AuthType.Facebook:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.Facebook, writer);
				break;
			case global::GameCommon.Data.AuthType.UserCustom:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.UserCustom, writer);
				break;
			case global::GameCommon.Data.AuthType.Apple:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.Apple, writer);
				break;
			case global::GameCommon.Data.AuthType.GooglePlayGames:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.GooglePlayGames, writer);
				break;
			case global::GameCommon.Data.AuthType.AppleNative:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.AppleNative, writer);
				break;
			case global::GameCommon.Data.AuthType.GooglePlayGamesNative:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.GooglePlayGamesNative, writer);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
				break;
		}
	}

	/// <summary>
	/// The accepted set skips 6, covering 1–5 and 7–8. Raw 6 is rejected like any other unlisted
	/// value, and raw 7 gives AppleNative.
	/// </summary>
	private static global::GameCommon.Data.AuthType Read(global::GameCommon.Data.AuthType value, global::ProtoBuf.ProtoReader reader) {
		global::GameCommon.Data.AuthType result = default;
		int raw = reader.ReadInt32();
		switch (raw) {
			case 1:
				result = global::GameCommon.Data.AuthType.Google;
				break;
			case 2:
				result = global::GameCommon.Data.AuthType.Facebook;
				break;
			case 3:
				result = global::GameCommon.Data.AuthType.UserCustom;
				break;
			case 4:
				result = global::GameCommon.Data.AuthType.Apple;
				break;
			case 5:
				result = global::GameCommon.Data.AuthType.GooglePlayGames;
				break;
			case 7:
				result = global::GameCommon.Data.AuthType.AppleNative;
				break;
			case 8:
				result = global::GameCommon.Data.AuthType.GooglePlayGamesNative;
				break;
			default:
				reader.ThrowEnumException(typeof(global::GameCommon.Data.AuthType), raw);
				break;
		}
		return result;
	}

	/// <summary>
	/// Writes one map entry: the key as a varint at tag 1 after the same member check as the
	/// AuthType writer, then the string at tag 2.
	/// </summary>
	private static void Write(scg::KeyValuePair<global::GameCommon.Data.AuthType, string> value, global::ProtoBuf.ProtoWriter writer) {
		var key = value.Key;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (key) {
			case global::GameCommon.Data.AuthType.Google:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.Google, writer);
				break;
			case global::GameCommon.Data.AuthType.Facebook:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.Facebook, writer);
				break;
			case global::GameCommon.Data.AuthType.UserCustom:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.UserCustom, writer);
				break;
			case global::GameCommon.Data.AuthType.Apple:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.Apple, writer);
				break;
			case global::GameCommon.Data.AuthType.GooglePlayGames:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.GooglePlayGames, writer);
				break;
			case global::GameCommon.Data.AuthType.AppleNative:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.AppleNative, writer);
				break;
			case global::GameCommon.Data.AuthType.GooglePlayGamesNative:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.AuthType.GooglePlayGamesNative, writer);
				break;
			default:
				// A key outside the seven members stops the entry here, before its string is
				// written.
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, key);
				break;
		}
		// A null string leaves out tag 2 entirely. On read, the pair then keeps the text from the
		// pair passed in.
		var text = value.Value;
		if (text != null) {
			global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, writer);
			global::ProtoBuf.ProtoWriter.WriteString(text, writer);
		}
	}

	/// <summary>
	/// KeyValuePair cannot be changed in place, so the key and text are copied into locals, updated
	/// per tag and joined into a new pair at the end. A part whose tag never appears keeps the
	/// incoming pair's value.
	/// </summary>
	private static scg::KeyValuePair<global::GameCommon.Data.AuthType, string> Read(scg::KeyValuePair<global::GameCommon.Data.AuthType, string> value, global::ProtoBuf.ProtoReader reader) {
		// Holds the decoded tag 1 key. It is copied into key only after a successful match.
		global::GameCommon.Data.AuthType parsedKey = default;
		var key = value.Key;
		var text = value.Value;
		int tag;
		while ((tag = reader.ReadFieldHeader()) > 0)
			switch (tag) {
				case 1:
					// Uses the same accepted set as the AuthType reader, 1–5, 7 and 8; for
					// example, raw 8 sets GooglePlayGamesNative.
					int raw = reader.ReadInt32();
					switch (raw) {
						case 1:
							parsedKey = global::GameCommon.Data.AuthType.Google;
							break;
						case 2:
							parsedKey = global::GameCommon.Data.AuthType.Facebook;
							break;
						case 3:
							parsedKey = global::GameCommon.Data.AuthType.UserCustom;
							break;
						case 4:
							parsedKey = global::GameCommon.Data.AuthType.Apple;
							break;
						case 5:
							parsedKey = global::GameCommon.Data.AuthType.GooglePlayGames;
							break;
						case 7:
							parsedKey = global::GameCommon.Data.AuthType.AppleNative;
							break;
						case 8:
							parsedKey = global::GameCommon.Data.AuthType.GooglePlayGamesNative;
							break;
						default:
							reader.ThrowEnumException(typeof(global::GameCommon.Data.AuthType), raw);
							break;
					}
					// If tag 1 appears twice, the later key replaces the earlier one.
					key = parsedKey;
					break;
				case 2:
					// A null result keeps the earlier text rather than replacing it with null.
					text = reader.ReadString() ?? text;
					break;
				default:
					// Unknown tags are skipped so that a later tag 1 or 2 in the same entry still
					// gets read.
					reader.SkipField();
					break;
			}
		// For example, a stream holding only tag 2 with "x" yields a pair of the incoming key and
		// "x".
		value = new scg::KeyValuePair<global::GameCommon.Data.AuthType, string>(key, text);
		return value;
	}

	/// <summary>
	/// Writes the member's numeric value, which the Read below expects to be 1 for Windows through
	/// 4 for MacOSX.
	/// </summary>
	private static void Write(global::GameCommon.Data.OsType value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (value) {
			case global::GameCommon.Data.OsType.Windows:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.OsType.Windows, writer);
				break;
			case global::GameCommon.Data.OsType.Android:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.OsType.Android, writer);
				break;
			case global::GameCommon.Data.OsType.iOS:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.OsType.iOS, writer);
				break;
			case global::GameCommon.Data.OsType.MacOSX:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.OsType.MacOSX, writer);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
				break;
		}
	}

	/// <summary>
	/// Accepts only 1 to 4; for example, raw 3 gives iOS. Zero and anything above 4 are rejected.
	/// </summary>
	private static global::GameCommon.Data.OsType Read(global::GameCommon.Data.OsType value, global::ProtoBuf.ProtoReader reader) {
		global::GameCommon.Data.OsType result = default;
		int raw = reader.ReadInt32();
		switch (raw) {
			case 1:
				result = global::GameCommon.Data.OsType.Windows;
				break;
			case 2:
				result = global::GameCommon.Data.OsType.Android;
				break;
			case 3:
				result = global::GameCommon.Data.OsType.iOS;
				break;
			case 4:
				result = global::GameCommon.Data.OsType.MacOSX;
				break;
			default:
				reader.ThrowEnumException(typeof(global::GameCommon.Data.OsType), raw);
				break;
		}
		return result;
	}

	/// <summary>
	/// Unknown is written as its numeric value, which the Read below expects to be 0; the other
	/// members are expected at 11, 12 and 14 to 18.
	/// </summary>
	private static void Write(global::GameCommon.Data.MarketType value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (value) {
			case global::GameCommon.Data.MarketType.Unknown:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.MarketType.Unknown, writer);
				break;
			case global::GameCommon.Data.MarketType.Android:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.MarketType.Android, writer);
				break;
			case global::GameCommon.Data.MarketType.iOS:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.MarketType.iOS, writer);
				break;
			case global::GameCommon.Data.MarketType.WebGL:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.MarketType.WebGL, writer);
				break;
			case global::GameCommon.Data.MarketType.Web:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.MarketType.Web, writer);
				break;
			case global::GameCommon.Data.MarketType.Admin:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.MarketType.Admin, writer);
				break;
			case global::GameCommon.Data.MarketType.FromAdmin:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.MarketType.FromAdmin, writer);
				break;
			case global::GameCommon.Data.MarketType.FromAdminRetention:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.MarketType.FromAdminRetention, writer);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
				break;
		}
	}

	/// <summary>
	/// Accepts 0 and 11–18 except 13. For example, raw 14 gives WebGL and raw 13 throws.
	/// </summary>
	private static global::GameCommon.Data.MarketType Read(global::GameCommon.Data.MarketType value, global::ProtoBuf.ProtoReader reader) {
		global::GameCommon.Data.MarketType result = default;
		int raw = reader.ReadInt32();
		switch (raw) {
			case 0:
				result = global::GameCommon.Data.MarketType.Unknown;
				break;
			case 11:
				result = global::GameCommon.Data.MarketType.Android;
				break;
			case 12:
				result = global::GameCommon.Data.MarketType.iOS;
				break;
			case 14:
				result = global::GameCommon.Data.MarketType.WebGL;
				break;
			case 15:
				result = global::GameCommon.Data.MarketType.Web;
				break;
			case 16:
				result = global::GameCommon.Data.MarketType.Admin;
				break;
			case 17:
				result = global::GameCommon.Data.MarketType.FromAdmin;
				break;
			case 18:
				result = global::GameCommon.Data.MarketType.FromAdminRetention;
				break;
			default:
				reader.ThrowEnumException(typeof(global::GameCommon.Data.MarketType), raw);
				break;
		}
		return result;
	}

	/// <summary>
	/// There is no member check here, so a combination of flag bits is written as its raw integer
	/// and any value is accepted on the write side.
	/// </summary>
	private static void Write(global::GameCommon.Model.UserConfigFlag value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		global::ProtoBuf.ProtoWriter.WriteInt32((int)value, writer);
	}

	private static global::GameCommon.Model.UserConfigFlag Read(global::GameCommon.Model.UserConfigFlag value, global::ProtoBuf.ProtoReader reader) {
		// The checked cast narrows through short. A varint outside -32768 to 32767, such as 40000,
		// throws OverflowException instead of wrapping. A value in range, such as 5, is returned
		// as-is, even if that bit combination has no defined member.
		return (global::GameCommon.Model.UserConfigFlag)checked((short)reader.ReadInt32());
	}

	/// <summary>
	/// Numbers are taken from the enum itself, and the Read below maps 0 to 5 back in the order of
	/// these cases.
	/// </summary>
	private static void Write(global::GameCommon.Message.GameResult value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (value) {
			case global::GameCommon.Message.GameResult.Player11Point:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.GameResult.Player11Point, writer);
				break;
			case global::GameCommon.Message.GameResult.Player21Point:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.GameResult.Player21Point, writer);
				break;
			case global::GameCommon.Message.GameResult.Player2Point:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.GameResult.Player2Point, writer);
				break;
			case global::GameCommon.Message.GameResult.Player2Normal:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.GameResult.Player2Normal, writer);
				break;
			case global::GameCommon.Message.GameResult.Player1Point:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.GameResult.Player1Point, writer);
				break;
			case global::GameCommon.Message.GameResult.Player1Normal:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Message.GameResult.Player1Normal, writer);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
				break;
		}
	}

	/// <summary>
	/// Accepts 0 to 5 in the order Player11Point, Player21Point, Player2Point, Player2Normal,
	/// Player1Point, Player1Normal. For example, raw 4 gives Player1Point, and 6 is rejected.
	/// </summary>
	private static global::GameCommon.Message.GameResult Read(global::GameCommon.Message.GameResult value, global::ProtoBuf.ProtoReader reader) {
		global::GameCommon.Message.GameResult result = default;
		int raw = reader.ReadInt32();
		switch (raw) {
			case 0:
				result = global::GameCommon.Message.GameResult.Player11Point;
				break;
			case 1:
				result = global::GameCommon.Message.GameResult.Player21Point;
				break;
			case 2:
				result = global::GameCommon.Message.GameResult.Player2Point;
				break;
			case 3:
				result = global::GameCommon.Message.GameResult.Player2Normal;
				break;
			case 4:
				result = global::GameCommon.Message.GameResult.Player1Point;
				break;
			case 5:
				result = global::GameCommon.Message.GameResult.Player1Normal;
				break;
			default:
				reader.ThrowEnumException(typeof(global::GameCommon.Message.GameResult), raw);
				break;
		}
		return result;
	}

	/// <summary>
	/// The Read below expects ChatSystem at 0 through ChatRoom at 3, so the enum's numbers must
	/// keep that order for the round trip to work.
	/// </summary>
	private static void Write(global::GameCommon.Model.ChatChannelType value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (value) {
			case global::GameCommon.Model.ChatChannelType.ChatSystem:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.ChatChannelType.ChatSystem, writer);
				break;
			case global::GameCommon.Model.ChatChannelType.ChatGuild:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.ChatChannelType.ChatGuild, writer);
				break;
			case global::GameCommon.Model.ChatChannelType.ChatHall:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.ChatChannelType.ChatHall, writer);
				break;
			case global::GameCommon.Model.ChatChannelType.ChatRoom:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Model.ChatChannelType.ChatRoom, writer);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
				break;
		}
	}

	/// <summary>
	/// Accepts 0 to 3. Zero is valid and decodes to ChatSystem, so a zero varint is not an error
	/// here.
	/// </summary>
	private static global::GameCommon.Model.ChatChannelType Read(global::GameCommon.Model.ChatChannelType value, global::ProtoBuf.ProtoReader reader) {
		global::GameCommon.Model.ChatChannelType result = default;
		int raw = reader.ReadInt32();
		switch (raw) {
			case 0:
				result = global::GameCommon.Model.ChatChannelType.ChatSystem;
				break;
			case 1:
				result = global::GameCommon.Model.ChatChannelType.ChatGuild;
				break;
			case 2:
				result = global::GameCommon.Model.ChatChannelType.ChatHall;
				break;
			case 3:
				result = global::GameCommon.Model.ChatChannelType.ChatRoom;
				break;
			default:
				reader.ThrowEnumException(typeof(global::GameCommon.Model.ChatChannelType), raw);
				break;
		}
		return result;
	}

	/// <summary>
	/// Writes tag 1 as a varint holding the product type's own numeric value. No translation table
	/// is used, so the numbers on the wire are whatever the enum assigns.
	/// </summary>
	private static void Write(global::GameCommon.Data.ShopProductType value, global::ProtoBuf.ProtoWriter writer) {
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, writer);
		switch (value) {
			case global::GameCommon.Data.ShopProductType.Coin:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.Coin, writer);
				break;
			case global::GameCommon.Data.ShopProductType.Diamond:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.Diamond, writer);
				break;
			case global::GameCommon.Data.ShopProductType.PotionLimit:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.PotionLimit, writer);
				break;
			case global::GameCommon.Data.ShopProductType.PotionRate:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.PotionRate, writer);
				break;
			case global::GameCommon.Data.ShopProductType.PotionRanker:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.PotionRanker, writer);
				break;
			case global::GameCommon.Data.ShopProductType.ItemBoxAuto:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.ItemBoxAuto, writer);
				break;
			case global::GameCommon.Data.ShopProductType.ItemBoxOut:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.ItemBoxOut, writer);
				break;
			case global::GameCommon.Data.ShopProductType.MasterBoltAmount:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.MasterBoltAmount, writer);
				break;
			case global::GameCommon.Data.ShopProductType.RuneAMagnet:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.RuneAMagnet, writer);
				break;
			case global::GameCommon.Data.ShopProductType.RuneBPicker:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.RuneBPicker, writer);
				break;
			case global::GameCommon.Data.ShopProductType.RuneCPusher:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.RuneCPusher, writer);
				break;
			case global::GameCommon.Data.ShopProductType.RuneDStrike:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.RuneDStrike, writer);
				break;
			case global::GameCommon.Data.ShopProductType.RuneEExpander:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.RuneEExpander, writer);
				break;
			case global::GameCommon.Data.ShopProductType.RuneFInvincible:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.RuneFInvincible, writer);
				break;
			case global::GameCommon.Data.ShopProductType.RuneGErasor:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.RuneGErasor, writer);
				break;
			case global::GameCommon.Data.ShopProductType.StagePass:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.StagePass, writer);
				break;
			case global::GameCommon.Data.ShopProductType.StagePassGift:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.StagePassGift, writer);
				break;
			case global::GameCommon.Data.ShopProductType.Item:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.Item, writer);
				break;
			case global::GameCommon.Data.ShopProductType.Equip:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.Equip, writer);
				break;
			case global::GameCommon.Data.ShopProductType.StageTicket:
				global::ProtoBuf.ProtoWriter.WriteInt32((int)global::GameCommon.Data.ShopProductType.StageTicket, writer);
				break;
			// An undefined value, such as a cast from an unlisted integer, is rejected after the
			// tag 1 header has been written.
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(writer, value);
				break;
		}
	}
}
