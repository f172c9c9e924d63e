// The small values kept in the user context's dictionaries. Like UserItem, their Set methods return a
// changed copy, which the caller stores back so that the dictionary tracks the change.
using System;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using ProtoBuf;

namespace GameCommon.Model
{
    /// <summary>
    /// The four member slots are separate protobuf fields. A slot holds 0 when no member was given
    /// for it.
    /// </summary>
    [ProtoContract]
    public record UserTeam
    {
        [ProtoMember(1)] public string Name { get; set; }
        [ProtoMember(2)] public int Member0 { get; set; }
        [ProtoMember(3)] public int Member1 { get; set; }
        [ProtoMember(4)] public int Member2 { get; set; }
        [ProtoMember(5)] public int Member3 { get; set; }

        public UserTeam()
        {
        }

        public UserTeam(string name, int member0, int member1, int member2, int member3)
        {
            Name = name;
            Member0 = member0;
            Member1 = member1;
            Member2 = member2;
            Member3 = member3;
        }

        /// <summary>
        /// A null or short array fills the remaining slots with 0, and entries past the fourth are
        /// dropped. For example, {5, 7} gives 5, 7, 0, 0.
        /// </summary>
        public UserTeam(string name, int[] members)
            : this(name, Member(members, 0), Member(members, 1), Member(members, 2), Member(members, 3))
        {
        }

        private static int Member(int[] members, int index)
        {
            return members != null && index < members.Length ? members[index] : 0;
        }

        public int[] Members
        {
            // A new array is built on each read, so writing into it does not change the team.
            // MembersSet relies on this to edit a copy.
            get { return new[] { Member0, Member1, Member2, Member3 }; }
        }

        public int MembersGet(int index)
        {
            // An index outside 0 to 3 throws IndexOutOfRangeException from the array.
            return Members[index];
        }

        public int MembersIndexOf(int itemId)
        {
            // This returns -1 when the id is not a member. Searching for 0 finds the first slot
            // that holds 0.
            return Array.IndexOf(Members, itemId);
        }

        public bool MembersContains(int itemId)
        {
            // The fields are compared directly, without building the array that Members creates.
            return Member0 == itemId || Member1 == itemId || Member2 == itemId || Member3 == itemId;
        }

        public UserTeam SetMembers(int[] members)
        {
            // The name is kept, and the array is read as in the array constructor, so missing
            // slots become 0.
            return new UserTeam(Name, members);
        }

        public UserTeam MembersSet(int index, int itemId)
        {
            // The fresh array is edited and a new team is built from it. An index outside 0 to 3
            // throws before anything is built.
            var members = Members;
            members[index] = itemId;
            return new UserTeam(Name, members);
        }

        public override string ToString()
        {
            // Members prints comma-joined, for example "5,7,0,0".
            return string.Format("UserTeam {{ Name = {0}, Members = {1} }}", Name, string.Join(",", Members.Select(m => m.ToString()).ToArray()));
        }
    }

    [ProtoContract]
    public record UserTank
    {
        [ProtoMember(1)] public short Level { get; set; }
        [ProtoMember(2)] public int Exp { get; set; }

        public UserTank()
        {
        }

        public UserTank(short level, int exp)
        {
            Level = level;
            Exp = exp;
        }

        public UserTank AddLevel(int count)
        {
            // The count may be negative. The sum is cast to short with no bound, and Exp is kept
            // as it was.
            return this with { Level = (short)(Level + count) };
        }
    }

    [ProtoContract]
    public record UserSoulStone
    {
        /// <summary>
        /// A short count holds at most 32767.
        /// </summary>
        [ProtoMember(1)] public short Count { get; set; }

        public UserSoulStone()
        {
        }

        public UserSoulStone(short count)
        {
            Count = count;
        }

        public UserSoulStone SetCount(short count)
        {
            return this with { Count = count };
        }
    }

    [ProtoContract]
    public record UserFriend
    {
        [ProtoMember(1)] public DateTime CoplayLastTime { get; set; }
        [ProtoMember(2)] public short CoplayCoolTime { get; set; }
        [ProtoMember(3)] public DateTime RegisterTime { get; set; }
        [ProtoMember(4)] public byte RewardCount { get; set; }

        public UserFriend()
        {
        }

        public UserFriend(DateTime coplayLastTime, short coplayCoolTime, DateTime registerTime, byte rewardCount)
        {
            CoplayLastTime = coplayLastTime;
            CoplayCoolTime = coplayCoolTime;
            RegisterTime = registerTime;
            RewardCount = rewardCount;
        }

        public UserFriend SetCoplayCoolTime(short coplayCoolTime)
        {
            // The cool time is kept as a short.
            return this with { CoplayCoolTime = coplayCoolTime };
        }

        public UserFriend SetRewardCount(byte rewardCount)
        {
            return this with { RewardCount = rewardCount };
        }
    }

