// The tracker of a whole user context: one child tracker per trackable member of IUserContext. On the
// server it collects the changes of one request; sent to the client, ApplyTo replays them on its copy.
using System;
using System.Collections.Generic;
using ProtoBuf;
using TrackableData;

namespace GameCommon.Model
{
    /// <summary>
    /// Bundles nineteen child trackers, one per trackable member of the user context, into one
    /// protobuf message; a member added to the context needs a tracker property here with an unused
    /// member number, an entry in Children and a line in ApplyTo, or its changes are never
    /// reported, cleared or applied.
    /// </summary>
    [ProtoContract]
    public class TrackableUserContextTracker : IContainerTracker<IUserContext>
    {
        /// <summary>
        /// Every tracker starts as an empty instance, so a freshly built tracker reports no change;
        /// the public setters can still replace one or set it to null, which is why every loop
        /// below checks for null.
        /// </summary>
        [ProtoMember(1)] public TrackablePocoTracker<IUserData> UserTracker { get; set; } = new TrackablePocoTracker<IUserData>();
        [ProtoMember(2)] public TrackableDictionaryTracker<int, UserItem> ItemsTracker { get; set; } = new TrackableDictionaryTracker<int, UserItem>();
        [ProtoMember(3)] public TrackableDictionaryTracker<byte, UserTeam> TeamsTracker { get; set; } = new TrackableDictionaryTracker<byte, UserTeam>();
        [ProtoMember(4)] public TrackableDictionaryTracker<int, UserTank> TanksTracker { get; set; } = new TrackableDictionaryTracker<int, UserTank>();
        [ProtoMember(5)] public TrackableDictionaryTracker<int, UserSoulStone> SoulStonesTracker { get; set; } = new TrackableDictionaryTracker<int, UserSoulStone>();
        [ProtoMember(6)] public TrackableDictionaryTracker<byte, long> CardsTracker { get; set; } = new TrackableDictionaryTracker<byte, long>();
        [ProtoMember(7)] public TrackableDictionaryTracker<byte, long> BaseCardsTracker { get; set; } = new TrackableDictionaryTracker<byte, long>();
        [ProtoMember(8)] public TrackableDictionaryTracker<int, UserFriend> FriendsTracker { get; set; } = new TrackableDictionaryTracker<int, UserFriend>();
        [ProtoMember(9)] public TrackableDictionaryTracker<int, UserMission> MissionsTracker { get; set; } = new TrackableDictionaryTracker<int, UserMission>();
        [ProtoMember(10)] public TrackableDictionaryTracker<byte, long> StageGradesTracker { get; set; } = new TrackableDictionaryTracker<byte, long>();
        [ProtoMember(11)] public TrackableDictionaryTracker<int, int> RegionMaxScoresTracker { get; set; } = new TrackableDictionaryTracker<int, int>();
        [ProtoMember(12)] public TrackableDictionaryTracker<int, UserPost> PostsTracker { get; set; } = new TrackableDictionaryTracker<int, UserPost>();
        [ProtoMember(13)] public TrackableDictionaryTracker<byte, UserPurchase> PurchasesTracker { get; set; } = new TrackableDictionaryTracker<byte, UserPurchase>();
        /// <summary>
        /// Member numbers jump from 13 to 21; numbers already used must keep their tracker and
        /// type, as a message written earlier would otherwise decode into the wrong tracker, so a
        /// new member takes a number not yet listed.
        /// </summary>
        [ProtoMember(21)] public TrackableDictionaryTracker<int, short> RegionPlayCountsTracker { get; set; } = new TrackableDictionaryTracker<int, short>();
        [ProtoMember(22)] public TrackableDictionaryTracker<short, short> ShopProductBuyCountsTracker { get; set; } = new TrackableDictionaryTracker<short, short>();
        [ProtoMember(23)] public TrackableDictionaryTracker<short, DateTime> ShopProductBuyTimesTracker { get; set; } = new TrackableDictionaryTracker<short, DateTime>();
        [ProtoMember(24)] public TrackableDictionaryTracker<byte, short> GuildCoplayCountTracker { get; set; } = new TrackableDictionaryTracker<byte, short>();
        [ProtoMember(25)] public TrackableDictionaryTracker<byte, short> GuildFreeContributionCountTracker { get; set; } = new TrackableDictionaryTracker<byte, short>();
        [ProtoMember(26)] public TrackableDictionaryTracker<int, short> RegionDiscountCountsTracker { get; set; } = new TrackableDictionaryTracker<int, short>();

