// Enums of the user model. Where the serializer pieces fix a name to a wire number, that number is the
// value; the names the game code uses beside them are aliases of those values, so every value the game
// sets goes over the wire.
using System;

namespace GameCommon.Model
{
    /// <summary>
    /// Each tutorial step is one bit. Aliases share the bit of the step they name, so setting
    /// RaiseAndSell sets the same bit as Raise.
    /// </summary>
    [Flags]
    public enum UserTutorial
    {
        None = 0,
        Start = 1 << 0,
        Team = 1 << 1,
        Raise = 1 << 2,
        Evolve = 1 << 3,
        RubyGachaPrepare = 1 << 4,
        RubyGacha = 1 << 5,
        RegionBoss = 1 << 6,
        AddGroup = 1 << 7,
        Guild = 1 << 8,
        /// <summary>
        /// Bits 9 and 21 have no name of their own, because RaiseAndSell and AutoPlaySkillGuide
        /// reuse the bits of Raise and AutoPlay.
        /// </summary>
        RaiseAndSell = Raise,
        Tank = 1 << 10,
        SpecialStage = 1 << 11,
        FriendRaid = 1 << 12,
        Transcend = 1 << 13,
        SoulStone = 1 << 14,
        Horde = 1 << 15,
        Awaken = 1 << 16,
        SuperiorStage = 1 << 17,
        Endless = 1 << 18,
        EventStage = 1 << 19,
        AutoPlay = 1 << 20,
        AutoPlaySkillGuide = AutoPlay,
        Item = 1 << 22,
        Inventory = 1 << 23,
        AppReview = 1 << 24,
        /// <summary>
        /// These two names equal RubyGacha and Guild, so testing either name checks the same bit.
        /// </summary>
        COMPLETE_GACHABYTIME = RubyGacha,
        Tutorial_Guild = Guild,
    }

    [Flags]
    public enum UserFlag
    {
        None = 0,
        FirstFreeStaminaRefill = 1 << 0,
        FirstFreeContinue = 1 << 1,
        RubySubscriptionReward = 1 << 2,
    }

    [Flags]
    public enum UserConfigFlag : short
    {
        None = 0,
        Music = 1 << 0,
        Sound = 1 << 1,
        ScreenAlways = 1 << 2,
        VibrationOn = 1 << 3,
        ReceiveNotification = 1 << 4,
        ReceiveNightNotification = 1 << 5,
        BlockRequest = 1 << 6,
        BlockWhisper = 1 << 7,
        RequestAsking = 1 << 8,
        WhisperAsking = 1 << 9,
        PhotoPublic = 1 << 10,
        ReceiveNotificationFriendRaid = 1 << 11,
        ReceiveNotificationHordeRankingEnd = 1 << 12,
        ReceiveNotificationStaminaRefill = 1 << 13,
        ReceiveNotificationTakeRubySubscription = 1 << 14,
        /// <summary>
        /// 1 &lt;&lt; 15 is 32768, which is beyond short's range. unchecked wraps it to -32768, so
        /// any value with this flag set is negative.
        /// </summary>
        UseFacebookProfilePhoto = unchecked((short)(1 << 15)),

        /// <summary>
        /// Aliases share the values of the flags they follow. Enum.ToString returns one of the
        /// names for a shared value, so which of the two it prints is not fixed.
        /// </summary>
        MusicOn = Music,
        SoundOn = Sound,
        SleepOff = ScreenAlways,
        PushOn = ReceiveNotification,
        PushNightOn = ReceiveNightNotification,
        ReceivePushAtNight = ReceiveNightNotification,
        AllowHordeRankingEndPushNotification = ReceiveNotificationHordeRankingEnd,
        AllowStaminaRefillPushNotification = ReceiveNotificationStaminaRefill,
        AllowTakeRubySubscriptionPushNotification = ReceiveNotificationTakeRubySubscription,
    }

    public enum UserPermission : byte
    {
        Public = 0,
        Developer = 1,
        // The offline user's (OfflineHelper): the permission checks know Developer only.
        Admin = Developer,
        /// <summary>
        /// Admin and Development both equal Developer (1), so a check against any of the three
        /// passes for the same stored value.
        /// </summary>
        Development = Developer,
    }

    // Three bits per stage in UserContext.StageGrades.
    public enum UserStageGrade
    {
        /// <summary>
        /// The eight values 0 to 7 fill three bits exactly.
        /// </summary>
        None = 0,
        D = 1,
        C = 2,
        B = 3,
        A = 4,
        S = 5,
        SS = 6,
        SSS = 7,
        NotCleared = None,
        /// <summary>
        /// Great equals A (4), and Excellent and SGrade equal S (5).
        /// </summary>
        Great = A,
        Excellent = S,
        SGrade = S,
    }

    public static class UserStageGradeExtensions
    {
        public static string GetString(this UserStageGrade grade)
        {
            // The enum values run from 0 to 7 with no gaps, so they index GradeNames directly. A
            // value cast from outside that range falls back to the enum's ToString, so 9 prints
            // "9".
            int index = (int)grade;
            return index >= 0 && index < GradeNames.Length ? GradeNames[index] : grade.ToString();
        }

