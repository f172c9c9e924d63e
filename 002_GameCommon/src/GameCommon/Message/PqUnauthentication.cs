/*
 * Request under alias 29 carrying a single AuthType and its token, without a credential map.
 */
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(29)]
	public class PqUnauthentication : MessageBase
	{
		[ProtoMember(1)] public AuthType AuthType;
		[ProtoMember(2)] public string AuthToken;
	}
}
