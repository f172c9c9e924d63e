/*
 * Defines the user's stored state as a TrackableData container serialized with protobuf, holding
 * the user record plus one keyed collection for each kind of data. A property's protobuf tag
 * identifies it on the wire, and its TrackableProperty strings choose the storage. Tags 1 to 13
 * carry redis.ignore, while tags 21 to 26 carry sql.ignore and a named redis field.
 */
using GameCommon.Data;
using ProtoBuf;
using System;
using TrackableData;

namespace GameCommon.Model
{
    /// <summary>
    /// 사용자 컨텍스트 인터페이스
    /// </summary>
    [ProtoContract]
    public interface IUserContext : ITrackableContainer<IUserContext>
    {
        /// <summary>
        /// Protobuf tags must stay unique and unchanged, because data already serialized is matched
        /// to properties by these numbers rather than by name.
        /// </summary>
        [ProtoMember(1), TrackableProperty("redis.ignore")]
        TrackableUserData User { get; set; }

        [ProtoMember(2), TrackableProperty("redis.ignore")]
        TrackableDictionary<int, UserItem> Items { get; set; }

        [ProtoMember(3), TrackableProperty("redis.ignore")]
        TrackableDictionary<byte, UserTeam> Teams { get; set; }

        [ProtoMember(4), TrackableProperty("redis.ignore")]
        TrackableDictionary<int, UserTank> Tanks { get; set; }

        [ProtoMember(5), TrackableProperty("redis.ignore")]
        TrackableDictionary<int, UserSoulStone> SoulStones { get; set; }

        [ProtoMember(6), TrackableProperty("redis.ignore")]
        TrackableDictionary<byte, long> Cards { get; set; }

        [ProtoMember(7), TrackableProperty("redis.ignore")]
        TrackableDictionary<byte, long> BaseCards { get; set; }

        [ProtoMember(8), TrackableProperty("redis.ignore")]
        TrackableDictionary<int, UserFriend> Friends { get; set; }

        [ProtoMember(9), TrackableProperty("redis.ignore")]
        TrackableDictionary<int, UserMission> Missions { get; set; }

        [ProtoMember(10), TrackableProperty("redis.ignore")]
        TrackableDictionary<byte, long> StageGrades { get; set; }

        [ProtoMember(11), TrackableProperty("redis.ignore")]
        TrackableDictionary<int, int> RegionMaxScores { get; set; }

        [ProtoMember(12), TrackableProperty("redis.ignore")]
        TrackableDictionary<int, UserPost> Posts { get; set; }

        [ProtoMember(13), TrackableProperty("redis.ignore")]
        TrackableDictionary<byte, UserPurchase> Purchases { get; set; }

        // redis를 필드 단위로 접근한다면 맵 전체를 Row에 저장하지 않아도 됨
        [ProtoMember(21), TrackableProperty("sql.ignore", "redis.field:RegionPlayCount")]
        TrackableDictionary<int, short> RegionPlayCounts { get; set; }

        /// <summary>
        /// The redis field name comes from the string, not from the property name. This dictionary
        /// maps to ShopQuota, so renaming the property keeps the stored field, while editing the
        /// string moves the data to another field.
        /// </summary>
        [ProtoMember(22), TrackableProperty("sql.ignore", "redis.field:ShopQuota")]
        TrackableDictionary<short, short> ShopProductBuyCounts { get; set; }

        /// <summary>
        /// Buy times are kept per product id beside the buy counts above, under the separate field
        /// ShopBuyTime.
        /// </summary>
        [ProtoMember(23), TrackableProperty("sql.ignore", "redis.field:ShopBuyTime")]
        TrackableDictionary<short, DateTime> ShopProductBuyTimes { get; set; }

        [ProtoMember(24), TrackableProperty("sql.ignore", "redis.field:GuildCoplayCount")]
        TrackableDictionary<byte, short> GuildCoplayCount { get; set; }

        [ProtoMember(25), TrackableProperty("sql.ignore", "redis.field:GuildFreeContributionCount")]
        TrackableDictionary<byte, short> GuildFreeContributionCount { get; set; }

        [ProtoMember(26), TrackableProperty("sql.ignore", "redis.field:RegionDiscountCount")]
        TrackableDictionary<int, short> RegionDiscountCounts { get; set; }
    }
}
