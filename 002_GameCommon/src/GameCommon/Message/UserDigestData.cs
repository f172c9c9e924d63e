/*
 * Protobuf data for what one user sees of another. UserDigestData is a profile summary with the
 * main and secondary items, and UserVisitData is a profile page with the user's teams. The file
 * also holds requests and responses that fetch these by uid, and last online times. The MainItem
 * properties let callers read the main item's fields without null checks, getting 0 while MainItem
 * is null; writing any of them creates MainItem on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Message;
using GameCommon.Data;
using GameCommon.Model;
using ProtoBuf;
using TypeAlias;

namespace GameCommon.Message
{
    // What other users see of a user: profile and the main (and secondary) character.
    [ProtoContract]
    public class UserDigestData
    {
        [ProtoMember(1)] public int Uid;
        [ProtoMember(2)] public string Name;
        [ProtoMember(3)] public string PhotoUrl;
        [ProtoMember(4)] public string FacebookId;
        [ProtoMember(5)] public DateTime LastOnlineTime;
        [ProtoMember(6)] public short Rank;
        [ProtoMember(7)] public int Level;
        [ProtoMember(8)] public short VipLevel;
        [ProtoMember(9)] public int MainStage;
        [ProtoMember(10)] public int MainTankId;
        [ProtoMember(11)] public string Comment;
        [ProtoMember(12)] public DateTime CommentModifyTime;
        [ProtoMember(13)] public int EndlessLastLeagueId;
        [ProtoMember(14)] public UserItem MainItem;
        [ProtoMember(15)] public UserItem SecondaryItem;

        /// <summary>
        /// Reading gives 0 while MainItem is null. Setting goes through EnsureMainItem, so
        /// assigning a character id to a digest without a main item allocates a new UserItem whose
        /// other fields keep the defaults of a new UserItem.
        /// </summary>
        public int MainItemCharacterId
        {
            get { return MainItem != null ? MainItem.CharacterId : 0; }
            set { EnsureMainItem().CharacterId = value; }
        }

        public short MainItemLevel
        {
            get { return MainItem != null ? MainItem.Level : (short)0; }
            set { EnsureMainItem().Level = value; }
        }

        public short MainItemPowerLevel
        {
            get { return MainItem != null ? MainItem.PowerLevel : (short)0; }
            set { EnsureMainItem().PowerLevel = value; }
        }

        public byte MainItemTranscendence
        {
            get { return MainItem != null ? MainItem.Transcendence : (byte)0; }
            set { EnsureMainItem().Transcendence = value; }
        }

        public int MainItemAwakeningData
        {
            get { return MainItem != null ? MainItem.AwakeningData : 0; }
            set { EnsureMainItem().AwakeningData = value; }
        }

        /// <summary>
        /// This property is read-only; unlike the MainItem properties it has no setter, so
        /// SecondaryItem stays null unless it is assigned directly.
        /// </summary>
        public int SecondaryItemCharacterId
        {
            get { return SecondaryItem != null ? SecondaryItem.CharacterId : 0; }
        }

        /// <summary>
        /// Allocates MainItem on the first write so the setters above never dereference null. Later
        /// calls return the same instance, so successive setters fill one object.
        /// </summary>
        private UserItem EnsureMainItem()
        {
            if (MainItem == null)
                MainItem = new UserItem();
            return MainItem;
        }
    }

    // A user's profile page as a visitor sees it.
    [ProtoContract]
    public class UserVisitData
    {
        /// <summary>
        /// Team's Character repeats the digest's item fields with ItemId added, so a visitor gets
        /// each team member's item id as well.
        /// </summary>
        [ProtoContract]
        public class Team
        {
            [ProtoContract]
            public class Character
            {
                [ProtoMember(1)] public int ItemId;
                [ProtoMember(2)] public int CharacterId;
                [ProtoMember(3)] public short Level;
                [ProtoMember(4)] public short PowerLevel;
                [ProtoMember(5)] public byte Transcendence;
                [ProtoMember(6)] public int AwakeningData;
            }

            [ProtoMember(1)] public byte TeamId;
            [ProtoMember(2)] public string Name;
            [ProtoMember(3)] public List<Character> Characters;
        }

        [ProtoMember(1)] public int Uid;
        [ProtoMember(2)] public string Name;
        [ProtoMember(3)] public string PhotoUrl;
        [ProtoMember(4)] public DateTime LastOnlineTime;
        [ProtoMember(5)] public short Rank;
        [ProtoMember(6)] public int Level;
        [ProtoMember(7)] public short VipLevel;
        [ProtoMember(8)] public int MainStage;
        [ProtoMember(9)] public int MainTankId;
        [ProtoMember(10)] public string Comment;
        [ProtoMember(11)] public DateTime CommentModifyTime;
        [ProtoMember(12)] public int EndlessLastLeagueId;
        [ProtoMember(13)] public short GuildLevel;
        [ProtoMember(14)] public string GuildName;
        [ProtoMember(15)] public List<Team> Teams;

        /// <summary>
        /// Keeps only the teams that GameRule.Data.IsNormalTeam accepts, and a null Teams gives an
        /// empty sequence. The Where is lazy, so the filter runs again each time the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<Team> NormalTeams
        {
            get { return (Teams ?? new List<Team>()).Where(t => GameRule.Data.IsNormalTeam(t.TeamId)); }
        }
    }

    [ProtoContract, TypeAlias]
    public class PqGetUserDigests : MessageBase
    {
        /// <summary>
        /// Uids lists the users whose digests are wanted; PrGetUserDigests returns them in
        /// UserDigestList.
        /// </summary>
        [ProtoMember(1)] public List<int> Uids;
    }

    [ProtoContract, TypeAlias]
    public class PrGetUserDigests : MessageBase
    {
        [ProtoMember(1)] public List<UserDigestData> UserDigestList;
    }

    [ProtoContract, TypeAlias]
    public class PqGetUserVisitData : MessageBase
    {
        [ProtoMember(1)] public int Uid;
    }

    [ProtoContract, TypeAlias]
    public class PrGetUserVisitData : MessageBase
    {
        [ProtoMember(1)] public UserVisitData UserData;
    }

    [ProtoContract, TypeAlias]
    public class PqRefreshFriendOnlineTimes : MessageBase
    {
    }

    [ProtoContract, TypeAlias]
    public class PrGetUserLastOnlineTimes : MessageBase
    {
        [ProtoMember(1)] public int[] Uids;
        [ProtoMember(2)] public DateTime[] LastOnlineTimes;
    }
}
