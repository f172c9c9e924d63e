/*
 * Protobuf messages for creating and maintaining a user account. They cover checking and claiming
 * a name, creating and unregistering the user, using name and character-pick tickets held in
 * posts, processing a day change, editing teams and pushing user-context changes. Each class is a
 * MessageBase marked ProtoContract and TypeAlias, and its fields are keyed by their ProtoMember
 * numbers, so renumbering a member breaks the wire format with peers built from the old numbers.
 */
using Core.Message;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
    [ProtoContract, TypeAlias]
    public class PqCheckCreateUserName : MessageBase
    {
        [ProtoMember(1)] public string Name;
    }

    [ProtoContract, TypeAlias]
    public class PqCreateUser : MessageBase
    {
        [ProtoMember(1)] public string Name;
        [ProtoMember(2)] public int CharacterInitialId;
        [ProtoMember(3)] public UserConfigFlag UserConfigFlag;
    }

    [ProtoContract, TypeAlias]
    public class PrCreateUser : MessageBase
    {
        // Snapshot of the new user's context
        [ProtoMember(1)] public byte[] UserContext;
    }

    [ProtoContract, TypeAlias]
    public class PqUnregister : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PqUseNameTicket : MessageBase
    {
        /// <summary>
        /// PostId names the post that carries the ticket, and NewName is the name requested with
        /// it.
        /// </summary>
        [ProtoMember(1)] public int PostId;
        [ProtoMember(2)] public string NewName;
    }

    [ProtoContract, TypeAlias]
    public class PqUseCharacterPickTicket : MessageBase
    {
        [ProtoMember(1)] public int PostId;
        [ProtoMember(2)] public int CharacterId;
    }

    [ProtoContract, TypeAlias]
    public class PqProcessDayChange : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PqSetTeam : MessageBase
    {
        /// <summary>
        /// TeamId is a byte, so team ids range from 0 to 255. Members is a repeated field, and
        /// protobuf keeps the order in which the ids were given.
        /// </summary>
        [ProtoMember(1)] public byte TeamId;
        [ProtoMember(2)] public string Name;
        [ProtoMember(3)] public int[] Members;
    }

    [ProtoContract, TypeAlias]
    public class PqSetMainTeam : MessageBase
    {
        [ProtoMember(1)] public byte TeamId;
    }

    [ProtoContract, TypeAlias]
    public class PqSetDesiredFriendReward : MessageBase
    {
        [ProtoMember(1)] public int Data;
    }

    [ProtoContract, TypeAlias]
    public class PcUserContextChange : MessageBase
    {
        // Serialized change of the user context (TrackableUserContextTracker)
        [ProtoMember(1)] public byte[] UserContextChange;
    }
}
