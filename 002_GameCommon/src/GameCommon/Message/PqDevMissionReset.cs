/*
 * Developer message that carries a single integer key under protobuf tag 1.
 */
namespace GameCommon.Message
{
	#region MessageClasses

	[ProtoBuf.ProtoContract]
	[TypeAlias.TypeAlias]
	public class PqDevMissionReset : Core.Message.MessageBase
	{
		[ProtoBuf.ProtoMember(1)]
		public int TargetKey;
	}

	#endregion
}
