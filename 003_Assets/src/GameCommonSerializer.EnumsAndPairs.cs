/*
 * Converts enums and key/value pairs to and from the protobuf wire format, using protobuf-net's
 * ProtoWriter and ProtoReader. Each enum writer emits field 1 as a varint, and a switch picks the
 * wire number for each member. Each enum reader maps that number back with the reverse switch and
 * throws on any number it does not list. Pair writers emit the key as field 1 and the value as
 * field 2. Pair readers loop over field headers and rebuild the KeyValuePair at the end. Goods
 * values travel as nested length-delimited sub-items, and their content is handled by the Goods
 * overloads of Write and Read.
 */
#pragma warning disable CS0612, CS0618, CS1591, CS3021, IDE1006
public sealed partial class GameCommonSerializer : global::ProtoBuf.Meta.TypeModel
{
	/// <summary>
	/// Reads a varint and maps only the listed codes to ShopProductType members. For example, 201
	/// becomes Continue201, while 121 or 600 reaches the default branch and throws. The first
	/// parameter only selects this overload, and its value is never read.
	/// </summary>
	private static global::GameCommon.Data.ShopProductType Read(global::GameCommon.Data.ShopProductType _, global::ProtoBuf.ProtoReader source)
	{
		// The default branch assigns nothing, so result must start with a value for the method to
		// compile.
		global::GameCommon.Data.ShopProductType result = default(global::GameCommon.Data.ShopProductType);
		int i = source.ReadInt32();
		switch(i)
		{
			case 100:
				result = global::GameCommon.Data.ShopProductType.Bomb100;
				break;
			case 120:
				result = global::GameCommon.Data.ShopProductType.Bomb120;
				break;
			case 200:
				result = global::GameCommon.Data.ShopProductType.Continue200;
				break;
			case 201:
				result = global::GameCommon.Data.ShopProductType.Continue201;
				break;
			case 202:
				result = global::GameCommon.Data.ShopProductType.Continue202;
				break;
			case 300:
				result = global::GameCommon.Data.ShopProductType.DistanceUp;
				break;
			case 301:
				result = global::GameCommon.Data.ShopProductType.DistanceUp2;
				break;
			case 400:
				result = global::GameCommon.Data.ShopProductType.LifeBuy;
				break;
			case 401:
				result = global::GameCommon.Data.ShopProductType.Appstore401;
				break;
			case 402:
				result = global::GameCommon.Data.ShopProductType.Appstore402;
				break;
			case 403:
				result = global::GameCommon.Data.ShopProductType.Appstore403;
				break;
			case 404:
				result = global::GameCommon.Data.ShopProductType.Appstore404;
				break;
			case 405:
				result = global::GameCommon.Data.ShopProductType.Appstore405;
				break;
			case 406:
				result = global::GameCommon.Data.ShopProductType.Appstore406;
				break;
			case 407:
				result = global::GameCommon.Data.ShopProductType.Appstore407;
				break;
			case 500:
				result = global::GameCommon.Data.ShopProductType.TicketBuy500;
				break;
			case 501:
				result = global::GameCommon.Data.ShopProductType.TicketBuy501;
				break;
			case 602:
				result = global::GameCommon.Data.ShopProductType.HeldEmblem602;
				break;
			case 603:
				result = global::GameCommon.Data.ShopProductType.HeldEmblem603;
				break;
			case 700:
				result = global::GameCommon.Data.ShopProductType.CharaGacha;
				break;
			default:
				// An unlisted number raises an enum exception instead of quietly returning the
				// default member.
				source.ThrowEnumException(typeof(global::GameCommon.Data.ShopProductType), i);
				break;
		}
		return result;
	}

