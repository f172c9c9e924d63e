/*
 * Request carrying a single LocaleCode from Core.Utility as field 1.
 */
using Core.Message;
using Core.Utility;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
	[ProtoContract, TypeAlias]
	public class PqUpdateLocale : MessageBase
	{
		[ProtoMember(1)] public LocaleCode Locale;
	}
}
