/*
 * Developer message with one short rank, so its value must fit in -32768 to 32767.
 */
namespace GameCommon.Message
{
	#region MessageClasses

	[ProtoBuf.ProtoContract]
	[TypeAlias.TypeAlias]
	public class PqDevMissionReplaceAll : Core.Message.MessageBase
	{
		[ProtoBuf.ProtoMember(1)]
		public short TargetRank;
	}

	#endregion
}
