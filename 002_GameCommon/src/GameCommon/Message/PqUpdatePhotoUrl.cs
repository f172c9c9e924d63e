/*
 * Request carrying one photo URL string as its only protobuf field.
 */
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqUpdatePhotoUrl : MessageBase
	{
		[ProtoMember(1)] public string PhotoUrl;
	}
}
