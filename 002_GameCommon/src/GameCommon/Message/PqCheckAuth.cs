/*
 * Auth check request under explicit alias 23, carrying a credential string per AuthType.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(23)]
	public class PqCheckAuth : MessageBase
	{
		[ProtoMember(1)] public Dictionary<AuthType, string> AuthMap;
	}
}
