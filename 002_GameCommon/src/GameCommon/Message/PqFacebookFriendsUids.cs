/*
 * Sends a list of string auth ids and gets back a list of integer uids. Under protobuf-net an
 * empty list is not written, so either side may read null instead of an empty list.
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
	public class PqFacebookFriendsUids : MessageBase
	{
		[ProtoMember(1)]
		public List<string> AuthIds;
	}
	#endregion Request Messages

	#region Reaponse Messages
	[ProtoContract]
	[TypeAlias]
	public class PrFacebookFriendsUids : MessageBase
	{
		[ProtoMember(1)]
		public List<int> Uids;
	}
	#endregion Reaponse Messages
}
