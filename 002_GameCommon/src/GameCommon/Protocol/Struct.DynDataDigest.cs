/*
 * Protobuf-serialized pair of a dynamic data id and its int hash.
 */
using GameCommon.Data;
using ProtoBuf;

namespace GameCommon.Message
{
    [ProtoContract]
    public struct DynDataDigest
    {
        [ProtoMember(1)]
        public DynDataId DataId;

        [ProtoMember(2)]
        public int Hash;
    }
}
