/*
 * Messages for fetching a dynamic data block by DynDataId: the request, a reply with the id, an
 * int hash and raw bytes, and an update notice carrying only the id.
 */
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqGetDynData : MessageBase
	{
		[ProtoMember(1)] public DynDataId DataId;
	}

	[ProtoContract, TypeAlias]
	public class PrGetDynData : MessageBase
	{
		[ProtoMember(1)] public DynDataId DataId;
		[ProtoMember(2)] public int Hash;
		[ProtoMember(3)] public byte[] Data;
	}

	[ProtoContract, TypeAlias]
	public class PcNoticeDynDataUpdate : MessageBase
	{
		[ProtoMember(1)] public DynDataId DataId;
	}
}
