// The user's own record (IUserData) and its trackable implementation: each setter reports the change
// to the tracker, so the server can send only what changed and the client can apply it.
using System;
using System.Reflection;
using Core.Utility;
using ProtoBuf;
using TrackableData;

namespace GameCommon.Model
{
    /// <summary>
    /// The user's scalar record as a trackable POCO of plain get/set properties, implemented by
    /// TrackableUserData; a property added here also needs a backing field, a setter through Set, a
    /// PropertyTable entry and a new ProtoMember number there, or it won't compile or its changes
    /// won't be tracked.
    /// </summary>
    public interface IUserData : ITrackablePoco<IUserData>
    {
        string Name { get; set; }
        string EncPhotoUrl { get; set; }
        UserPermission Permission { get; set; }
        int LastItemId { get; set; }
        int LastPostId { get; set; }
        short Stamina { get; set; }
        DateTime StaminaRefillTime { get; set; }
        short RaidStamina { get; set; }
        DateTime RaidStaminaRefillTime { get; set; }
        int Gold { get; set; }
        int RubyCash { get; set; }
        int RubyEvent { get; set; }
        int Fame { get; set; }
        int Medal { get; set; }
        int JackpotKey { get; set; }
        short Rank { get; set; }
        int Level { get; set; }
        int Exp { get; set; }
        short VipLevel { get; set; }
        int VipPoint { get; set; }
        int TotalMoneySpent { get; set; }
        int MaxStage { get; set; }
        int SuperiorMaxStage { get; set; }
        int MainStage { get; set; }
        byte MainTeamId { get; set; }
        int MainItemId { get; set; }
        int SecondaryItemId { get; set; }
        int MainTankId { get; set; }
        DateTime LastRubyMadeTime { get; set; }
        DateTime DayChangeTime { get; set; }
        byte MissionReplaceCount { get; set; }
        byte FestivalVisitProgress { get; set; }
        byte FestivalCustomVisitProgress { get; set; }
        byte FestivalNewUserSupportProgress { get; set; }
        byte FestivalReturnUserSupportProgress { get; set; }
        short GrowPackageRewardProgress { get; set; }
        int HordeMaxStage { get; set; }
        int EndlessLastLeagueId { get; set; }
        DateTime EndlessLastPlayTime { get; set; }
        int EndlessMaxDistance { get; set; }
        int EndlessMaxDistanceRewardIndex { get; set; }
        UserTutorial Tutorial { get; set; }
        UserFlag UserFlag { get; set; }
        UserConfigFlag UserConfigFlag { get; set; }
        LocaleCode Locale { get; set; }
        int InvitedFriendCount { get; set; }
        int RemainingQuickPlayCount { get; set; }
        short SpecialFriendRewardSendCount { get; set; }
        int DesiredFriendRewardSetting { get; set; }
        string Comment { get; set; }
        DateTime CommentModifyTime { get; set; }
        short InventoryExtraSize { get; set; }
        byte GroupExtraSize { get; set; }
        byte GroupPostBoxExtraSize { get; set; }
        byte GroupPostBoxExtraTime { get; set; }
        int GuildId { get; set; }
        short GuildLevel { get; set; }
        byte FacebookFriendCountRewardIndex { get; set; }
        byte FirstSignInBonusReceived { get; set; }
        string RegisterCountry { get; set; }
        string EncFacebookId { get; set; }
        byte AccountType { get; set; }
        string PlatformCode { get; set; }
    }

