/*
 * Holds one user's game state as trackable members: a user record plus eighteen keyed
 * dictionaries. A single composite tracker records changes to them. Assigning Tracker hands each
 * child its own sub-tracker from the composite, and each child property setter keeps that wiring
 * when a child is replaced, so edits on any child reach the matching sub-tracker.
 * GetChildTrackable and GetChildTrackables let generic code walk the children by name, optionally
 * only those that changed. Protocol buffer field numbers on the child properties define the
 * serialized form, and the tracker is kept out of it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
using TrackableData;
using System.Runtime.Serialization;

namespace GameCommon.Model
{
    /// <summary>
    /// With ProtoContract, protobuf-net serializes the members marked ProtoMember below; the
    /// tracker field and property carry no ProtoMember and are not part of that output.
    /// </summary>
    [ProtoContract]
    public class TrackableUserContext : IUserContext, ITrackableContainer<IUserContext>
    {
        /// <summary>
        /// Null until a caller assigns Tracker. While it is null, Changed is false and every child
        /// setter attaches the new child to no tracker.
        /// </summary>
        [IgnoreDataMember]
        TrackableUserContextTracker _tracker = null;
        /// <summary>
        /// Setting this is the one place that wires all children at once. The composite's per-child
        /// trackers are pushed down, for example Items.Tracker becomes value.ItemsTracker, so
        /// changes on Items are reported to that sub-tracker. Setting null detaches every child.
        /// </summary>
        [IgnoreDataMember]
        public TrackableUserContextTracker Tracker
        {
            get
            {
                return this._tracker;
            }
            set
            {
                // The field is stored first, so the getter already returns the new tracker while
                // the children are being rewired.
                this._tracker = value;
                // Each child is dereferenced without a null check, so every child property must
                // hold an object whenever a tracker is assigned or removed. The field initializers
                // give each one an empty instance by default.
                User.Tracker = value != null ? value.UserTracker : null;
                Items.Tracker = value != null ? value.ItemsTracker : null;
                Teams.Tracker = value != null ? value.TeamsTracker : null;
                Tanks.Tracker = value != null ? value.TanksTracker : null;
                SoulStones.Tracker = value != null ? value.SoulStonesTracker : null;
                Cards.Tracker = value != null ? value.CardsTracker : null;
                BaseCards.Tracker = value != null ? value.BaseCardsTracker : null;
                Friends.Tracker = value != null ? value.FriendsTracker : null;
                Missions.Tracker = value != null ? value.MissionsTracker : null;
                StageGrades.Tracker = value != null ? value.StageGradesTracker : null;
                RegionMaxScores.Tracker = value != null ? value.RegionMaxScoresTracker : null;
                Posts.Tracker = value != null ? value.PostsTracker : null;
                Purchases.Tracker = value != null ? value.PurchasesTracker : null;
                RegionPlayCounts.Tracker = value != null ? value.RegionPlayCountsTracker : null;
                ShopProductBuyCounts.Tracker = value != null ? value.ShopProductBuyCountsTracker : null;
                ShopProductBuyTimes.Tracker = value != null ? value.ShopProductBuyTimesTracker : null;
                GuildCoplayCount.Tracker = value != null ? value.GuildCoplayCountTracker : null;
                GuildFreeContributionCount.Tracker = value != null ? value.GuildFreeContributionCountTracker : null;
                RegionDiscountCounts.Tracker = value != null ? value.RegionDiscountCountsTracker : null;
            }
        }

        /// <summary>
        /// True only when a tracker is attached and it reports a change; with no tracker this is
        /// false whatever state the children are in.
        /// </summary>
        public bool Changed
        {
            get { return this.Tracker != null && this.Tracker.HasChange; }
        }

        #region implementation
        /// <summary>
        /// The three explicit tracker properties route through the public Tracker so the child
        /// wiring always runs. The setter casts, so assigning a tracker of any other type throws
        /// InvalidCastException, while null passes the cast and detaches everything.
        /// </summary>
        ITracker ITrackable.Tracker
        {
            get
            {
                return this.Tracker;
            }
            set
            {
                this.Tracker = (TrackableUserContextTracker)value;
            }
        }
        /// <summary>
        /// Same routing for the generic ITrackable view; both getter and setter defer to the public
        /// property.
        /// </summary>
        ITracker<IUserContext> ITrackable<IUserContext>.Tracker
        {
            get
            {
                return this.Tracker;
            }
            set
            {
                this.Tracker = (TrackableUserContextTracker)value;
            }
        }
        /// <summary>
        /// Container view for code that walks nested trackables. It shares the one backing field,
        /// so all three views always see the same tracker.
        /// </summary>
        IContainerTracker<IUserContext> ITrackableContainer<IUserContext>.Tracker
        {
            get
            {
                return this.Tracker;
            }
            set
            {
                this.Tracker = (TrackableUserContextTracker)value;
            }
        }
        #endregion
        
        /// <summary>
        /// Maps a child's property name to the child object, letting generic tracker code reach a
        /// child without knowing this type. Matching is exact and case-sensitive: "Items" returns
        /// Items, while "items" matches no case.
        /// </summary>
        public ITrackable GetChildTrackable(object name)
        {
            // The name is cast, not converted, so a non-string key throws InvalidCastException. A
            // null name casts to a null string, matches no case and yields null.
            switch ((string)name)
            {
                case "User":
                    return this.User;
                case "Items":
                    return this.Items;
                case "Teams":
                    return this.Teams;
                case "Tanks":
                    return this.Tanks;
                case "SoulStones":
                    return this.SoulStones;
                case "Cards":
                    return this.Cards;
                case "BaseCards":
                    return this.BaseCards;
                case "Friends":
                    return this.Friends;
                case "Missions":
                    return this.Missions;
                case "StageGrades":
                    return this.StageGrades;
                case "RegionMaxScores":
                    return this.RegionMaxScores;
                case "Posts":
                    return this.Posts;
                case "Purchases":
                    return this.Purchases;
                case "RegionPlayCounts":
                    return this.RegionPlayCounts;
                case "ShopProductBuyCounts":
                    return this.ShopProductBuyCounts;
                case "ShopProductBuyTimes":
                    return this.ShopProductBuyTimes;
                case "GuildCoplayCount":
                    return this.GuildCoplayCount;
                case "GuildFreeContributionCount":
                    return this.GuildFreeContributionCount;
                case "RegionDiscountCounts":
                    return this.RegionDiscountCounts;
            }
            // Unknown names return null rather than throwing, so callers must check the result.
            return null;
        }

        /// <summary>
        /// Lazily yields name and child pairs in declaration order, using the same names
        /// GetChildTrackable accepts, so a pair's key can be fed back to it. Nothing runs until
        /// enumeration, and each child is read only when its step is reached.
        /// </summary>
        public IEnumerable<KeyValuePair<object, ITrackable>> GetChildTrackables(bool changedOnly = false)
        {
            {
                // One local is reused for each child in turn; a null child is skipped in both
                // modes.
                ITrackable child;
                child = this.User;
                // With changedOnly false, every non-null child is yielded; with it true, only
                // those whose Changed is set. For example, if only Items and Posts report Changed,
                // a changed-only pass yields exactly two pairs, Items then Posts.
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("User", child);
                child = this.Items;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("Items", child);
                child = this.Teams;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("Teams", child);
                child = this.Tanks;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("Tanks", child);
                child = this.SoulStones;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("SoulStones", child);
                child = this.Cards;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("Cards", child);
                child = this.BaseCards;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("BaseCards", child);
                child = this.Friends;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("Friends", child);
                child = this.Missions;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("Missions", child);
                child = this.StageGrades;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("StageGrades", child);
                child = this.RegionMaxScores;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("RegionMaxScores", child);
                child = this.Posts;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("Posts", child);
                child = this.Purchases;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("Purchases", child);
                child = this.RegionPlayCounts;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("RegionPlayCounts", child);
                child = this.ShopProductBuyCounts;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("ShopProductBuyCounts", child);
                child = this.ShopProductBuyTimes;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("ShopProductBuyTimes", child);
                child = this.GuildCoplayCount;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("GuildCoplayCount", child);
                child = this.GuildFreeContributionCount;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("GuildFreeContributionCount", child);
                // Last entry. A new child property needs a step here, a case in GetChildTrackable
                // and a line in the Tracker setter, or it is left out of walks and tracker wiring.
                child = this.RegionDiscountCounts;
                if (child != null && (!changedOnly || child.Changed))
                    yield return new KeyValuePair<object, ITrackable>("RegionDiscountCounts", child);
            }
        }

        /// <summary>
        /// Starts as an empty user record, so the Tracker setter finds an object to wire.
        /// </summary>
        private TrackableUserData _User = new TrackableUserData();
        /// <summary>
        /// Field number 1 identifies this member in serialized data. Changing this number or any
        /// below makes previously serialized data decode into the wrong member or be ignored.
        /// </summary>
        [ProtoMember(1)]
        public TrackableUserData User
        {
            get
            {
                return this._User;
            }
            set
            {
                // The old child is detached before the new one is attached. Reassigning the same
                // instance therefore ends wired, because the attach runs after the detach; the
                // reverse order would leave it with a null tracker.
                if (this._User != null)
                    this._User.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.UserTracker : null;
                this._User = value;
            }
        }
        /// <summary>
        /// Writes through the IUserContext view store the field directly with no wiring: the old
        /// child keeps its tracker, and the new one keeps whatever tracker it already had.
        /// </summary>
        TrackableUserData IUserContext.User
        {
            get
            {
                return this._User;
            }
            set
            {
                this._User = value;
            }
        }

        /// <summary>
        /// Keyed by int and starts empty, like every dictionary here. Replacing it through the
        /// public setter moves tracking to the new instance, and the old one stops reporting to
        /// ItemsTracker.
        /// </summary>
        private TrackableDictionary<int, UserItem> _Items = new TrackableDictionary<int, UserItem>();
        [ProtoMember(2)]
        public TrackableDictionary<int, UserItem> Items
        {
            get
            {
                return this._Items;
            }
            set
            {
                if (this._Items != null)
                    this._Items.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.ItemsTracker : null;
                this._Items = value;
            }
        }
        TrackableDictionary<int, UserItem> IUserContext.Items
        {
            get
            {
                return this._Items;
            }
            set
            {
                this._Items = value;
            }
        }

        /// <summary>
        /// Keys are bytes, so at most 256 distinct entries, 0 to 255, can exist.
        /// </summary>
        private TrackableDictionary<byte, UserTeam> _Teams = new TrackableDictionary<byte, UserTeam>();
        [ProtoMember(3)]
        public TrackableDictionary<byte, UserTeam> Teams
        {
            get
            {
                return this._Teams;
            }
            set
            {
                if (this._Teams != null)
                    this._Teams.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.TeamsTracker : null;
                this._Teams = value;
            }
        }
        TrackableDictionary<byte, UserTeam> IUserContext.Teams
        {
            get
            {
                return this._Teams;
            }
            set
            {
                this._Teams = value;
            }
        }

        /// <summary>
        /// Int-keyed like Items. Both this setter and the Tracker setter must name TanksTracker, or
        /// edits would be recorded under the wrong child.
        /// </summary>
        private TrackableDictionary<int, UserTank> _Tanks = new TrackableDictionary<int, UserTank>();
        [ProtoMember(4)]
        public TrackableDictionary<int, UserTank> Tanks
        {
            get
            {
                return this._Tanks;
            }
            set
            {
                if (this._Tanks != null)
                    this._Tanks.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.TanksTracker : null;
                this._Tanks = value;
            }
        }
        TrackableDictionary<int, UserTank> IUserContext.Tanks
        {
            get
            {
                return this._Tanks;
            }
            set
            {
                this._Tanks = value;
            }
        }

        /// <summary>
        /// Wired to SoulStonesTracker. The getter returns the live instance, so edits made on the
        /// returned dictionary are tracked without going through this setter.
        /// </summary>
        private TrackableDictionary<int, UserSoulStone> _SoulStones = new TrackableDictionary<int, UserSoulStone>();
        [ProtoMember(5)]
        public TrackableDictionary<int, UserSoulStone> SoulStones
        {
            get
            {
                return this._SoulStones;
            }
            set
            {
                if (this._SoulStones != null)
                    this._SoulStones.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.SoulStonesTracker : null;
                this._SoulStones = value;
            }
        }
        TrackableDictionary<int, UserSoulStone> IUserContext.SoulStones
        {
            get
            {
                return this._SoulStones;
            }
            set
            {
                this._SoulStones = value;
            }
        }

        /// <summary>
        /// Cards, BaseCards and StageGrades share the byte-to-long shape but are separate instances
        /// with separate sub-trackers, so each reports its own changes.
        /// </summary>
        private TrackableDictionary<byte, long> _Cards = new TrackableDictionary<byte, long>();
        [ProtoMember(6)]
        public TrackableDictionary<byte, long> Cards
        {
            get
            {
                return this._Cards;
            }
            set
            {
                if (this._Cards != null)
                    this._Cards.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.CardsTracker : null;
                this._Cards = value;
            }
        }
        TrackableDictionary<byte, long> IUserContext.Cards
        {
            get
            {
                return this._Cards;
            }
            set
            {
                this._Cards = value;
            }
        }

        /// <summary>
        /// Paired with BaseCardsTracker; as a distinct field, it is not touched by assigning Cards.
        /// </summary>
        private TrackableDictionary<byte, long> _BaseCards = new TrackableDictionary<byte, long>();
        [ProtoMember(7)]
        public TrackableDictionary<byte, long> BaseCards
        {
            get
            {
                return this._BaseCards;
            }
            set
            {
                if (this._BaseCards != null)
                    this._BaseCards.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.BaseCardsTracker : null;
                this._BaseCards = value;
            }
        }
        TrackableDictionary<byte, long> IUserContext.BaseCards
        {
            get
            {
                return this._BaseCards;
            }
            set
            {
                this._BaseCards = value;
            }
        }

        /// <summary>
        /// Friends is keyed by int; replacing it follows the same detach-then-attach order as User.
        /// </summary>
        private TrackableDictionary<int, UserFriend> _Friends = new TrackableDictionary<int, UserFriend>();
        [ProtoMember(8)]
        public TrackableDictionary<int, UserFriend> Friends
        {
            get
            {
                return this._Friends;
            }
            set
            {
                if (this._Friends != null)
                    this._Friends.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.FriendsTracker : null;
                this._Friends = value;
            }
        }
        TrackableDictionary<int, UserFriend> IUserContext.Friends
        {
            get
            {
                return this._Friends;
            }
            set
            {
                this._Friends = value;
            }
        }

        /// <summary>
        /// Wired to MissionsTracker and yielded as "Missions" by both child lookups.
        /// </summary>
        private TrackableDictionary<int, UserMission> _Missions = new TrackableDictionary<int, UserMission>();
        [ProtoMember(9)]
        public TrackableDictionary<int, UserMission> Missions
        {
            get
            {
                return this._Missions;
            }
            set
            {
                if (this._Missions != null)
                    this._Missions.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.MissionsTracker : null;
                this._Missions = value;
            }
        }
        TrackableDictionary<int, UserMission> IUserContext.Missions
        {
            get
            {
                return this._Missions;
            }
            set
            {
                this._Missions = value;
            }
        }

        /// <summary>
        /// Byte-to-long like Cards; field number 10 sits in the contiguous run 1 to 13 that ends
        /// with Purchases.
        /// </summary>
        private TrackableDictionary<byte, long> _StageGrades = new TrackableDictionary<byte, long>();
        [ProtoMember(10)]
        public TrackableDictionary<byte, long> StageGrades
        {
            get
            {
                return this._StageGrades;
            }
            set
            {
                if (this._StageGrades != null)
                    this._StageGrades.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.StageGradesTracker : null;
                this._StageGrades = value;
            }
        }
        TrackableDictionary<byte, long> IUserContext.StageGrades
        {
            get
            {
                return this._StageGrades;
            }
            set
            {
                this._StageGrades = value;
            }
        }

        /// <summary>
        /// Int-to-int map wired to RegionMaxScoresTracker; nothing here compares or limits the
        /// values written to it.
        /// </summary>
        private TrackableDictionary<int, int> _RegionMaxScores = new TrackableDictionary<int, int>();
        [ProtoMember(11)]
        public TrackableDictionary<int, int> RegionMaxScores
        {
            get
            {
                return this._RegionMaxScores;
            }
            set
            {
                if (this._RegionMaxScores != null)
                    this._RegionMaxScores.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.RegionMaxScoresTracker : null;
                this._RegionMaxScores = value;
            }
        }
        TrackableDictionary<int, int> IUserContext.RegionMaxScores
        {
            get
            {
                return this._RegionMaxScores;
            }
            set
            {
                this._RegionMaxScores = value;
            }
        }

        /// <summary>
        /// Int-keyed. Under a tracker, replacing this instance through the setter stops the old
        /// instance's changes from reaching PostsTracker.
        /// </summary>
        private TrackableDictionary<int, UserPost> _Posts = new TrackableDictionary<int, UserPost>();
        [ProtoMember(12)]
        public TrackableDictionary<int, UserPost> Posts
        {
            get
            {
                return this._Posts;
            }
            set
            {
                if (this._Posts != null)
                    this._Posts.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.PostsTracker : null;
                this._Posts = value;
            }
        }
        TrackableDictionary<int, UserPost> IUserContext.Posts
        {
            get
            {
                return this._Posts;
            }
            set
            {
                this._Posts = value;
            }
        }

        /// <summary>
        /// Byte keys again limit this dictionary to 256 distinct keys.
        /// </summary>
        private TrackableDictionary<byte, UserPurchase> _Purchases = new TrackableDictionary<byte, UserPurchase>();
        [ProtoMember(13)]
        public TrackableDictionary<byte, UserPurchase> Purchases
        {
            get
            {
                return this._Purchases;
            }
            set
            {
                if (this._Purchases != null)
                    this._Purchases.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.PurchasesTracker : null;
                this._Purchases = value;
            }
        }
        TrackableDictionary<byte, UserPurchase> IUserContext.Purchases
        {
            get
            {
                return this._Purchases;
            }
            set
            {
                this._Purchases = value;
            }
        }

        /// <summary>
        /// Field numbers jump from 13 to 21 at this member; numbers only need to be unique within
        /// the contract, so the gap does not affect decoding. Short values range from -32768 to
        /// 32767.
        /// </summary>
        private TrackableDictionary<int, short> _RegionPlayCounts = new TrackableDictionary<int, short>();
        [ProtoMember(21)]
        public TrackableDictionary<int, short> RegionPlayCounts
        {
            get
            {
                return this._RegionPlayCounts;
            }
            set
            {
                if (this._RegionPlayCounts != null)
                    this._RegionPlayCounts.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.RegionPlayCountsTracker : null;
                this._RegionPlayCounts = value;
            }
        }
        TrackableDictionary<int, short> IUserContext.RegionPlayCounts
        {
            get
            {
                return this._RegionPlayCounts;
            }
            set
            {
                this._RegionPlayCounts = value;
            }
        }

        /// <summary>
        /// Both key and value are short, so keys and counts each range from -32768 to 32767.
        /// </summary>
        private TrackableDictionary<short, short> _ShopProductBuyCounts = new TrackableDictionary<short, short>();
        [ProtoMember(22)]
        public TrackableDictionary<short, short> ShopProductBuyCounts
        {
            get
            {
                return this._ShopProductBuyCounts;
            }
            set
            {
                if (this._ShopProductBuyCounts != null)
                    this._ShopProductBuyCounts.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.ShopProductBuyCountsTracker : null;
                this._ShopProductBuyCounts = value;
            }
        }
        TrackableDictionary<short, short> IUserContext.ShopProductBuyCounts
        {
            get
            {
                return this._ShopProductBuyCounts;
            }
            set
            {
                this._ShopProductBuyCounts = value;
            }
        }

        /// <summary>
        /// Stores a DateTime per short key. This dictionary and ShopProductBuyCounts are tracked
        /// independently, so updating one does not mark the other changed.
        /// </summary>
        private TrackableDictionary<short, DateTime> _ShopProductBuyTimes = new TrackableDictionary<short, DateTime>();
        [ProtoMember(23)]
        public TrackableDictionary<short, DateTime> ShopProductBuyTimes
        {
            get
            {
                return this._ShopProductBuyTimes;
            }
            set
            {
                if (this._ShopProductBuyTimes != null)
                    this._ShopProductBuyTimes.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.ShopProductBuyTimesTracker : null;
                this._ShopProductBuyTimes = value;
            }
        }
        TrackableDictionary<short, DateTime> IUserContext.ShopProductBuyTimes
        {
            get
            {
                return this._ShopProductBuyTimes;
            }
            set
            {
                this._ShopProductBuyTimes = value;
            }
        }

        /// <summary>
        /// Byte-to-short map wired to GuildCoplayCountTracker.
        /// </summary>
        private TrackableDictionary<byte, short> _GuildCoplayCount = new TrackableDictionary<byte, short>();
        [ProtoMember(24)]
        public TrackableDictionary<byte, short> GuildCoplayCount
        {
            get
            {
                return this._GuildCoplayCount;
            }
            set
            {
                if (this._GuildCoplayCount != null)
                    this._GuildCoplayCount.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.GuildCoplayCountTracker : null;
                this._GuildCoplayCount = value;
            }
        }
        TrackableDictionary<byte, short> IUserContext.GuildCoplayCount
        {
            get
            {
                return this._GuildCoplayCount;
            }
            set
            {
                this._GuildCoplayCount = value;
            }
        }

        /// <summary>
        /// Same byte-to-short shape as GuildCoplayCount, kept as a separate instance with its own
        /// sub-tracker.
        /// </summary>
        private TrackableDictionary<byte, short> _GuildFreeContributionCount = new TrackableDictionary<byte, short>();
        [ProtoMember(25)]
        public TrackableDictionary<byte, short> GuildFreeContributionCount
        {
            get
            {
                return this._GuildFreeContributionCount;
            }
            set
            {
                if (this._GuildFreeContributionCount != null)
                    this._GuildFreeContributionCount.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.GuildFreeContributionCountTracker : null;
                this._GuildFreeContributionCount = value;
            }
        }
        TrackableDictionary<byte, short> IUserContext.GuildFreeContributionCount
        {
            get
            {
                return this._GuildFreeContributionCount;
            }
            set
            {
                this._GuildFreeContributionCount = value;
            }
        }

        /// <summary>
        /// Last serialized member, field 26, wired to RegionDiscountCountsTracker; it has int keys
        /// and short values.
        /// </summary>
        private TrackableDictionary<int, short> _RegionDiscountCounts = new TrackableDictionary<int, short>();
        [ProtoMember(26)]
        public TrackableDictionary<int, short> RegionDiscountCounts
        {
            get
            {
                return this._RegionDiscountCounts;
            }
            set
            {
                if (this._RegionDiscountCounts != null)
                    this._RegionDiscountCounts.Tracker = null;
                if (value != null)
                    value.Tracker = this.Tracker != null ? this.Tracker.RegionDiscountCountsTracker : null;
                this._RegionDiscountCounts = value;
            }
        }
        /// <summary>
        /// As with every explicit IUserContext setter, assigning here bypasses tracker wiring. The
        /// new dictionary does not get the current sub-tracker until Tracker is assigned again.
        /// </summary>
        TrackableDictionary<int, short> IUserContext.RegionDiscountCounts
        {
            get
            {
                return this._RegionDiscountCounts;
            }
            set
            {
                this._RegionDiscountCounts = value;
            }
        }
    }
}