        /// <summary>
        /// The order here must follow the enum values, so None (0) shows "-".
        /// </summary>
        private static readonly string[] GradeNames = { "-", "D", "C", "B", "A", "S", "SS", "SSS" };
    }

    // Two bits per card in UserContext.Cards.
    public enum UserCardState
    {
        /// <summary>
        /// Values 0 to 2 fit in the card's two bits.
        /// </summary>
        NeverCollected = 0,
        FirstAchieved = 1,
        MaxLevelAchieved = 2,
        None = NeverCollected,
        MaxLevel = MaxLevelAchieved,
    }

    public enum UserTeamType
    {
        Normal = 0,
        Endless = 1,
        /// <summary>
        /// Common equals Normal, so both names store 0.
        /// </summary>
        Common = Normal,
    }

    /// <summary>
    /// The wire numbers have gaps: 6 to 10, 27 to 30, 36 to 50, 60, and 64 to 254. An alias reuses
    /// an existing number, so a post sent as Gift is stored as Login (16).
    /// </summary>
    public enum PostSendReason
    {
        Unknown = 0,
        Server = 1,
        Deploy = 2,
        Period = 3,
        Batch = 4,
        MissionAchieve = 5,
        GoldGacha = 11,
        FriendPoint = 12,
        StepCourse = 13,
        SuperRareGacha = 14,
        GachaStepup = 15,
        Login = 16,
        Rank = 17,
        EventParam = 18,
        EventTask = 19,
        EventBingo = 20,
        Ranking = 21,
        RankingIndividual = 22,
        RankingIndividualAggregated = 23,
        RankingIndividualEnergy = 24,
        RankingGuild = 25,
        RankingGuildEvent = 26,
        RankingGuildEventRealtime = 31,
        RankingGuildBattle = 32,
        RankingGuildBattleRealtime = 33,
        RankingUnionBattle = 34,
        RankingUnionBattleRealtime = 35,
        EventFacility = 51,
        EventRaidMulti = 52,
        EventRaidScore = 53,
        BattleStamina = 54,
        EventGacha = 55,
        BattleLogReview = 56,
        EventBuyArm = 57,
        EventDelivery = 58,
        EventBigger = 59,
        EventMonsterDungeon = 61,
        EventCarnival = 62,
        Campaign = 63,
        Other = 255,

        /// <summary>
        /// Only the number is stored. Once a value is read back, Compensation cannot be told from
        /// Deploy, and the same holds for each alias and its target.
        /// </summary>
        Compensation = Deploy,
        Achieve = MissionAchieve,
        ByGood = FriendPoint,
        BySpecialFriend = StepCourse,
        MegaGacha = SuperRareGacha,
        Gift = Login,
        VipLevelUp = Rank,
        DailyJackpotKey = Period,
        DailyQuickPlayTicket = Batch,
        Shop = EventGacha,
        BuyShopProduct = EventBuyArm,
        FirstOrderBonus = EventBigger,
        Survey = Campaign,
        Etc = Other,
    }

    /// <summary>
    /// The wire numbers run from 0 to 45, except 20.
    /// </summary>
    public enum PostCommentType
    {
        Normal = 0,
        NetBattle = 1,
        Epoch = 2,
        GuildBuilding = 3,
        FieldBoss = 4,
        Tournament = 5,
        ColloseumBet = 6,
        ColloseumWinCoin = 7,
        ColloseumSpecialReward = 8,
        EventRaid = 9,
        Variety = 10,
        GuildMassive = 11,
        NetBattleRevenge = 12,
        PvpBox = 13,
        ColloseumShopBuy = 14,
        TowerWin = 15,
        MasterOrb = 16,
        EventDelivery = 17,
        ExpeditionLend = 18,
        ExpeditionWin = 19,
        ClassAdvent = 21,
        EventBurst = 22,
        FikaChainAdd = 23,
        FikaComplete = 24,
        PvpMultiReward = 25,
        Trade = 26,
        PrizeBuyGacha = 27,
        PrizeBuyStage = 28,
        EventTotalLogin = 29,
        CardRegionWin = 30,
        EventDeliveryAo = 31,
        OfferWallClientReward = 32,
        EventBonusRoulette = 33,
        PvpLveBingo = 34,
        EventRandomSail = 35,
        EventDriftBottle = 36,
        EventShareReward = 37,
        EventBingo = 38,
        GachaStepupBonus = 39,
        PvpMultiBonus = 40,
        EventSpin = 41,
        Other = 42,
        EventUnbonded = 43,
        GuildBossUnbonded = 44,
        EventBingo2 = 45,

        /// <summary>
        /// ShopProduct equals Trade (26) and BuyShopProduct equals PrizeBuyGacha (27).
        /// UserPost.GetComment matches on the alias names, so a post stored with Trade still gets
        /// the shop text.
        /// </summary>
        None = Normal,
        ShopProduct = Trade,
        BuyShopProduct = PrizeBuyGacha,
        DailyJackpotKey = EventTotalLogin,
        DailyQuickPlayTicket = OfferWallClientReward,
        VipLevel = MasterOrb,
    }
}
