/*
 * An empty request whose reply lists UserDigestData entries; with protobuf-net an empty list comes
 * back as null, so readers should handle both.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using GameCommon.Model;
using Newtonsoft.Json;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	#region Request Messages

	[ProtoContract]
	[TypeAlias]
	public class PqSearchRecommendedAdventurer : MessageBase
	{
	}
	#endregion Request Messages

	#region Reaponse Messages
	[ProtoContract]
	[TypeAlias]
	public class PrSearchRecommendedAdventurer : MessageBase
	{
		[ProtoMember(1)]
		public List<UserDigestData> AdventurerList;
	}
	#endregion
}
