/*
 * Developer message that describes a post for one user: the goods to attach, plus a comment given
 * as free text, as a type and as a numeric value.
 */
namespace GameCommon.Message
{
	#region MessageClasses

	[ProtoBuf.ProtoContract]
	[TypeAlias.TypeAlias]
	public class PqDevSendPost : Core.Message.MessageBase
	{
		[ProtoBuf.ProtoMember(1)]
		public int Uid;
		[ProtoBuf.ProtoMember(2)]
		public GameCommon.Data.Goods Goods;
		[ProtoBuf.ProtoMember(3)]
		public string Comment;
		[ProtoBuf.ProtoMember(4)]
		public GameCommon.Model.PostCommentType CommentType;
		[ProtoBuf.ProtoMember(5)]
		public int CommentValue;
	}

	#endregion
}
