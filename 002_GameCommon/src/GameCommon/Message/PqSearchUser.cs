/*
 * Searches users by a name string. The reply has the same shape as the recommendation reply: a
 * digest list and a separate list of user ids.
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
	#region 친구 검색

	[ProtoContract]
	[TypeAlias]
	public class PqSearchUser : MessageBase
	{
		[ProtoMember(1)]
		public string Name;
	}

    [ProtoContract]
    [TypeAlias]
    public class PrSearchUser : MessageBase
    {
        [ProtoMember(1)]
		public List<UserDigestData> ResultUserList;
        [ProtoMember(2)]
		public List<int/*userId*/> FullGroupUserList;
    }

	#endregion 친구 검색
}