    /// <summary>
    /// Keeps each IUserData value in a private field and routes every write through Set, which
    /// reports the old and new value to the attached tracker before storing; with no tracker it
    /// acts as a plain data object. Tracker is not a ProtoMember, so serialization carries only the
    /// values, never the tracker or its pending changes.
    /// </summary>
    [ProtoContract]
    public class TrackableUserData : IUserData
    {
        /// <summary>
        /// One PropertyInfo per IUserData property, looked up by name once when this nested class
        /// is first used; changes reach the tracker keyed by these, so each name string must match
        /// the interface's property exactly.
        /// </summary>
        public static class PropertyTable
        {
            /// <summary>
            /// GetProperty returns null instead of throwing for a name that doesn't exist, so a
            /// typo or a renamed property only shows up later, when a null PropertyInfo reaches the
            /// tracker; the lookup is on the interface type, so the info describes the IUserData
            /// member, not the class's own.
            /// </summary>
            public static readonly PropertyInfo Name = typeof(IUserData).GetProperty("Name");
            public static readonly PropertyInfo EncPhotoUrl = typeof(IUserData).GetProperty("EncPhotoUrl");
            public static readonly PropertyInfo Permission = typeof(IUserData).GetProperty("Permission");
            public static readonly PropertyInfo LastItemId = typeof(IUserData).GetProperty("LastItemId");
            public static readonly PropertyInfo LastPostId = typeof(IUserData).GetProperty("LastPostId");
            public static readonly PropertyInfo Stamina = typeof(IUserData).GetProperty("Stamina");
            public static readonly PropertyInfo StaminaRefillTime = typeof(IUserData).GetProperty("StaminaRefillTime");
            public static readonly PropertyInfo RaidStamina = typeof(IUserData).GetProperty("RaidStamina");
            public static readonly PropertyInfo RaidStaminaRefillTime = typeof(IUserData).GetProperty("RaidStaminaRefillTime");
            public static readonly PropertyInfo Gold = typeof(IUserData).GetProperty("Gold");
            public static readonly PropertyInfo RubyCash = typeof(IUserData).GetProperty("RubyCash");
            public static readonly PropertyInfo RubyEvent = typeof(IUserData).GetProperty("RubyEvent");
            public static readonly PropertyInfo Fame = typeof(IUserData).GetProperty("Fame");
            public static readonly PropertyInfo Medal = typeof(IUserData).GetProperty("Medal");
            public static readonly PropertyInfo JackpotKey = typeof(IUserData).GetProperty("JackpotKey");
            public static readonly PropertyInfo Rank = typeof(IUserData).GetProperty("Rank");
            public static readonly PropertyInfo Level = typeof(IUserData).GetProperty("Level");
            public static readonly PropertyInfo Exp = typeof(IUserData).GetProperty("Exp");
            public static readonly PropertyInfo VipLevel = typeof(IUserData).GetProperty("VipLevel");
            public static readonly PropertyInfo VipPoint = typeof(IUserData).GetProperty("VipPoint");
            public static readonly PropertyInfo TotalMoneySpent = typeof(IUserData).GetProperty("TotalMoneySpent");
            public static readonly PropertyInfo MaxStage = typeof(IUserData).GetProperty("MaxStage");
            public static readonly PropertyInfo SuperiorMaxStage = typeof(IUserData).GetProperty("SuperiorMaxStage");
            public static readonly PropertyInfo MainStage = typeof(IUserData).GetProperty("MainStage");
            public static readonly PropertyInfo MainTeamId = typeof(IUserData).GetProperty("MainTeamId");
            public static readonly PropertyInfo MainItemId = typeof(IUserData).GetProperty("MainItemId");
            public static readonly PropertyInfo SecondaryItemId = typeof(IUserData).GetProperty("SecondaryItemId");
            public static readonly PropertyInfo MainTankId = typeof(IUserData).GetProperty("MainTankId");
            public static readonly PropertyInfo LastRubyMadeTime = typeof(IUserData).GetProperty("LastRubyMadeTime");
            public static readonly PropertyInfo DayChangeTime = typeof(IUserData).GetProperty("DayChangeTime");
            public static readonly PropertyInfo MissionReplaceCount = typeof(IUserData).GetProperty("MissionReplaceCount");
            public static readonly PropertyInfo FestivalVisitProgress = typeof(IUserData).GetProperty("FestivalVisitProgress");
            public static readonly PropertyInfo FestivalCustomVisitProgress = typeof(IUserData).GetProperty("FestivalCustomVisitProgress");
            public static readonly PropertyInfo FestivalNewUserSupportProgress = typeof(IUserData).GetProperty("FestivalNewUserSupportProgress");
            public static readonly PropertyInfo FestivalReturnUserSupportProgress = typeof(IUserData).GetProperty("FestivalReturnUserSupportProgress");
            public static readonly PropertyInfo GrowPackageRewardProgress = typeof(IUserData).GetProperty("GrowPackageRewardProgress");
            public static readonly PropertyInfo HordeMaxStage = typeof(IUserData).GetProperty("HordeMaxStage");
            public static readonly PropertyInfo EndlessLastLeagueId = typeof(IUserData).GetProperty("EndlessLastLeagueId");
            public static readonly PropertyInfo EndlessLastPlayTime = typeof(IUserData).GetProperty("EndlessLastPlayTime");
            public static readonly PropertyInfo EndlessMaxDistance = typeof(IUserData).GetProperty("EndlessMaxDistance");
            public static readonly PropertyInfo EndlessMaxDistanceRewardIndex = typeof(IUserData).GetProperty("EndlessMaxDistanceRewardIndex");
            public static readonly PropertyInfo Tutorial = typeof(IUserData).GetProperty("Tutorial");
            public static readonly PropertyInfo UserFlag = typeof(IUserData).GetProperty("UserFlag");
            public static readonly PropertyInfo UserConfigFlag = typeof(IUserData).GetProperty("UserConfigFlag");
            public static readonly PropertyInfo Locale = typeof(IUserData).GetProperty("Locale");
            public static readonly PropertyInfo InvitedFriendCount = typeof(IUserData).GetProperty("InvitedFriendCount");
            public static readonly PropertyInfo RemainingQuickPlayCount = typeof(IUserData).GetProperty("RemainingQuickPlayCount");
            public static readonly PropertyInfo SpecialFriendRewardSendCount = typeof(IUserData).GetProperty("SpecialFriendRewardSendCount");
            public static readonly PropertyInfo DesiredFriendRewardSetting = typeof(IUserData).GetProperty("DesiredFriendRewardSetting");
            public static readonly PropertyInfo Comment = typeof(IUserData).GetProperty("Comment");
            public static readonly PropertyInfo CommentModifyTime = typeof(IUserData).GetProperty("CommentModifyTime");
            public static readonly PropertyInfo InventoryExtraSize = typeof(IUserData).GetProperty("InventoryExtraSize");
            public static readonly PropertyInfo GroupExtraSize = typeof(IUserData).GetProperty("GroupExtraSize");
            public static readonly PropertyInfo GroupPostBoxExtraSize = typeof(IUserData).GetProperty("GroupPostBoxExtraSize");
            public static readonly PropertyInfo GroupPostBoxExtraTime = typeof(IUserData).GetProperty("GroupPostBoxExtraTime");
            public static readonly PropertyInfo GuildId = typeof(IUserData).GetProperty("GuildId");
            public static readonly PropertyInfo GuildLevel = typeof(IUserData).GetProperty("GuildLevel");
            public static readonly PropertyInfo FacebookFriendCountRewardIndex = typeof(IUserData).GetProperty("FacebookFriendCountRewardIndex");
            public static readonly PropertyInfo FirstSignInBonusReceived = typeof(IUserData).GetProperty("FirstSignInBonusReceived");
            public static readonly PropertyInfo RegisterCountry = typeof(IUserData).GetProperty("RegisterCountry");
            public static readonly PropertyInfo EncFacebookId = typeof(IUserData).GetProperty("EncFacebookId");
            public static readonly PropertyInfo AccountType = typeof(IUserData).GetProperty("AccountType");
            /// <summary>
            /// The table follows the same order as IUserData, which makes a missing entry easy to
            /// spot, though lookups go by name and don't depend on that order.
            /// </summary>
            public static readonly PropertyInfo PlatformCode = typeof(IUserData).GetProperty("PlatformCode");
        }

