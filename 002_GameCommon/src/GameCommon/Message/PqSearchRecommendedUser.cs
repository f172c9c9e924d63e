/*
 * Holds a recommendation request with no fields, its reply with a user digest list and a list of
 * user ids, and a reply that lists characters by id and level.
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
	#region 친구 추천

	[ProtoContract]
	[TypeAlias]
	public class PqSearchRecommendedUser : MessageBase
	{
	}

    [ProtoContract]
    [TypeAlias]
    public class PrSearchRecommendedUser : MessageBase
    {
		[ProtoMember(1)]
		public List<UserDigestData> ResultUserList;
		[ProtoMember(2)]
		public List<int/*userId*/> FullGroupUserList;
    }

    #endregion 친구 추천

	#region 친구 보강 필요 고레벨 멤버 추천
	[ProtoContract]
    [TypeAlias]
    public class PrGetRecommendedUserList : MessageBase
    {
		/// <summary>
		/// Nested contract; Level is a short, so its values must fit in 16 bits.
		/// </summary>
		[ProtoContract]
		public class Character
		{
			[ProtoMember(1)]
			public int CharacterId;
			[ProtoMember(2)]
			public short Level;
		}

		[ProtoMember(1)]
		public List<Character> Characters;
	}
	#endregion
}
