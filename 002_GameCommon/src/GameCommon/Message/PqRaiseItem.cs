/*
 * Protobuf messages for working on owned items: raising, evolving, awakening and transcending a
 * target item with material items, selling items, setting an item flag, and crafting a character
 * from soul stones. Each growth request names one target by TargetItemId and its materials by
 * MaterialItemIds. The responses report the outcome of each action, such as the luck bonus of a
 * raise, the awakening id, the gained experience, or the gold and medals of a sale.
 */
using System.Collections.Generic;
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
    [ProtoContract, TypeAlias]
    public class PqRaiseItem : MessageBase
    {
        [ProtoMember(1)] public int TargetItemId;
        [ProtoMember(2)] public List<int> MaterialItemIds;
    }

    [ProtoContract, TypeAlias]
    public class PrRaiseItem : MessageBase
    {
        [ProtoMember(1)] public float LuckBonus;
    }

    [ProtoContract, TypeAlias]
    public class PqEvolveItem : MessageBase
    {
        [ProtoMember(1)] public int TargetItemId;
        [ProtoMember(2)] public List<int> MaterialItemIds;
    }

    [ProtoContract, TypeAlias]
    public class PqAwakenItem : MessageBase
    {
        [ProtoMember(1)] public int TargetItemId;
        [ProtoMember(2)] public List<int> MaterialItemIds;
        /// <summary>
        /// SlotId is sent alongside the target and materials, and the response reports the
        /// resulting AwakeningId.
        /// </summary>
        [ProtoMember(3)] public int SlotId;
    }

    [ProtoContract, TypeAlias]
    public class PrAwakenItem : MessageBase
    {
        [ProtoMember(1)] public int AwakeningId;
    }

    [ProtoContract, TypeAlias]
    public class PqTranscendItem : MessageBase
    {
        [ProtoMember(1)] public int TargetItemId;
        [ProtoMember(2)] public List<int> MaterialItemIds;
    }

    [ProtoContract, TypeAlias]
    public class PrTranscendItem : MessageBase
    {
        [ProtoMember(1)] public int GainedExp;
    }

    [ProtoContract, TypeAlias]
    public class PqSellItem : MessageBase
    {
        [ProtoMember(1)] public List<int> TargetItemIds;
    }

    [ProtoContract, TypeAlias]
    public class PrSellItem : MessageBase
    {
        [ProtoMember(1)] public int Gold;
        [ProtoMember(2)] public int Medal;
        /// <summary>
        /// UnsoldItemIds lists item ids from the request that were not sold, next to the Gold and
        /// Medal totals.
        /// </summary>
        [ProtoMember(3)] public List<int> UnsoldItemIds;
    }

    [ProtoContract, TypeAlias]
    public class PqSetItemFlag : MessageBase
    {
        [ProtoMember(1)] public int TargetItemId;
        /// <summary>
        /// Flag is a single byte, so it holds values from 0 to 255 for the one TargetItemId.
        /// </summary>
        [ProtoMember(2)] public byte Flag;
    }

    [ProtoContract, TypeAlias]
    public class PqCraftingSoulStone : MessageBase
    {
        [ProtoMember(1)] public int SoulStoneId;
    }

    [ProtoContract, TypeAlias]
    public class PrCraftingSoulStone : MessageBase
    {
        // The character made from the soul stones; null when none was made.
        [ProtoMember(1)] public int? Character;
    }
}