        /// <summary>
        /// Null by default, since nothing here assigns it; while it is null, writes are stored but
        /// not recorded, so values filled in before a tracker is attached never become part of its
        /// changes.
        /// </summary>
        public TrackablePocoTracker<IUserData> Tracker { get; set; }

        /// <summary>
        /// False both with no tracker and with a tracker holding no change, so this alone doesn't
        /// tell the two cases apart.
        /// </summary>
        public bool Changed
        {
            get { return Tracker != null && Tracker.HasChange; }
        }

        /// <summary>
        /// Both explicit implementations read and write the one Tracker property, so setting it
        /// through any of the three views sets it for all of them.
        /// </summary>
        ITracker ITrackable.Tracker
        {
            get { return Tracker; }
            // The cast lets null through but throws InvalidCastException for any tracker that
            // isn't a TrackablePocoTracker<IUserData>, so only that tracker type can be attached
            // through the interfaces.
            set { Tracker = (TrackablePocoTracker<IUserData>)value; }
        }

        ITracker<IUserData> ITrackable<IUserData>.Tracker
        {
            get { return Tracker; }
            set { Tracker = (TrackablePocoTracker<IUserData>)value; }
        }

        /// <summary>
        /// Shared body of every setter: the tracker call comes before the assignment so that field
        /// still holds the old value; e.g. with Gold at 100, setting 150 reports (Gold, 100, 150)
        /// and then stores 150. Equal values aren't filtered here, so setting Gold to 100 again
        /// still reaches the tracker, which decides what it records.
        /// </summary>
        private void Set<T>(ref T field, T value, PropertyInfo property)
        {
            if (Tracker != null)
                Tracker.TrackPropertyChange(property, field, value);
            // The value is stored whether or not a tracker exists, so a missing tracker never
            // blocks a write, only its record.
            field = value;
        }