    [ProtoContract]
    public record UserMission
    {
        [ProtoMember(1)] public MissionState State { get; set; }
        [ProtoMember(2)] public int Progress { get; set; }

        public UserMission()
        {
        }

        public UserMission(MissionState state, int progress)
        {
            State = state;
            Progress = progress;
        }

        public UserMission SetProgress(int progress)
        {
            // State is kept, and only Progress changes.
            return this with { Progress = progress };
        }
    }

    // A post in the post box; the goods it carries are kept as their three numbers.
    [ProtoContract]
    public record UserPost
    {
        [ProtoMember(1)] public int SenderUid { get; set; }
        [ProtoMember(2)] public PostSendReason SendReason { get; set; }
        [ProtoMember(3)] public DateTime SentTime { get; set; }
        [ProtoMember(4)] public DateTime ExpireTime { get; set; }
        [ProtoMember(5)] public byte Type { get; set; }
        [ProtoMember(6)] public int Value { get; set; }
        [ProtoMember(7)] public int ValueExtra { get; set; }
        [ProtoMember(8)] public string Comment { get; set; }
        [ProtoMember(9)] public PostCommentType CommentType { get; set; }
        [ProtoMember(10)] public int CommentValue { get; set; }

        public UserPost()
        {
        }

        public UserPost(int senderUid, PostSendReason sendReason, DateTime sentTime, DateTime expireTime,
                        byte type, int value, int valueExtra, string comment, PostCommentType commentType, int commentValue)
        {
            SenderUid = senderUid;
            SendReason = sendReason;
            SentTime = sentTime;
            ExpireTime = expireTime;
            Type = type;
            Value = value;
            ValueExtra = valueExtra;
            Comment = comment;
            CommentType = commentType;
            CommentValue = commentValue;
        }

        /// <summary>
        /// This constructor splits the Goods into its type and two numbers. The type is narrowed to
        /// byte, so it must fit in 0 to 255 to come back unchanged.
        /// </summary>
        public UserPost(int senderUid, PostSendReason sendReason, DateTime sentTime, DateTime expireTime,
                        Goods goods, string comment = null, PostCommentType commentType = PostCommentType.None, int commentValue = 0)
            : this(senderUid, sendReason, sentTime, expireTime, (byte)goods.Type, goods.Value, goods.ValueExtra, comment, commentType, commentValue)
        {
        }

        public Goods Goods
        {
            // A new Goods is built from the three stored numbers on each read.
            get { return new Goods((GoodsType)Type, Value, ValueExtra); }
        }

        // The text the post box shows: the sender's comment, else what the comment type and value name.
        public string GetComment()
        {
            // A non-empty Comment takes priority over CommentType, even when a comment type is
            // set.
            if (!string.IsNullOrEmpty(Comment))
                return Nls.Str(Comment);
            switch (CommentType)
            {
                // Both names match by value, so posts stored with 26 (Trade) or 27 (PrizeBuyGacha)
                // reach this case.
                case PostCommentType.ShopProduct:
                case PostCommentType.BuyShopProduct:
                    // Here CommentValue is a product id. When there is no table or no product, the
                    // generic purchase text is used. A product with a null Name passes an empty
                    // string to Nls.Str.
                    var product = ShopProduct.Table == null ? null : ShopProduct.Table.TryGet(CommentValue);
                    return product != null ? Nls.Format("{0} 구매 보상", Nls.Str(product.Name ?? string.Empty)) : Nls.Str("상품 구매 보상");
                case PostCommentType.VipLevel:
                    // Here CommentValue is the VIP level, which is formatted into the text.
                    return Nls.Format("VIP {0} 달성 보상", CommentValue);
                case PostCommentType.DailyJackpotKey:
                    return Nls.Str("매일 지급되는 대박 상자 열쇠");
                case PostCommentType.DailyQuickPlayTicket:
                    return Nls.Str("매일 지급되는 빠른 플레이 티켓");
                default:
                    // Every comment type without its own case lands here, including Normal.
                    // Unknown (0) gets the generic gift line, and any other reason is passed to
                    // Nls.Str as the enum value.
                    return SendReason == PostSendReason.Unknown ? Nls.Str("선물이 도착했습니다.") : Nls.Str(SendReason);
            }
        }
    }

    // What the user bought of a purchasable product: when, and how many this month.
    [ProtoContract]
    public record UserPurchase
    {
        /// <summary>
        /// GetRubySubscription counts service days from the calendar date of this time.
        /// </summary>
        [ProtoMember(1)] public DateTime PurchaseTime { get; set; }
        /// <summary>
        /// The count is a short, so it holds at most 32767.
        /// </summary>
        [ProtoMember(2)] public short MonthlyCount { get; set; }

        public UserPurchase()
        {
        }

        public UserPurchase(DateTime purchaseTime, short monthlyCount)
        {
            PurchaseTime = purchaseTime;
            MonthlyCount = monthlyCount;
        }
    }
}
