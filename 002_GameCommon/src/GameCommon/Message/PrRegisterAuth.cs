/*
 * Reply under alias 26 with a first sign-in bonus Goods per AuthType, the current uid, the
 * AuthType involved and a ChangeUid.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(26)]
	public class PrRegisterAuth : MessageBase
	{
		[ProtoMember(1)] public Dictionary<AuthType, Goods> FirstSignInBonusList;
		[ProtoMember(2)] public int CurrentUid;
		[ProtoMember(3)] public AuthType AuthType;
		[ProtoMember(4)] public int ChangeUid;
	}
}