        /// <summary>
        /// Each property pairs a private backing field with a ProtoMember number; the numbers run 1
        /// to 63 in declaration order and identify the value on the wire, so an existing number
        /// must keep its property and type, and a new property needs a number not yet used.
        /// </summary>
        private string _Name;
        /// <summary>
        /// Deserialization writes through these setters too; on an instance without a tracker, as a
        /// newly created one is, those writes aren't tracked.
        /// </summary>
        [ProtoMember(1)] public string Name { get { return _Name; } set { Set(ref _Name, value, PropertyTable.Name); } }
        private string _EncPhotoUrl;
        [ProtoMember(2)] public string EncPhotoUrl { get { return _EncPhotoUrl; } set { Set(ref _EncPhotoUrl, value, PropertyTable.EncPhotoUrl); } }
        private UserPermission _Permission;
        /// <summary>
        /// Like every setter here, this keeps no range or validity check, so whatever the caller
        /// passes is stored and reported.
        /// </summary>
        [ProtoMember(3)] public UserPermission Permission { get { return _Permission; } set { Set(ref _Permission, value, PropertyTable.Permission); } }
        private int _LastItemId;
        /// <summary>
        /// LastItemId and LastPostId are plain ints that nothing here increments or checks; a
        /// caller moving them on must assign the new value for the tracker to see it.
        /// </summary>
        [ProtoMember(4)] public int LastItemId { get { return _LastItemId; } set { Set(ref _LastItemId, value, PropertyTable.LastItemId); } }
        private int _LastPostId;
        [ProtoMember(5)] public int LastPostId { get { return _LastPostId; } set { Set(ref _LastPostId, value, PropertyTable.LastPostId); } }
        private short _Stamina;
        /// <summary>
        /// Stamina is a short, so it can't hold more than 32767; arithmetic done in int must be
        /// cast back, and an unchecked cast of 40000 wraps to -25536.
        /// </summary>
        [ProtoMember(6)] public short Stamina { get { return _Stamina; } set { Set(ref _Stamina, value, PropertyTable.Stamina); } }
        private DateTime _StaminaRefillTime;
        /// <summary>
        /// The refill time is stored as given, with its DateTime Kind unchanged; nothing here
        /// converts between local time and UTC, so code comparing it with the current time must use
        /// one convention.
        /// </summary>
        [ProtoMember(7)] public DateTime StaminaRefillTime { get { return _StaminaRefillTime; } set { Set(ref _StaminaRefillTime, value, PropertyTable.StaminaRefillTime); } }
        private short _RaidStamina;
        /// <summary>
        /// RaidStamina and its refill time mirror Stamina's pair: a short with the same 32767
        /// ceiling and a DateTime stored as given.
        /// </summary>
        [ProtoMember(8)] public short RaidStamina { get { return _RaidStamina; } set { Set(ref _RaidStamina, value, PropertyTable.RaidStamina); } }
        private DateTime _RaidStaminaRefillTime;
        [ProtoMember(9)] public DateTime RaidStaminaRefillTime { get { return _RaidStaminaRefillTime; } set { Set(ref _RaidStaminaRefillTime, value, PropertyTable.RaidStaminaRefillTime); } }
        private int _Gold;
        /// <summary>
        /// Gold and the ints that follow have no lower bound here, so a negative value is stored
        /// and reported like any other; a check against going below zero has to happen before the
        /// setter is called.
        /// </summary>
        [ProtoMember(10)] public int Gold { get { return _Gold; } set { Set(ref _Gold, value, PropertyTable.Gold); } }
        private int _RubyCash;
        [ProtoMember(11)] public int RubyCash { get { return _RubyCash; } set { Set(ref _RubyCash, value, PropertyTable.RubyCash); } }
        private int _RubyEvent;
        [ProtoMember(12)] public int RubyEvent { get { return _RubyEvent; } set { Set(ref _RubyEvent, value, PropertyTable.RubyEvent); } }
        private int _Fame;
        [ProtoMember(13)] public int Fame { get { return _Fame; } set { Set(ref _Fame, value, PropertyTable.Fame); } }
        private int _Medal;
        [ProtoMember(14)] public int Medal { get { return _Medal; } set { Set(ref _Medal, value, PropertyTable.Medal); } }
        private int _JackpotKey;
        [ProtoMember(15)] public int JackpotKey { get { return _JackpotKey; } set { Set(ref _JackpotKey, value, PropertyTable.JackpotKey); } }
        private short _Rank;
        /// <summary>
        /// Rank is a short, while ChatTipDescriptor.CanShow takes an int, to which it widens
        /// implicitly; e.g. rank 12 with MinRank 10 and MaxRank 0 passes.
        /// </summary>
        [ProtoMember(16)] public short Rank { get { return _Rank; } set { Set(ref _Rank, value, PropertyTable.Rank); } }
        private int _Level;
        [ProtoMember(17)] public int Level { get { return _Level; } set { Set(ref _Level, value, PropertyTable.Level); } }
        private int _Exp;
        [ProtoMember(18)] public int Exp { get { return _Exp; } set { Set(ref _Exp, value, PropertyTable.Exp); } }
        private short _VipLevel;
        /// <summary>
        /// VipLevel is a short and VipPoint an int, set independently; nothing here keeps one in
        /// step with the other.
        /// </summary>
        [ProtoMember(19)] public short VipLevel { get { return _VipLevel; } set { Set(ref _VipLevel, value, PropertyTable.VipLevel); } }
        private int _VipPoint;
        [ProtoMember(20)] public int VipPoint { get { return _VipPoint; } set { Set(ref _VipPoint, value, PropertyTable.VipPoint); } }
        private int _TotalMoneySpent;
        [ProtoMember(21)] public int TotalMoneySpent { get { return _TotalMoneySpent; } set { Set(ref _TotalMoneySpent, value, PropertyTable.TotalMoneySpent); } }
        private int _MaxStage;
        [ProtoMember(22)] public int MaxStage { get { return _MaxStage; } set { Set(ref _MaxStage, value, PropertyTable.MaxStage); } }
        private int _SuperiorMaxStage;
        [ProtoMember(23)] public int SuperiorMaxStage { get { return _SuperiorMaxStage; } set { Set(ref _SuperiorMaxStage, value, PropertyTable.SuperiorMaxStage); } }
        private int _MainStage;
        [ProtoMember(24)] public int MainStage { get { return _MainStage; } set { Set(ref _MainStage, value, PropertyTable.MainStage); } }
        private byte _MainTeamId;
        /// <summary>
        /// MainTeamId is a byte like the keys of the teams dictionary in the context tracker, so it
        /// ranges 0 to 255; nothing here checks that a team with this key exists.
        /// </summary>
        [ProtoMember(25)] public byte MainTeamId { get { return _MainTeamId; } set { Set(ref _MainTeamId, value, PropertyTable.MainTeamId); } }
        private int _MainItemId;
        /// <summary>
        /// MainItemId and SecondaryItemId are ints like the keys of the items dictionary, and
        /// MainTankId like those of the tanks dictionary; each is stored without checking that the
        /// item or tank is present.
        /// </summary>
        [ProtoMember(26)] public int MainItemId { get { return _MainItemId; } set { Set(ref _MainItemId, value, PropertyTable.MainItemId); } }
        private int _SecondaryItemId;
        [ProtoMember(27)] public int SecondaryItemId { get { return _SecondaryItemId; } set { Set(ref _SecondaryItemId, value, PropertyTable.SecondaryItemId); } }
        private int _MainTankId;
        [ProtoMember(28)] public int MainTankId { get { return _MainTankId; } set { Set(ref _MainTankId, value, PropertyTable.MainTankId); } }
        private DateTime _LastRubyMadeTime;
        /// <summary>
        /// LastRubyMadeTime and DayChangeTime are plain DateTimes that this class neither advances
        /// nor compares; any step based on them is done by the caller, which then assigns the new
        /// time.
        /// </summary>
        [ProtoMember(29)] public DateTime LastRubyMadeTime { get { return _LastRubyMadeTime; } set { Set(ref _LastRubyMadeTime, value, PropertyTable.LastRubyMadeTime); } }
        private DateTime _DayChangeTime;
        [ProtoMember(30)] public DateTime DayChangeTime { get { return _DayChangeTime; } set { Set(ref _DayChangeTime, value, PropertyTable.DayChangeTime); } }
        private byte _MissionReplaceCount;
        /// <summary>
        /// MissionReplaceCount and the progress bytes below hold 0 to 255; an unchecked cast from a
        /// larger int wraps, e.g. 256 becomes 0, so a caller adding to them should cap the value
        /// before the cast.
        /// </summary>
        [ProtoMember(31)] public byte MissionReplaceCount { get { return _MissionReplaceCount; } set { Set(ref _MissionReplaceCount, value, PropertyTable.MissionReplaceCount); } }
        private byte _FestivalVisitProgress;
        [ProtoMember(32)] public byte FestivalVisitProgress { get { return _FestivalVisitProgress; } set { Set(ref _FestivalVisitProgress, value, PropertyTable.FestivalVisitProgress); } }
        private byte _FestivalCustomVisitProgress;
        [ProtoMember(33)] public byte FestivalCustomVisitProgress { get { return _FestivalCustomVisitProgress; } set { Set(ref _FestivalCustomVisitProgress, value, PropertyTable.FestivalCustomVisitProgress); } }
        private byte _FestivalNewUserSupportProgress;
        [ProtoMember(34)] public byte FestivalNewUserSupportProgress { get { return _FestivalNewUserSupportProgress; } set { Set(ref _FestivalNewUserSupportProgress, value, PropertyTable.FestivalNewUserSupportProgress); } }
        private byte _FestivalReturnUserSupportProgress;
        [ProtoMember(35)] public byte FestivalReturnUserSupportProgress { get { return _FestivalReturnUserSupportProgress; } set { Set(ref _FestivalReturnUserSupportProgress, value, PropertyTable.FestivalReturnUserSupportProgress); } }
        private short _GrowPackageRewardProgress;
        [ProtoMember(36)] public short GrowPackageRewardProgress { get { return _GrowPackageRewardProgress; } set { Set(ref _GrowPackageRewardProgress, value, PropertyTable.GrowPackageRewardProgress); } }
        private int _HordeMaxStage;
        [ProtoMember(37)] public int HordeMaxStage { get { return _HordeMaxStage; } set { Set(ref _HordeMaxStage, value, PropertyTable.HordeMaxStage); } }
        private int _EndlessLastLeagueId;
        [ProtoMember(38)] public int EndlessLastLeagueId { get { return _EndlessLastLeagueId; } set { Set(ref _EndlessLastLeagueId, value, PropertyTable.EndlessLastLeagueId); } }
        private DateTime _EndlessLastPlayTime;
        [ProtoMember(39)] public DateTime EndlessLastPlayTime { get { return _EndlessLastPlayTime; } set { Set(ref _EndlessLastPlayTime, value, PropertyTable.EndlessLastPlayTime); } }
        private int _EndlessMaxDistance;
        /// <summary>
        /// EndlessMaxDistance and its reward index are set independently, so the index doesn't move
        /// when the distance changes.
        /// </summary>
        [ProtoMember(40)] public int EndlessMaxDistance { get { return _EndlessMaxDistance; } set { Set(ref _EndlessMaxDistance, value, PropertyTable.EndlessMaxDistance); } }
        private int _EndlessMaxDistanceRewardIndex;
        [ProtoMember(41)] public int EndlessMaxDistanceRewardIndex { get { return _EndlessMaxDistanceRewardIndex; } set { Set(ref _EndlessMaxDistanceRewardIndex, value, PropertyTable.EndlessMaxDistanceRewardIndex); } }
        private UserTutorial _Tutorial;
        /// <summary>
        /// Tutorial, UserFlag and UserConfigFlag are tracked only when the property itself is
        /// assigned; a change made inside the stored value without reassigning it never passes
        /// through Set and so isn't reported.
        /// </summary>
        [ProtoMember(42)] public UserTutorial Tutorial { get { return _Tutorial; } set { Set(ref _Tutorial, value, PropertyTable.Tutorial); } }
        private UserFlag _UserFlag;
        [ProtoMember(43)] public UserFlag UserFlag { get { return _UserFlag; } set { Set(ref _UserFlag, value, PropertyTable.UserFlag); } }
        private UserConfigFlag _UserConfigFlag;
        [ProtoMember(44)] public UserConfigFlag UserConfigFlag { get { return _UserConfigFlag; } set { Set(ref _UserConfigFlag, value, PropertyTable.UserConfigFlag); } }
        private LocaleCode _Locale;
        /// <summary>
        /// Locale is the LocaleCode that GetNormalChannelName takes, so the user's normal chat
        /// channel name can be built from it and a channel number.
        /// </summary>
        [ProtoMember(45)] public LocaleCode Locale { get { return _Locale; } set { Set(ref _Locale, value, PropertyTable.Locale); } }
        private int _InvitedFriendCount;
        [ProtoMember(46)] public int InvitedFriendCount { get { return _InvitedFriendCount; } set { Set(ref _InvitedFriendCount, value, PropertyTable.InvitedFriendCount); } }
        private int _RemainingQuickPlayCount;
        [ProtoMember(47)] public int RemainingQuickPlayCount { get { return _RemainingQuickPlayCount; } set { Set(ref _RemainingQuickPlayCount, value, PropertyTable.RemainingQuickPlayCount); } }
        private short _SpecialFriendRewardSendCount;
        [ProtoMember(48)] public short SpecialFriendRewardSendCount { get { return _SpecialFriendRewardSendCount; } set { Set(ref _SpecialFriendRewardSendCount, value, PropertyTable.SpecialFriendRewardSendCount); } }
        private int _DesiredFriendRewardSetting;
        [ProtoMember(49)] public int DesiredFriendRewardSetting { get { return _DesiredFriendRewardSetting; } set { Set(ref _DesiredFriendRewardSetting, value, PropertyTable.DesiredFriendRewardSetting); } }
        private string _Comment;
        /// <summary>
        /// Comment and CommentModifyTime are separate properties; setting one doesn't touch the
        /// other, so a caller updating both assigns both and produces two recorded changes.
        /// </summary>
        [ProtoMember(50)] public string Comment { get { return _Comment; } set { Set(ref _Comment, value, PropertyTable.Comment); } }
        private DateTime _CommentModifyTime;
        [ProtoMember(51)] public DateTime CommentModifyTime { get { return _CommentModifyTime; } set { Set(ref _CommentModifyTime, value, PropertyTable.CommentModifyTime); } }
        private short _InventoryExtraSize;
        [ProtoMember(52)] public short InventoryExtraSize { get { return _InventoryExtraSize; } set { Set(ref _InventoryExtraSize, value, PropertyTable.InventoryExtraSize); } }
        private byte _GroupExtraSize;
        [ProtoMember(53)] public byte GroupExtraSize { get { return _GroupExtraSize; } set { Set(ref _GroupExtraSize, value, PropertyTable.GroupExtraSize); } }
        private byte _GroupPostBoxExtraSize;
        [ProtoMember(54)] public byte GroupPostBoxExtraSize { get { return _GroupPostBoxExtraSize; } set { Set(ref _GroupPostBoxExtraSize, value, PropertyTable.GroupPostBoxExtraSize); } }
        private byte _GroupPostBoxExtraTime;
        [ProtoMember(55)] public byte GroupPostBoxExtraTime { get { return _GroupPostBoxExtraTime; } set { Set(ref _GroupPostBoxExtraTime, value, PropertyTable.GroupPostBoxExtraTime); } }
        private int _GuildId;
        /// <summary>
        /// GuildId is an int, while GetGuildChannelName extends long, and an extension method's
        /// receiver isn't widened, so it must be cast first: ((long)GuildId).GetGuildChannelName()
        /// gives "guild.42" for GuildId 42.
        /// </summary>
        [ProtoMember(56)] public int GuildId { get { return _GuildId; } set { Set(ref _GuildId, value, PropertyTable.GuildId); } }
        private short _GuildLevel;
        /// <summary>
        /// GuildLevel is stored apart from GuildId, so nothing here resets it when the guild id
        /// changes.
        /// </summary>
        [ProtoMember(57)] public short GuildLevel { get { return _GuildLevel; } set { Set(ref _GuildLevel, value, PropertyTable.GuildLevel); } }
        private byte _FacebookFriendCountRewardIndex;
        [ProtoMember(58)] public byte FacebookFriendCountRewardIndex { get { return _FacebookFriendCountRewardIndex; } set { Set(ref _FacebookFriendCountRewardIndex, value, PropertyTable.FacebookFriendCountRewardIndex); } }
        private byte _FirstSignInBonusReceived;
        [ProtoMember(59)] public byte FirstSignInBonusReceived { get { return _FirstSignInBonusReceived; } set { Set(ref _FirstSignInBonusReceived, value, PropertyTable.FirstSignInBonusReceived); } }
        private string _RegisterCountry;
        [ProtoMember(60)] public string RegisterCountry { get { return _RegisterCountry; } set { Set(ref _RegisterCountry, value, PropertyTable.RegisterCountry); } }
        private string _EncFacebookId;
        /// <summary>
        /// String properties such as Name, Comment and this one start as null; Set passes null to
        /// the tracker like any other value.
        /// </summary>
        [ProtoMember(61)] public string EncFacebookId { get { return _EncFacebookId; } set { Set(ref _EncFacebookId, value, PropertyTable.EncFacebookId); } }
        private byte _AccountType;
        /// <summary>
        /// AccountType is a raw byte rather than an enum, so any value from 0 to 255 is accepted.
        /// </summary>
        [ProtoMember(62)] public byte AccountType { get { return _AccountType; } set { Set(ref _AccountType, value, PropertyTable.AccountType); } }
        private string _PlatformCode;
        [ProtoMember(63)] public string PlatformCode { get { return _PlatformCode; } set { Set(ref _PlatformCode, value, PropertyTable.PlatformCode); } }
    }
}
