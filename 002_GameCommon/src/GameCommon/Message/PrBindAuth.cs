/*
 * Reply under alias 28 giving the current uid, the AuthType involved and a ChangeUid.
 */
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(28)]
	public class PrBindAuth : MessageBase
	{
		[ProtoMember(1)] public int CurrentUid;
		[ProtoMember(2)] public AuthType AuthType;
		[ProtoMember(3)] public int ChangeUid;
	}
}
