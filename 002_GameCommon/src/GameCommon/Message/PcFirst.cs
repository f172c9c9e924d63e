using Core.Message;
using GameCommon.Data;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
    // First push of a session, sent before any other.
    [ProtoContract, TypeAlias]
    public class PcFirst : MessageBase
    {
    }

    // Keep-alive echo of an idle connection.
    [ProtoContract, TypeAlias]
    public class PcIdleEcho : MessageBase
    {
    }

    // The client reports a detected hack to the server.
    [ProtoContract, TypeAlias]
    public class PcReportBadAction : MessageBase
    {
        [ProtoMember(1)] public BadActionType BadActionType;
        [ProtoMember(2)] public int Code;
        [ProtoMember(3)] public string Info;
    }
}
