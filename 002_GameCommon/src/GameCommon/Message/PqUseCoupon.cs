/*
 * Coupon redemption request with the coupon text plus the sender's AuthType and auth token.
 */
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqUseCoupon : MessageBase
	{
		[ProtoMember(1)] public string CouponText;
		[ProtoMember(2)] public AuthType AuthType;
		[ProtoMember(3)] public string AuthToken;
	}
}