        /// <summary>
        /// Rebuilt lazily on each enumeration, so it yields the trackers the properties hold at
        /// that moment rather than those present at construction; it follows the declaration order,
        /// but neither HasChange nor Clear relies on that order.
        /// </summary>
        private IEnumerable<ITracker> Children
        {
            get
            {
                yield return UserTracker;
                yield return ItemsTracker;
                yield return TeamsTracker;
                yield return TanksTracker;
                yield return SoulStonesTracker;
                yield return CardsTracker;
                yield return BaseCardsTracker;
                yield return FriendsTracker;
                yield return MissionsTracker;
                yield return StageGradesTracker;
                yield return RegionMaxScoresTracker;
                yield return PostsTracker;
                yield return PurchasesTracker;
                yield return RegionPlayCountsTracker;
                yield return ShopProductBuyCountsTracker;
                yield return ShopProductBuyTimesTracker;
                yield return GuildCoplayCountTracker;
                yield return GuildFreeContributionCountTracker;
                yield return RegionDiscountCountsTracker;
            }
        }

        /// <summary>
        /// True as soon as one non-null child reports a change, with the scan stopping at that
        /// child; false when every child is null or unchanged.
        /// </summary>
        public bool HasChange
        {
            get
            {
                foreach (var child in Children)
                {
                    if (child != null && child.HasChange)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Clears every non-null child so the same tracker can collect the next round of changes;
        /// null children are skipped, not recreated.
        /// </summary>
        public void Clear()
        {
            foreach (var child in Children)
            {
                if (child != null)
                    child.Clear();
            }
        }

        /// <summary>
        /// Hands each tracker to the matching member of the given context, one after another in
        /// declaration order; trackable itself must not be null, since its members are read without
        /// a check, and a child that throws leaves the members before it already updated.
        /// </summary>
        public void ApplyTo(IUserContext trackable)
        {
            Apply(UserTracker, trackable.User);
            Apply(ItemsTracker, trackable.Items);
            Apply(TeamsTracker, trackable.Teams);
            Apply(TanksTracker, trackable.Tanks);
            Apply(SoulStonesTracker, trackable.SoulStones);
            Apply(CardsTracker, trackable.Cards);
            Apply(BaseCardsTracker, trackable.BaseCards);
            Apply(FriendsTracker, trackable.Friends);
            Apply(MissionsTracker, trackable.Missions);
            Apply(StageGradesTracker, trackable.StageGrades);
            Apply(RegionMaxScoresTracker, trackable.RegionMaxScores);
            Apply(PostsTracker, trackable.Posts);
            Apply(PurchasesTracker, trackable.Purchases);
            Apply(RegionPlayCountsTracker, trackable.RegionPlayCounts);
            Apply(ShopProductBuyCountsTracker, trackable.ShopProductBuyCounts);
            Apply(ShopProductBuyTimesTracker, trackable.ShopProductBuyTimes);
            Apply(GuildCoplayCountTracker, trackable.GuildCoplayCount);
            Apply(GuildFreeContributionCountTracker, trackable.GuildFreeContributionCount);
            Apply(RegionDiscountCountsTracker, trackable.RegionDiscountCounts);
        }

        /// <summary>
        /// Skips the pair when either side is null, so a context lacking a member, or a tracker set
        /// to null, leaves that part untouched instead of throwing.
        /// </summary>
        private static void Apply<T>(ITracker<T> tracker, T target) where T : class
        {
            if (tracker != null && target != null)
                tracker.ApplyTo(target);
        }
    }
}
