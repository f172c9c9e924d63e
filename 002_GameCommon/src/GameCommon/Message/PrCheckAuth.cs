/*
 * Reply under alias 24 mapping AuthType keys to int uids, plus DynDataDigest entries for dynamic
 * data.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(24)]
	public class PrCheckAuth : MessageBase
	{
		[ProtoMember(1)] public Dictionary<AuthType, int> UidMap;
		[ProtoMember(2)] public List<DynDataDigest> DynDataDigests;
	}
}
