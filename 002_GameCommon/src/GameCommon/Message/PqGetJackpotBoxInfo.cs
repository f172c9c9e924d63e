/*
 * Query for jackpot box state filtered by ShopProductType; the reply lists JackpotBoxInfo entries
 * giving display order, box id and remaining count.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqGetJackpotBoxInfo : MessageBase
	{
		[ProtoMember(1)] public ShopProductType ShopProductType;
	}

	/// <summary>
	/// Has ProtoContract but no TypeAlias and does not derive from MessageBase, so here it serves
	/// as a nested list element of PrGetJackpotBoxInfo.
	/// </summary>
	[ProtoContract]
	public class JackpotBoxInfo
	{
		[ProtoMember(1)] public int DisplayOrder;
		[ProtoMember(2)] public int JackpotBoxId;
		[ProtoMember(3)] public int RemainingCount;
	}

	[ProtoContract, TypeAlias]
	public class PrGetJackpotBoxInfo : MessageBase
	{
		[ProtoMember(1)] public List<JackpotBoxInfo> JackpotBoxInfos;
	}
}
