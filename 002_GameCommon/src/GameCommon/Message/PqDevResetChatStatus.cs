/*
 * Developer message with no fields; its type alone identifies it.
 */
namespace GameCommon.Message
{
	#region MessageClasses

	[ProtoBuf.ProtoContract]
	[TypeAlias.TypeAlias]
	public class PqDevResetChatStatus : Core.Message.MessageBase
	{
	}

	#endregion
}
