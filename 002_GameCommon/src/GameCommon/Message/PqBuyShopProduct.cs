/*
 * Shop purchase request with a product id and one integer Parameter.
 */
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqBuyShopProduct : MessageBase
	{
		[ProtoMember(1)] public int ProductId;
		[ProtoMember(2)] public int Parameter;
	}
}
