/*
 * Device report request under alias 31 with a data hash, OS type, push token, device, hardware and
 * locale details, and an advertising id.
 */
using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias(31)]
	public class PqReportDevice : MessageBase
	{
		[ProtoMember(1)] public int DataHash;
		[ProtoMember(2)] public OsType Os;
		[ProtoMember(3)] public string PushToken;
		[ProtoMember(4)] public string DeviceId;
		[ProtoMember(5)] public string PhoneNumber;
		[ProtoMember(6)] public string Model;
		[ProtoMember(7)] public string SysOs;
		[ProtoMember(8)] public string SysProcessor;
		[ProtoMember(9)] public string SysGraphic;
		[ProtoMember(10)] public string Country;
		[ProtoMember(11)] public string Language;
		/// <summary>
		/// Offset from UTC in minutes, stored as a short; for example UTC+9 is 540 and UTC-5 is
		/// -300.
		/// </summary>
		[ProtoMember(12)] public short UtcOffsetMinute;
		[ProtoMember(13)] public string AdvertisingId;
	}
}
