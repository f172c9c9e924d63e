/*
 * Three single-field requests to buy, raise and set a tank, each identifying the tank only by
 * TankId as field 1.
 */
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqBuyTank : MessageBase
	{
		[ProtoMember(1)] public int TankId;
	}

	[ProtoContract, TypeAlias]
	public class PqRaiseTank : MessageBase
	{
		[ProtoMember(1)] public int TankId;
	}

	[ProtoContract, TypeAlias]
	public class PqSetTank : MessageBase
	{
		[ProtoMember(1)] public int TankId;
	}
}