	/// <summary>
	/// The wire number comes from this switch rather than from a cast, so each member is written as
	/// its listed number. For example, ja_JP is written as 1041 and none as 0. The Read overload
	/// below must use the same table, or values will not round-trip.
	/// </summary>
	private static void Write(global::Core.Utility.LocaleCode obj, global::ProtoBuf.ProtoWriter dest)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch(obj)
		{
			case global::Core.Utility.LocaleCode.none:
				global::ProtoBuf.ProtoWriter.WriteInt32(0, dest);
				break;
			case global::Core.Utility.LocaleCode.en_US:
				global::ProtoBuf.ProtoWriter.WriteInt32(1033, dest);
				break;
			case global::Core.Utility.LocaleCode.ko_KR:
				global::ProtoBuf.ProtoWriter.WriteInt32(1042, dest);
				break;
			case global::Core.Utility.LocaleCode.ja_JP:
				global::ProtoBuf.ProtoWriter.WriteInt32(1041, dest);
				break;
			case global::Core.Utility.LocaleCode.zh_Hans_CN:
				global::ProtoBuf.ProtoWriter.WriteInt32(2052, dest);
				break;
			case global::Core.Utility.LocaleCode.zh_Hant_TW:
				global::ProtoBuf.ProtoWriter.WriteInt32(1028, dest);
				break;
			case global::Core.Utility.LocaleCode.de_DE:
				global::ProtoBuf.ProtoWriter.WriteInt32(1031, dest);
				break;
			case global::Core.Utility.LocaleCode.fr_FR:
				global::ProtoBuf.ProtoWriter.WriteInt32(1036, dest);
				break;
			case global::Core.Utility.LocaleCode.es_ES:
				global::ProtoBuf.ProtoWriter.WriteInt32(1034, dest);
				break;
			case global::Core.Utility.LocaleCode.ru_RU:
				global::ProtoBuf.ProtoWriter.WriteInt32(1049, dest);
				break;
			case global::Core.Utility.LocaleCode.th_TH:
				global::ProtoBuf.ProtoWriter.WriteInt32(1054, dest);
				break;
			default:
				// Any LocaleCode value that no case lists, such as an out-of-range cast, throws
				// here before a number is written.
				global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, (object)obj);
				break;
		}
	}

	/// <summary>
	/// Reverses the Write table. For example, 2052 is read back as zh_Hans_CN and 0 as none. Any
	/// other number, such as 1040, throws instead of mapping to none.
	/// </summary>
	private static global::Core.Utility.LocaleCode Read(global::Core.Utility.LocaleCode _, global::ProtoBuf.ProtoReader source)
	{
		global::Core.Utility.LocaleCode result = default(global::Core.Utility.LocaleCode);
		int i = source.ReadInt32();
		switch(i)
		{
			case 0:
				result = global::Core.Utility.LocaleCode.none;
				break;
			case 1033:
				result = global::Core.Utility.LocaleCode.en_US;
				break;
			case 1042:
				result = global::Core.Utility.LocaleCode.ko_KR;
				break;
			case 1041:
				result = global::Core.Utility.LocaleCode.ja_JP;
				break;
			case 2052:
				result = global::Core.Utility.LocaleCode.zh_Hans_CN;
				break;
			case 1028:
				result = global::Core.Utility.LocaleCode.zh_Hant_TW;
				break;
			case 1031:
				result = global::Core.Utility.LocaleCode.de_DE;
				break;
			case 1036:
				result = global::Core.Utility.LocaleCode.fr_FR;
				break;
			case 1034:
				result = global::Core.Utility.LocaleCode.es_ES;
				break;
			case 1049:
				result = global::Core.Utility.LocaleCode.ru_RU;
				break;
			case 1054:
				result = global::Core.Utility.LocaleCode.th_TH;
				break;
			default:
				source.ThrowEnumException(typeof(global::Core.Utility.LocaleCode), i);
				break;
		}
		return result;
	}

	/// <summary>
	/// Unlike the other enums here, UserTutorial is written by a plain cast to int with no switch.
	/// Every value, even one that names no member, is written without a check.
	/// </summary>
	private static void Write(global::GameCommon.Model.UserTutorial obj, global::ProtoBuf.ProtoWriter dest)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32((int)obj, dest);
	}

	/// <summary>
	/// The read is just as unchecked: any int on the wire is cast straight to UserTutorial and
	/// returned, so a written value comes back unchanged.
	/// </summary>
	private static global::GameCommon.Model.UserTutorial Read(global::GameCommon.Model.UserTutorial _, global::ProtoBuf.ProtoReader source)
	{
		global::GameCommon.Model.UserTutorial result = default(global::GameCommon.Model.UserTutorial);
		result = (global::GameCommon.Model.UserTutorial)source.ReadInt32();
		return result;
	}

	/// <summary>
	/// The four CoplayType members map to the wire numbers 0 to 3 in the order listed: BothLevelUp
	/// is 0 and TryCount is 3.
	/// </summary>
	private static void Write(global::GameCommon.Data.CoplayType obj, global::ProtoBuf.ProtoWriter dest)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch(obj)
		{
			case global::GameCommon.Data.CoplayType.BothLevelUp:
				global::ProtoBuf.ProtoWriter.WriteInt32(0, dest);
				break;
			case global::GameCommon.Data.CoplayType.JobChange:
				global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
				break;
			case global::GameCommon.Data.CoplayType.Maximum:
				global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
				break;
			case global::GameCommon.Data.CoplayType.TryCount:
				global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, (object)obj);
				break;
		}
	}

	/// <summary>
	/// Reverses the CoplayType table. Numbers outside 0 to 3, such as 4 or -1, throw.
	/// </summary>
	private static global::GameCommon.Data.CoplayType Read(global::GameCommon.Data.CoplayType _, global::ProtoBuf.ProtoReader source)
	{
		global::GameCommon.Data.CoplayType result = default(global::GameCommon.Data.CoplayType);
		int i = source.ReadInt32();
		switch(i)
		{
			case 0:
				result = global::GameCommon.Data.CoplayType.BothLevelUp;
				break;
			case 1:
				result = global::GameCommon.Data.CoplayType.JobChange;
				break;
			case 2:
				result = global::GameCommon.Data.CoplayType.Maximum;
				break;
			case 3:
				result = global::GameCommon.Data.CoplayType.TryCount;
				break;
			default:
				source.ThrowEnumException(typeof(global::GameCommon.Data.CoplayType), i);
				break;
		}
		return result;
	}

	/// <summary>
	/// Writes the pair as two varint fields: the AuthType key as field 1, then the int value as
	/// field 2. The key goes through the same explicit table used by the Read overload.
	/// </summary>
	private static void Write(global::System.Collections.Generic.KeyValuePair<global::GameCommon.Data.AuthType, int> obj, global::ProtoBuf.ProtoWriter dest)
	{
		global::GameCommon.Data.AuthType key = obj.Key;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		// The wire numbers run 1 to 5, then 7 and 8, with no member written as 6 or 0. For
		// example, CBT is written as 7.
		switch(key)
		{
			case global::GameCommon.Data.AuthType.Facebook:
				global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
				break;
			case global::GameCommon.Data.AuthType.Twitter:
				global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
				break;
			case global::GameCommon.Data.AuthType.Google:
				global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
				break;
			case global::GameCommon.Data.AuthType.AppleID:
				global::ProtoBuf.ProtoWriter.WriteInt32(4, dest);
				break;
			case global::GameCommon.Data.AuthType.Arai:
				global::ProtoBuf.ProtoWriter.WriteInt32(5, dest);
				break;
			case global::GameCommon.Data.AuthType.CBT:
				global::ProtoBuf.ProtoWriter.WriteInt32(7, dest);
				break;
			case global::GameCommon.Data.AuthType.Nintendo:
				global::ProtoBuf.ProtoWriter.WriteInt32(8, dest);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, (object)key);
				break;
		}
		// The value is written as it is, so a negative int is still encoded as a varint under
		// field 2.
		int value = obj.Value;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32(value, dest);
	}

	/// <summary>
	/// Reads a pair by looping over field headers instead of expecting a fixed order, so field 2
	/// may come before field 1. The key and value start from the incoming obj. For example, a
	/// stream holding only field 2 = 5, read into (Google, 0), yields (Google, 5).
	/// </summary>
	private static global::System.Collections.Generic.KeyValuePair<global::GameCommon.Data.AuthType, int> Read(global::System.Collections.Generic.KeyValuePair<global::GameCommon.Data.AuthType, int> obj, global::ProtoBuf.ProtoReader source)
	{
		global::GameCommon.Data.AuthType key = default(global::GameCommon.Data.AuthType);
		key = obj.Key;
		int value = default(int);
		value = obj.Value;
		int num;
		// ReadFieldHeader returns 0 at the end of the current sub-item or stream, which ends the
		// loop. If a field number repeats, the last value read wins.
		while((num = source.ReadFieldHeader()) > 0)
		{
			switch(num)
			{
				case 1:
					int i = source.ReadInt32();
					switch(i)
					{
						case 1:
							key = global::GameCommon.Data.AuthType.Facebook;
							break;
						case 2:
							key = global::GameCommon.Data.AuthType.Twitter;
							break;
						case 3:
							key = global::GameCommon.Data.AuthType.Google;
							break;
						case 4:
							key = global::GameCommon.Data.AuthType.AppleID;
							break;
						case 5:
							key = global::GameCommon.Data.AuthType.Arai;
							break;
						case 7:
							key = global::GameCommon.Data.AuthType.CBT;
							break;
						case 8:
							key = global::GameCommon.Data.AuthType.Nintendo;
							break;
						default:
							// A 6 or a 0 in field 1 lands here and throws, because the write table
							// never produces those numbers.
							source.ThrowEnumException(typeof(global::GameCommon.Data.AuthType), i);
							break;
					}
					break;
				case 2:
					value = source.ReadInt32();
					break;
				default:
					// Any field other than 1 or 2 is skipped, so extra data in the message does
					// not stop the pair from being read.
					source.SkipField();
					break;
			}
		}
		// KeyValuePair cannot be changed after it is built, so a new pair is made from the
		// collected key and value and returned.
		obj = new global::System.Collections.Generic.KeyValuePair<global::GameCommon.Data.AuthType, int>(key, value);
		return obj;
	}

	/// <summary>
	/// The ten EndlessLeagueType members map to 0 to 9 in the order listed. For example, Send6 is
	/// 6, Count is 7 and Maximum is 9.
	/// </summary>
	private static void Write(global::GameCommon.Data.EndlessLeagueType obj, global::ProtoBuf.ProtoWriter dest)
	{
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch(obj)
		{
			case global::GameCommon.Data.EndlessLeagueType.Send0:
				global::ProtoBuf.ProtoWriter.WriteInt32(0, dest);
				break;
			case global::GameCommon.Data.EndlessLeagueType.Send1:
				global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
				break;
			case global::GameCommon.Data.EndlessLeagueType.Send2:
				global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
				break;
			case global::GameCommon.Data.EndlessLeagueType.Send3:
				global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
				break;
			case global::GameCommon.Data.EndlessLeagueType.Send4:
				global::ProtoBuf.ProtoWriter.WriteInt32(4, dest);
				break;
			case global::GameCommon.Data.EndlessLeagueType.Send5:
				global::ProtoBuf.ProtoWriter.WriteInt32(5, dest);
				break;
			case global::GameCommon.Data.EndlessLeagueType.Send6:
				global::ProtoBuf.ProtoWriter.WriteInt32(6, dest);
				break;
			case global::GameCommon.Data.EndlessLeagueType.Count:
				global::ProtoBuf.ProtoWriter.WriteInt32(7, dest);
				break;
			case global::GameCommon.Data.EndlessLeagueType.Minimum:
				global::ProtoBuf.ProtoWriter.WriteInt32(8, dest);
				break;
			case global::GameCommon.Data.EndlessLeagueType.Maximum:
				global::ProtoBuf.ProtoWriter.WriteInt32(9, dest);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, (object)obj);
				break;
		}
	}

	/// <summary>
	/// Reverses the EndlessLeagueType table. Numbers from 0 to 9 map back to their members, and 10
	/// or any negative number throws.
	/// </summary>
	private static global::GameCommon.Data.EndlessLeagueType Read(global::GameCommon.Data.EndlessLeagueType _, global::ProtoBuf.ProtoReader source)
	{
		global::GameCommon.Data.EndlessLeagueType result = default(global::GameCommon.Data.EndlessLeagueType);
		int i = source.ReadInt32();
		switch(i)
		{
			case 0:
				result = global::GameCommon.Data.EndlessLeagueType.Send0;
				break;
			case 1:
				result = global::GameCommon.Data.EndlessLeagueType.Send1;
				break;
			case 2:
				result = global::GameCommon.Data.EndlessLeagueType.Send2;
				break;
			case 3:
				result = global::GameCommon.Data.EndlessLeagueType.Send3;
				break;
			case 4:
				result = global::GameCommon.Data.EndlessLeagueType.Send4;
				break;
			case 5:
				result = global::GameCommon.Data.EndlessLeagueType.Send5;
				break;
			case 6:
				result = global::GameCommon.Data.EndlessLeagueType.Send6;
				break;
			case 7:
				result = global::GameCommon.Data.EndlessLeagueType.Count;
				break;
			case 8:
				result = global::GameCommon.Data.EndlessLeagueType.Minimum;
				break;
			case 9:
				result = global::GameCommon.Data.EndlessLeagueType.Maximum;
				break;
			default:
				source.ThrowEnumException(typeof(global::GameCommon.Data.EndlessLeagueType), i);
				break;
		}
		return result;
	}

	/// <summary>
	/// Same key table as the AuthType-to-int pair. The Goods value, however, is written as a nested
	/// message instead of a varint.
	/// </summary>
	private static void Write(global::System.Collections.Generic.KeyValuePair<global::GameCommon.Data.AuthType, global::GameCommon.Data.Goods> obj, global::ProtoBuf.ProtoWriter dest)
	{
		global::GameCommon.Data.AuthType key = obj.Key;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		switch(key)
		{
			case global::GameCommon.Data.AuthType.Facebook:
				global::ProtoBuf.ProtoWriter.WriteInt32(1, dest);
				break;
			case global::GameCommon.Data.AuthType.Twitter:
				global::ProtoBuf.ProtoWriter.WriteInt32(2, dest);
				break;
			case global::GameCommon.Data.AuthType.Google:
				global::ProtoBuf.ProtoWriter.WriteInt32(3, dest);
				break;
			case global::GameCommon.Data.AuthType.AppleID:
				global::ProtoBuf.ProtoWriter.WriteInt32(4, dest);
				break;
			case global::GameCommon.Data.AuthType.Arai:
				global::ProtoBuf.ProtoWriter.WriteInt32(5, dest);
				break;
			case global::GameCommon.Data.AuthType.CBT:
				global::ProtoBuf.ProtoWriter.WriteInt32(7, dest);
				break;
			case global::GameCommon.Data.AuthType.Nintendo:
				global::ProtoBuf.ProtoWriter.WriteInt32(8, dest);
				break;
			default:
				global::ProtoBuf.ProtoWriter.ThrowEnumException(dest, (object)key);
				break;
		}
		global::GameCommon.Data.Goods value = obj.Value;
		// WireType.String marks field 2 as length-delimited. StartSubItem opens the nested region
		// and returns a token, and EndSubItem must receive that same token after the Goods fields
		// are written so the region is closed.
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
		global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(null, dest);
		Write(value, dest);
		global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
	}

	/// <summary>
	/// Same header loop and key table as the AuthType-to-int reader. Field 2 here is read as a
	/// nested Goods message.
	/// </summary>
	private static global::System.Collections.Generic.KeyValuePair<global::GameCommon.Data.AuthType, global::GameCommon.Data.Goods> Read(global::System.Collections.Generic.KeyValuePair<global::GameCommon.Data.AuthType, global::GameCommon.Data.Goods> obj, global::ProtoBuf.ProtoReader source)
	{
		global::GameCommon.Data.AuthType key = default(global::GameCommon.Data.AuthType);
		key = obj.Key;
		global::GameCommon.Data.Goods value = default(global::GameCommon.Data.Goods);
		value = obj.Value;
		int num;
		while((num = source.ReadFieldHeader()) > 0)
		{
			switch(num)
			{
				case 1:
					int i = source.ReadInt32();
					switch(i)
					{
						case 1:
							key = global::GameCommon.Data.AuthType.Facebook;
							break;
						case 2:
							key = global::GameCommon.Data.AuthType.Twitter;
							break;
						case 3:
							key = global::GameCommon.Data.AuthType.Google;
							break;
						case 4:
							key = global::GameCommon.Data.AuthType.AppleID;
							break;
						case 5:
							key = global::GameCommon.Data.AuthType.Arai;
							break;
						case 7:
							key = global::GameCommon.Data.AuthType.CBT;
							break;
						case 8:
							key = global::GameCommon.Data.AuthType.Nintendo;
							break;
						default:
							source.ThrowEnumException(typeof(global::GameCommon.Data.AuthType), i);
							break;
					}
					break;
				case 2:
					// The current value is passed into the Goods reader, so fields the sub-message
					// leaves out keep what obj.Value already held. StartSubItem and EndSubItem
					// limit that reader to the length-delimited region, and EndSubItem must get
					// the token returned by StartSubItem.
					global::GameCommon.Data.Goods goods = value;
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
					value = Read(goods, source);
					global::ProtoBuf.ProtoReader.EndSubItem(token, source);
					break;
				default:
					source.SkipField();
					break;
			}
		}
		obj = new global::System.Collections.Generic.KeyValuePair<global::GameCommon.Data.AuthType, global::GameCommon.Data.Goods>(key, value);
		return obj;
	}

	/// <summary>
	/// Both key and value are plain ints, so both are written as varints without any mapping: the
	/// pair (3, 40) becomes field 1 = 3, then field 2 = 40.
	/// </summary>
	private static void Write(global::System.Collections.Generic.KeyValuePair<int, int> obj, global::ProtoBuf.ProtoWriter dest)
	{
		int key = obj.Key;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32(key, dest);
		int value = obj.Value;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32(value, dest);
	}

	/// <summary>
	/// Fields missing from the stream keep the incoming pair's parts. For example, reading only
	/// field 1 = 9 into (0, 12) yields (9, 12). Unknown fields are skipped.
	/// </summary>
	private static global::System.Collections.Generic.KeyValuePair<int, int> Read(global::System.Collections.Generic.KeyValuePair<int, int> obj, global::ProtoBuf.ProtoReader source)
	{
		int key = default(int);
		key = obj.Key;
		int value = default(int);
		value = obj.Value;
		int num;
		while((num = source.ReadFieldHeader()) > 0)
		{
			switch(num)
			{
				case 1:
					key = source.ReadInt32();
					break;
				case 2:
					value = source.ReadInt32();
					break;
				default:
					source.SkipField();
					break;
			}
		}
		obj = new global::System.Collections.Generic.KeyValuePair<int, int>(key, value);
		return obj;
	}

	/// <summary>
	/// The int key is written as a varint in field 1. The Goods value follows as a length-delimited
	/// field 2, opened and closed with the token from StartSubItem.
	/// </summary>
	private static void Write(global::System.Collections.Generic.KeyValuePair<int, global::GameCommon.Data.Goods> obj, global::ProtoBuf.ProtoWriter dest)
	{
		int key = obj.Key;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(1, global::ProtoBuf.WireType.Variant, dest);
		global::ProtoBuf.ProtoWriter.WriteInt32(key, dest);
		global::GameCommon.Data.Goods value = obj.Value;
		global::ProtoBuf.ProtoWriter.WriteFieldHeader(2, global::ProtoBuf.WireType.String, dest);
		global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoWriter.StartSubItem(null, dest);
		Write(value, dest);
		global::ProtoBuf.ProtoWriter.EndSubItem(token, dest);
	}

	/// <summary>
	/// Reads the int-keyed Goods pair by the same loop. The key is taken as a plain int, and the
	/// Goods value is merged from a nested sub-item.
	/// </summary>
	private static global::System.Collections.Generic.KeyValuePair<int, global::GameCommon.Data.Goods> Read(global::System.Collections.Generic.KeyValuePair<int, global::GameCommon.Data.Goods> obj, global::ProtoBuf.ProtoReader source)
	{
		int key = default(int);
		key = obj.Key;
		global::GameCommon.Data.Goods value = default(global::GameCommon.Data.Goods);
		value = obj.Value;
		int num;
		while((num = source.ReadFieldHeader()) > 0)
		{
			switch(num)
			{
				case 1:
					key = source.ReadInt32();
					break;
				case 2:
					// The Goods reader starts from the existing value, so a sub-message that
					// repeats field 2 updates the same Goods instead of starting from an empty
					// one.
					global::GameCommon.Data.Goods goods = value;
					global::ProtoBuf.SubItemToken token = global::ProtoBuf.ProtoReader.StartSubItem(source);
					value = Read(goods, source);
					global::ProtoBuf.ProtoReader.EndSubItem(token, source);
					break;
				default:
					source.SkipField();
					break;
			}
		}
		obj = new global::System.Collections.Generic.KeyValuePair<int, global::GameCommon.Data.Goods>(key, value);
		return obj;
	}
}
#pragma warning restore CS0612, CS0618, CS1591, CS3021, IDE1006
