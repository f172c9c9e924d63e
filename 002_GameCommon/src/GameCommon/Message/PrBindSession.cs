/*
 * Reply under alias 22 to session binding, listing DynDataDigest entries for dynamic data.
 */
using System.Collections.Generic;
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(22)]
	public class PrBindSession : MessageBase
	{
		[ProtoMember(1)] public List<DynDataDigest> DynDataDigests;
	}
}
