/*
 * Protobuf messages for the developer tools. They grant characters with a chosen level, power
 * level and transcendence, delete items, run a gacha product a given number of times, and add
 * stamina, fame, gold, ruby or medals. They also complete the tutorial, add a post, delete the
 * user and upload a serialized user-context change. Several requests and responses have no fields,
 * so the message type alone is the whole request.
 */
using System.Collections.Generic;
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
    // Developer-mode requests: the server grants or removes things without the game rules.
    [ProtoContract, TypeAlias]
    public class PqDevGainItem : MessageBase
    {
        /// <summary>
        /// Item describes one character to grant. It is a ProtoContract without TypeAlias, so it is
        /// serialized as part of Items rather than as a message of its own.
        /// </summary>
        [ProtoContract]
        public class Item
        {
            [ProtoMember(1)] public int CharacterId;
            [ProtoMember(2)] public short Level;
            [ProtoMember(3)] public short PowerLevel;
            [ProtoMember(4)] public byte Transcendence;
        }

        [ProtoMember(1)] public List<Item> Items;
    }

    [ProtoContract, TypeAlias]
    public class PrDevGainItem : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PqDevDeleteItem : MessageBase
    {
        [ProtoMember(1)] public List<int> ItemIds;
    }

    [ProtoContract, TypeAlias]
    public class PqDevGacha : MessageBase
    {
        [ProtoMember(1)] public int ProductId;
        [ProtoMember(2)] public int Count;
    }

    [ProtoContract, TypeAlias]
    public class PrDevGacha : MessageBase
    {
        [ProtoMember(1)] public List<int> CharacterIds;
    }

    /// <summary>
    /// Amount is a signed int, and the message does not limit it to positive values; the same holds
    /// for the fame, gold, ruby and medal requests below.
    /// </summary>
    [ProtoContract, TypeAlias]
    public class PqDevGainStamina : MessageBase
    {
        [ProtoMember(1)] public int Amount;
    }

    [ProtoContract, TypeAlias]
    public class PqDevGainFame : MessageBase
    {
        [ProtoMember(1)] public int Amount;
    }

    [ProtoContract, TypeAlias]
    public class PqDevGainGold : MessageBase
    {
        [ProtoMember(1)] public int Amount;
    }

    [ProtoContract, TypeAlias]
    public class PqDevGainRuby : MessageBase
    {
        [ProtoMember(1)] public int Amount;
    }

    [ProtoContract, TypeAlias]
    public class PqDevGainMedal : MessageBase
    {
        [ProtoMember(1)] public int Amount;
    }

    [ProtoContract, TypeAlias]
    public class PqDevSetTutorialComplete : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PqDevAddPost : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrDevAddPost : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PqDevDeleteUser : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PqDevUploadUserChange : MessageBase
    {
        /// <summary>
        /// UserContextChange carries serialized bytes of a user-context change, the same form as
        /// PcUserContextChange's field.
        /// </summary>
        [ProtoMember(1)] public byte[] UserContextChange;
    }
}
