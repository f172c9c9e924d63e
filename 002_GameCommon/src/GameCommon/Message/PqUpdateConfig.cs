/*
 * Request carrying a UserConfigFlag value from GameCommon.Model as its only field.
 */
using Core.Message;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqUpdateConfig : MessageBase
	{
		[ProtoMember(1)] public UserConfigFlag UserConfigFlag;
	}
}
