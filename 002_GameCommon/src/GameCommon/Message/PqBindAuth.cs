/*
 * Protobuf request to bind an account, carrying one credential, a credential map keyed by
 * AuthType, and device and client build details; its explicit alias is 27, while PrBindAuth uses
 * 28.
 */
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(27)]
	public class PqBindAuth : MessageBase
	{
		[ProtoMember(1)] public AuthType AuthType;
		[ProtoMember(2)] public string AuthToken;
		[ProtoMember(3)] public Dictionary<AuthType, string> AuthMap;
		[ProtoMember(4)] public string DeviceModel;
		[ProtoMember(5)] public OsType DeviceOs;
		[ProtoMember(6)] public int ClientBuildNumber;
		[ProtoMember(7)] public string Country;
	}
}
