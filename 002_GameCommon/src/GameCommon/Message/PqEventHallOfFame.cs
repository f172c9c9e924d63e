/*
 * Protobuf data and messages for the halls of fame: event halls, daily and weekly horde halls, and
 * guild reputation rankings. A ranker is a HallOfFameData holding a uid, a score and a PlayInfo
 * with the team's characters and tank id. A HallOfFameList maps rank indexes to rankers, and each
 * hall response carries a list of such lists. The event response also carries EventList, whose
 * FestivalRegionPair entries name festivals and regions. None of the four requests has fields.
 */
using System.Collections.Generic;
using Core.Message;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
    // One ranker of a hall of fame: the score and the team that made it.
    [ProtoContract]
    public class HallOfFameData
    {
        [ProtoContract]
        public class Character
        {
            [ProtoMember(1)] public int CharacterId;
            [ProtoMember(2)] public short Level;
            [ProtoMember(3)] public short PowerLevel;
            [ProtoMember(4)] public byte Transcendence;
            /// <summary>
            /// AwakeningData is one int for the character's awakening state, the same form as
            /// UserDigestData's MainItemAwakeningData.
            /// </summary>
            [ProtoMember(5)] public int AwakeningData;
        }

        [ProtoContract]
        public class PlayInfo
        {
            [ProtoMember(1)] public List<Character> Characters;
            [ProtoMember(2)] public int TankId;
        }

        [ProtoMember(1)] public int Uid;
        [ProtoMember(2)] public int Score;
        [ProtoMember(3)] public PlayInfo Info;
    }

    // The rankers of one hall of fame, by rank index from 0.
    [ProtoContract]
    public class HallOfFameList
    {
        /// <summary>
        /// Rankers is keyed by rank index in a dictionary, so a reader should look up each index
        /// rather than assume the keys run from 0 without gaps.
        /// </summary>
        [ProtoMember(1)] public Dictionary<int, HallOfFameData> Rankers;
    }

    [ProtoContract]
    public class FestivalRegionPair
    {
        [ProtoMember(1)] public int FestivalId;
        [ProtoMember(2)] public int RegionId;
    }

    [ProtoContract]
    public class GuildReputationData
    {
        [ProtoMember(1)] public int GuildId;
        [ProtoMember(2)] public int Reputation;
    }

    [ProtoContract, TypeAlias]
    public class PqEventHallOfFame : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrEventHallOfFame : MessageBase
    {
        [ProtoMember(1)] public List<FestivalRegionPair> EventList;
        [ProtoMember(2)] public List<HallOfFameList> RankerList;
    }

    [ProtoContract, TypeAlias]
    public class PqHordeDailyHallOfFame : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrHordeDailyHallOfFame : MessageBase
    {
        [ProtoMember(1)] public List<HallOfFameList> DailyList;
    }

    [ProtoContract, TypeAlias]
    public class PqHordeWeeklyHallOfFame : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrHordeWeeklyHallOfFame : MessageBase
    {
        [ProtoMember(1)] public List<HallOfFameList> WeeklyList;
    }

    [ProtoContract, TypeAlias]
    public class PqGuildReputationHallOfFame : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrGuildReputationHallOfFame : MessageBase
    {
        [ProtoMember(1)] public List<GuildReputationData> GuildRankings;
    }
}
