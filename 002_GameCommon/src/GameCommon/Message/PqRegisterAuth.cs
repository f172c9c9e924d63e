/*
 * Register-auth request under alias 25, carrying one AuthType with its token plus a credential map
 * keyed by AuthType.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(25)]
	public class PqRegisterAuth : MessageBase
	{
		[ProtoMember(1)] public AuthType AuthType;
		[ProtoMember(2)] public string AuthToken;
		[ProtoMember(3)] public Dictionary<AuthType, string> AuthMap;
	}
}
