/*
 * Request with no fields; sending the type alone asks for the ruby maker result.
 */
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqTakeRubyMakerResult : MessageBase
	{
	}
}
