namespace GameCommon.Data
{
    public enum ActiveSkillType
    {
        Heal = 1,
        Mezz,
        Buff,
        Attack,
    }

    public enum AuthType : byte
    {
        // File에서 인증 정보를 읽어서 사용함 - 테스트용
        Impersonation = 1,
        // 봇 인증 - 테스트 및 개발용
        Bot,
        // 이름만으로 인증 - 매우 간단한 인증
        Simple,
        // Guest 인증 - 일반적인 게스트 로그인
        Guest,
        // Google
        Google,
        // Facebook
        Facebook = 7,
        // 애플 게임 센터
        GameCenter,
        GoogleAccount = 4,
        UserCustom = 3,
        Apple = 4,
        AppleID = 4,
        Device = 2,
        FacebookAccount = 2,
        FacebookToken = 3,
        GuestAccount = 3,
        Twitter = 2,
        LegacyGuest = 5,
        TwitterAccount = 5,
        GoogleUser = 7,
        Dortedor = 7,
        GooglePlayGamesNative = 8,
        Line = 13,
        Nintendo = 8,
        GooglePlayGames = 9,
        AppleNative = 10,
        Arai = 11,
        CBT = 12,
        GooglePlayer = 13,
        None = 0,
        Unknown = None,
        GooglePlus = Google,
        Google_GooglePlus = Google,
        AuthType_GooglePlus = Google,
        GooglePlay = Google,
        GooglePlayGame = Google,
        GooglePlayService = Google,
        AuthType_Facebook = Facebook,
        FaceBook = Facebook,
        AUTH_FACEBOOK__LEGACY = Facebook,
        AppleGameCenter = GameCenter,
        Apple_GameCenter = GameCenter,
        AuthType_GameCenter = GameCenter,
        GuestUser = Guest,
        Impersonate = Impersonation,
        TestAccount = Simple,
        UserId = Simple,
        Kakao = 14,
        KakaoJp = 15,
        TencentWeiyun = 16,
        Fg = Guest,
        Garage = 18,
    }

    public enum AwakeningGrade
    {
        None = 0,
        Normal = 1,
        Valuable,
        Rare,
        Legend,
        Two = 2,
        Three = 3,
    }

    public enum AwakeningSkillType
    {
        None = 0,
        AttackPowerUp = 1,
        AttackPowerMultiplyUp,
        SkillUp,
        LeaderSkillUp,
        IncreaseAttackDamage = AttackPowerUp,
        IncreaseSkillCooldown = SkillUp,
    }

    public enum BadActionType : byte
    {
        ObscuredTypeModified = 11,
        DllInjection = 21,
        SpeedHackTypeA = 31,
        SpeedHackTypeB = 32,
        XigncodeHackDetected = 41,
        XigncodeCookieError = 42,
        XigncodeCookieMissed = 43,
        AttackPowerModified = 102,
        CoreHpModified = 103,
        CoreTotalHpModified = 104,
        CoreMaxHpModified = 105,
        PlayTimeModified = 106,
        UnknownUser = 11,
        Setting = 21,
        Login = 31,
        Guild = 32,
        Shop = 41,
        Auth = 42,
        Vip = 43,
        Chat = 102,
        Mail = 103,
        Chest = 104,
        Friend = 105,
        Room = 106,
        HackDetected = 1,
    }

    public enum CharacterClass
    {
        None = 0,
        Archer = 1,
        Mage,
        Gunner,
        Shaman,
        Warrior,
        Cannon,

        // 경험치, 진화, 각성 성장 전용 캐릭터
        Experience = 91,
        Evolution = 92,
        Awaken = 94,
        Transcend = 95,
        Priest = 102,
        Siege = Cannon,
        SoulStone = 96,
        Equip = 97,
        Weapon = 98,
        Wing = 99,
        Rare = 100,
        Epic = 101,
    }

    public enum CharacterElement
    {
        None = 0,
        Neutral = 1,
        Fire,
        Water,
        Wood,
        Earth = 5,
        FIRE = Fire,
        Red = Fire,
        Blue = Water,
        Green = Wood,
        Nature = Wood,
        Physical = Neutral,
        Wind = Wood,
        Dark = 7,
        Holy = 8,
        SpecialBullet = 9,
    }

    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum CharacterTag
    {
        // Gender Tag 100~199
        Female = 100,
        Male,
        Gender3,
        Gender4,

        // Team Tag 200~299
        Saladbowl = 200,
        Saladbowl1,
        Saladbowl2,
        Saladbowl3,
        Saladbowl4,
        Saladbowl5,
        Saladbowl6,
        Saladbowl7,
        Saladbowl8,
        Saladbowl9,
        Saladbowl10,

        Neutral = 230,
        Neutral1,
        Neutral2,
        Neutral3,
        Neutral4,
        Neutral5,
        Neutral6,

        Evil = 260,
        Evil1,
        Evil2,
        Evil3,
        Evil4,
        Evil5,
        Evil6,
        Evil7,
        Evil8,
        Evil9,
        Evil10 = 260,

        // Species Tag 300-399
        Human = 300,
        Animal,
        Plant,
        Dragon,
        Species5,
        Species6,
        Species7,
        Species8,
        Species9,
        Species10,

        // 현금 구매/경험치/진화/각성 캐릭터 900~999
        Tag1 = 900,
        Tag2,
        Tag3,
        Tag4,
        Tag5,
        Tag6,
        Tag7,
        Tag8,
        Tag9,

        // Not Use
        Tag10,
    }

    public enum CoplayType : byte
    {
        None = 0,
        Group = 1,
        GuildMember = 2,
        Adventurer = 3,
        Normal = 0,
        Assist = 1,
        DpsRobbery = 2,
        Rabbit = 3,
        BothLevelUp = 0,
        JobChange = 1,
        Maximum = 2,
        TryCount = 3,
        Friend = Group,
        Guild = GuildMember,
        Adventure = Adventurer,
        Full = Group,
        Simple = GuildMember,
        FullSP = Adventurer,
    }

    public enum DynDataId
    {
        // game, banner 등 콘텐츠
        Game = 1,

        // 이벤트 매출에 참여하는 상품
        Festival = 2,

        // push 알림
        ScheduledNotification = 11,
        TdMaxScore = 1,
        BdMaxScore = 2,
        CompetitionResults = 11,
        WeaponEvolveCount = 1,
        ACCEvolveId = 2,
        AccessoryEvolveCount = 11,
    }

    public enum EndlessGuildLeagueType
    {
        None = 0,
        C = 1,
        B = 2,
        A = 3,
        S = 4,
        Max = 5,
        Bronze = 0,
        Silver = 1,
        Gold = 2,
        Platinum = 3,
        Diamond = 4,
        Master = 5,
        OffSeason = None,
        Beginner = C,
        Normal = C,
        Excellent = A,
        Expert = S,
    }

    // 무한의탑 리그 타입
    public enum EndlessLeagueType
    {
        None = 0,
        Newbie = 1,
        Bronze = 2,
        Silver = 3,
        Gold = 4,
        Platinum = 5,
        Diamond = 6,
        Master = 7,
        Champion = 8,
        Max = 9,
        Send0 = 0,
        Send1 = 1,
        Send2 = 2,
        Send3 = 3,
        Send4 = 4,
        Send5 = 5,
        Send6 = 6,
        Count = 7,
        Minimum = 8,
        Maximum = 9,
        Normal = Newbie,
        Challenger = Champion,
    }

    public enum FestivalFameGachaType
    {
        Normal, // 명예 1회 뽑기
    }

    public enum FestivalRubyGachaType
    {
        // 루비 1회 뽑기
        Normal,
        // 유물 1회 뽑기
        Special,
    }

    public enum FriendRaidRewardType
    {
        None = 0,
        Finder = 1,         // 발견
        Contributor = 2,    // 공헌
        Finisher = 3,       // 처치
        Participant = 4,    // 참여,
        First = Finder,
        Contribution = Contributor,
        Play = Participant,
        Point = Participant,
        RaidTime = 5,
    }

    public enum FriendRaidType
    {
        None = 0,
        Normal = 1,     // 신녀의 레이드
        Elite = 2,      // 정예 레이드,
        Monster_Elite = Elite,
    }

    public enum FriendRewardSenderBonusType
    {
        None = 0,
        RarelyDropCharacterDropRate = 1,    // (중개인)이벤트용 캐릭터 드랍율 증가
        PowerLevelUpRate = 2,
    }

    public enum GoodsType
    {
        None = 0,
        Character = 1,
        CharacterGrade = 2,
        RewardBag = 3,
        SoulStone = 4,
        Stamina = 11,
        Gold = 12,
        Ruby = 13,
        Fame = 14,
        Medal = 15,
        RaidStamina = 16,
        JackpotKey = 18,
        ShopProduct = 21,
        Gacha = 22,
        CharacterPickTicket = 23,
        QuickPlayTicket = 24,
        NameTicket = 31,
        Coin = Gold,
        Honor = 2,
        Rideable = 3,
        AlchemiaCore = 4,
        Weapon = 11,
        Armor = 59,
        Costume = 14,
        Food = 15,
        Charm = 16,
        Exp = 18,
        HeroTicket = 21,
        Stat = 22,
        Parts = 23,
        CatalystResolve = 24,
        Relic = 31,
        Accessory = 32,
        Crystal = Ruby,
        CharacterGacha = CharacterPickTicket,
        StarTicket = JackpotKey,
        Mileage = Fame,
        Box = RewardBag,
        EventRaidStamina = RaidStamina,
        NameOrder = NameTicket,
        Char = Character,
        SoulStoneItem = SoulStone,
        SoulStonePiece = SoulStone,
        SilverCurrency = Medal,
        Point = Ruby,
        Cash = Ruby,
        Invalid = None,
        Unknown = None,
        none = None,
        Free = None,
        Item = 41,
        Generate = 42,
        GrowthSeed = 43,
        Potion = 44,
        StarPiece = 45,
        Skill = 46,
        SlotWarrior = 47,
        ElementPoint = 48,
        CharacterExp = 49,
        Post = 50,
        Random = 51,
        Relief = 52,
        SecretBox = 53,
        BlackStone = 54,
        EventQuickPlayCountNotice = 55,
        AccCrashsaleTicket = 56,
        Enchant = 57,
        RubySubscription = 58,
    }

    public enum LeaderBuffType
    {
        None = 0,
        NoSkill = 1,
        HpRegen = 2,
        HpPlus = 3,
        LootingRange = 4,
        NotSpendSkillSp = NoSkill,
        REGEN_CORE_HP = HpRegen,
    }

    public enum LeaderSkillType
    {
        None = 0,
        Normal = 1,
        ClassHarmony = 2,
        SkillHarmony = 3,
        ElementHarmony = 4,
        Class = ClassHarmony,
        Element = ElementHarmony,
        ActiveSkill = SkillHarmony,
        PowerCharacterTypeA = ClassHarmony,
        PowerCharacterTypeB = SkillHarmony,
        PowerCharacterTypeC = ElementHarmony,
    }

    // 마켓 타입
    public enum MarketType : byte
    {
        None = 0,
        AppleStore = 11,    // 애플 스토어
        GoogleStore = 12,   // 구글 마켓
        OllelStore = 14,    // 올레 마켓
        OZStore = 15,       // 오즈 스토어
        SamsungStore = 16,  // 삼성 마켓
        AppFree = 17,       // 앱프리 마켓
        NStore = 18,        // 엔 스토어
        Unknown = 0,
        Android = 11,
        iOS = 12,
        WebGL = 14,
        Web = 15,
        Admin = 16,
        FromAdmin = 17,
        FromAdminRetention = 18,
        Apple = 11,
        Google = 12,
        KakaoStory = 14,
        Amazon = 15,
        Furcraft = 16,
        SamsungGalaxyApps = 17,
        GFan = 18,
        MarketTypeNone = 0,
        MarketTypeApp = 11,
        MarketTypeCoplay = 12,
        MarketTypeGoogle = 14,
        MarketTypeIos = 15,
        MarketTypeYahoo = 16,
        MarketTypeAmazon = 17,
        MarketTypeOneStore = 18,
        AppStore = AppleStore,
        GoogleMarket = GoogleStore,
        Kakao = 19,
        KakaoJp = 20,
    }

    public enum MissionPeriodType
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        Infinitly = 4,
        Infinite = Infinitly,
        Achievement = Infinitly,
    }

    public enum MissionState
    {
        // Test/Hidden 등의 이유로 사용되지 않음
        Unused = 0,
        Completed = 1,  // 완료
        Test = 2,       // 미리 받기
        Hidden = 3,     // 비밀(보상 받으면 숨김)
        Open = 4,       // 진행중
        Locked = 5,     // 잠김
        RewardReceived = 6,     // 보상 받음
        Critical = 0,
        Complete = 1,
        ContinueCritical = 2,
        ContinueComplete = 3,
        RejectCritical = 4,
        RejectComplete = 5,
        NotActive = 6,
        Available = 7,
        InProgress = 8,
        PendingApproval = 9,
        Approved = 10,
        Rejected = 11,
        Canceled = 12,
        NotAvailable = 13,
        Opened = Open,
        Cleared = Completed,
        Reward = RewardReceived,
        RewardTaken = RewardReceived,
    }

    public enum MissionType
    {
        None = 0,
        StageClear = 1,
        StagePlay = 2,
        StageNoFriendClear = 3,
        StageNoDamageClear = 4,
        StageNoSkillClear = 5,
        StageInTimeClear = 6,
        StageAutoPlayClear = 7,
        RegionAllClear = 8,
        UseActiveSkill = 9,
        RaiseItem = 10,
        EvolveItem = 11,
        AwakenItem = 12,
        TranscendItem = 13,
        CraftItem = 14,
        SellItem = 15,
        GetItem = 16,
        GetCharacter = 17,
        PickReward = 18,
        SpendStamina = 19,
        FriendRequest = 20,
        GroupFriendRequest = 21,
        DeleteGroupFriend = 22,
        Gacha = 23,
        RubyGacha = 24,
        FameGacha = 25,
        GetFriendReward = 26,
        SpendGold = 27,
        BuyProduct = 28,
        QuickPlay = 29,
        AchieveUserLevel = 30,
        MissionComplete = 31,
        Stage = StageClear,
        Raise = RaiseItem,
        Evolve = EvolveItem,
        Awaken = AwakenItem,
        Transcend = TranscendItem,
        Sell = SellItem,
        GachaRoll = Gacha,
        FriendAddOtherUser = FriendRequest,
        ShopBuyItemFromOther = BuyProduct,
        AllowanceReceive = GetItem,
        Stage_Material = 32,
        Stage_SimpleInit = 33,
        DungeonSweep = 34,
        SpecialStage_Clear = 35,
        SpecialStage_Win = 36,
        HordePlay = 37,
        StagePlay_Any = 38,
        LordcraftPlay_Any = 39,
        LordcraftWin_Any = 40,
        PracticePlay_Any = 41,
        PracticeWin_Any = 42,
        Team = 43,
        Card_Collection = 44,
        TributeBurn = 45,
        FriendAddOtherLeader = 46,
        PlazaMessagePost = 47,
        PlazaLikesGive = 48,
        React = 49,
        DailySpecial = 50,
        WeeklySpecial = 51,
        DailyNormal = 52,
        WeeklyNormal = 53,
        MonthlyNormal = 54,
    }

    public enum MonsterBalloonType
    {
        Normal = 0,
        Hesitate = 1,
        Shout = 2,
        Thinking = 3,
        Hesitation = Hesitate,
        Think = Thinking,
    }

    public enum OsType : byte
    {
        IOS = 1,
        Android = 2,
        Tizen = 3,
        Windows = 4,
        None = 0,
        iOS = 1,
        Amazon = 3,
        Wp8 = 4,
        IPhone = 1,
        IPad = 2,
        Andoroid = 3,
        WinPhone = 4,
        MacOSX = 5,
        Aos = Android,
        Ios = IOS,
        IPhonePlayer = IOS,
        Mac = MacOSX,
    }

    public enum RegionSubType
    {
        None = 0,
        Gold = 1,
        Experience = 2,
        Evolution = 3,
        KingSalad = 4,
        CaveOfTraining = 5,
        CounterAttack = 6,
        CounterAttackAndSiege = 7,
    }

    /// <summary>
    /// Field 타입(종류)
    /// Type에 따라 플레이 시 ConfigureField를 부르는 Script가 다르다.
    /// 플레이 시 적용되는 Script와 Controller의 기능은 Content에서 구현하는 것이 맞을 듯.
    /// </summary>
    public enum RegionType
    {
        None = 0,
        Normal = 1,
        Horde = 2,
        Weekly = 3,
        Event = 4,
        Guerrilla = 5,      // 골드던전
        FriendRaid = 6,
        Endless = 7,
        Superior = 8,
        Test = 9,
        HordeBattle = Horde,
        EndlessBattle = Endless,
        Friend = FriendRaid,
        Raid = FriendRaid,
        EventRegion = Event,
        EventScenario = Event,
        Stage = Superior, // NormalRegionDialog reads SuperiorMaxStage for it; its win returns to the stage list
        Adventure = Normal,
        Daily = Weekly,
        Planet = Guerrilla,
        Special = 10,
        Colosseum = 11,
        Encounter = 12,
        Epic = 13,
        ChallengeMode = 14,
        Challenge = 15,
        Gauntlet = 16,
        ARENATOWER = Endless, // PartyController's name for the endless battle (its tag teams)
        Tutorial = 18,
        Extinct = 19,
        Elite = 20,
        GuildRaid = 21,
        Story = 22,
        EventQuest5 = 23,
        SpecialQuest = 24,
        DailyDungeon = 25,
        Episode = 26,
        MiniGame = 27,
        Festival = 28,
        Riukirchen = 29,
        Imperion = 30,
        FantasyIsland = 31,
        Chancirine = 32,
    }

    /// <summary>
    /// 결과코드
    /// - API
    /// </summary>
    public enum ResultCode
    {
        #region 일반

        /// <summary>
        /// 성공
        /// </summary>
        Ok = 1,
        /// <summary>
        /// 실패
        /// </summary>
        Fail = -1,

        #endregion

        #region Client

        /// <summary>
        /// 네트워크 실패
        /// </summary>
        NetworkFail = -100,
        /// <summary>
        /// 요청 실패
        /// </summary>
        RequestFail = -101,
        /// <summary>
        /// 명령이 필요함
        /// </summary>
        CommandRequired = -102,
        /// <summary>
        /// 명령을 찾을 수 없음
        /// </summary>
        CommandNotFound = -103,
        /// <summary>
        /// 세션을 찾을 수 없음
        /// </summary>
        SessionNotFound = -104,

        #endregion

        #region Backend

        /// <summary>
        /// 내부 처리 실패
        /// </summary>
        InternalFail = -10000,
        /// <summary>
        /// Database 연결/처리 실패
        /// </summary>
        DbFail = -10001,
        /// <summary>
        /// Cache(Redis) 연결/처리 실패
        /// </summary>
        CacheFail = -10002,
        /// <summary>
        /// 파라미터 오류
        /// </summary>
        ParameterFail = -10003,
        /// <summary>
        /// 예외 발생
        /// </summary>
        ExceptionOccured = -50003,

        #endregion

        #region 일반 처리

        /// <summary>
        /// 논리적 처리 실패
        /// </summary>
        LogicFail = -20000,
        /// <summary>
        /// Stamina가 부족함
        /// </summary>
        NotEnoughStamina = -20101,
        /// <summary>
        /// RaidStamina가 부족함
        /// </summary>
        NotEnoughRaidStamina = -20102,
        /// <summary>
        /// 재화 부족 - 골드
        /// </summary>
        NotEnoughGold = -20103,
        /// <summary>
        /// 재화 부족 - 루비
        /// </summary>
        NotEnoughRuby = -20104,
        /// <summary>
        /// 재화 부족 - 명예
        /// </summary>
        NotEnoughFame = -20105,
        /// <summary>
        /// Rank가 부족함
        /// </summary>
        NotEnoughRank = -20106,
        /// <summary>
        /// Stage 등급이 부족함
        /// </summary>
        NotEnoughStageGrade = -20107,
        /// <summary>
        /// 재화 부족 - 문페
        /// </summary>
        NotEnoughMedal = -20108,
        /// <summary>
        /// 잭팟키가 부족함
        /// </summary>
        NotEnoughJackpotKey = -20109,
        /// <summary>
        /// VIP 레벨이 부족함
        /// </summary>
        NotEnoughVipLevel = -20110,
        /// <summary>
        /// 할당된 수량이 부족함
        /// </summary>
        NotEnoughQuota = -20111,
        /// <summary>
        /// 소울스톤이 부족함
        /// </summary>
        NotEnoughSoulStone = -20113,
        /// <summary>
        /// 월간 할당량이 부족함
        /// </summary>
        NotEnoughMonthlyQuota = -20114,

        /// <summary>
        /// 데이터베이스에 등록되지 않은 상품임
        /// </summary>
        GainInvalidShopProduct = -20201,
        /// <summary>
        /// 재화 획득 실패 - 인벤토리가 가득차서 아이템을 획득할 수 없음
        /// </summary>
        GainFailedFullInventory = -20202,
        /// <summary>
        /// 재화 획득 실패 - 최대 Gold Over
        /// </summary>
        GainFailedMaxGold = -20203,
        /// <summary>
        /// 재화 획득 실패 - 최대 Fame Over
        /// </summary>
        GainFailedMaxFame = -20204,
        /// <summary>
        /// 재화 획득 실패 - 최대 Stamina Over
        /// </summary>
        GainFailedMaxStamina = -20205,
        /// <summary>
        /// 재화 획득 실패 - 최대 Ruby Over
        /// </summary>
        GainFailedMaxRuby = -20206,
        /// <summary>
        /// 재화 획득 실패 - 최대 Medal Over
        /// </summary>
        GainFailedMaxMedal = -20207,
        /// <summary>
        /// 재화 획득 실패 - 유효하지 않은 재화
        /// </summary>
        GainFailedInvalidGoods = -20208,
        /// <summary>
        /// 재화 획득 실패 - 음수 값
        /// </summary>
        GainFailedNegativeValue = -20209,
        /// <summary>
        /// 재화 획득 실패 - 최대 RaidStamina Over
        /// </summary>
        GainFailedMaxRaidStamina = -20210,
        /// <summary>
        /// 재화 획득 실패 - 최대 잭팟키 Over
        /// </summary>
        GainFailedMaxJackpotKey = -20222,
        /// <summary>
        /// 재화 획득 실패 - 최대 소울스톤 Over
        /// </summary>
        GainFailedMaxSoulStone = -20223,
        /// <summary>
        /// 재화 획득 실패 - 최대 QuickPlayTicket Over
        /// </summary>
        GainFailedMaxQuickPlayTicket = -20224,

        /// <summary>
        /// 유효하지 않은 UserName
        /// </summary>
        UserNameInvalid = -20301,
        /// <summary>
        /// 중복된 UserName
        /// </summary>
        UserNameDuplicate = -20302,
        /// <summary>
        /// 유효하지 않은 팀 이름
        /// </summary>
        TeamNameInvalid = -20303,
        /// <summary>
        /// 팀 대표 캐릭터가 없음
        /// </summary>
        MainTeamLeaderEmpty = -20304,
        /// <summary>
        /// 사용자를 찾을 수 없음
        /// </summary>
        UserNotFound = -20305,
        /// <summary>
        /// 사용자 이름이 변경되지 않음
        /// </summary>
        UserNameNotChanged = -20306,

        /// <summary>
        /// 아직 Stamina 회복 시간이 되지 않음
        /// </summary>
        StaminaRefillNotNow = -20311,
        /// <summary>
        /// 아직 RaidStamina 회복 시간이 되지 않음
        /// </summary>
        RaidStaminaRefillNotNow = -20312,
        /// <summary>
        /// Stamina 회복 시간이 경과되지 않음
        /// </summary>
        StaminaCoolTime = -20313,

        /// <summary>
        /// 초대 쿨타임
        /// </summary>
        InviteCoolTime = -20321,
        /// <summary>
        /// 초대하려는 유저가 이미 초대한 유저임
        /// </summary>
        InviteAlreadyUser = -20322,
        /// <summary>
        /// 친구 요청 쿨타임
        /// </summary>
        FriendCoolTime = -20323,
        /// <summary>
        /// 코멘트 칸이 가득 참
        /// </summary>
        CommentInvalid = -20324,

        /// <summary>
        /// 퀘스트 - 필요한 조건을 충족하지 못해 보상을 받을 수 없음
        /// </summary>
        MissionNotCompleted = -20331,
        /// <summary>
        /// 퀘스트 보상을 이미 받음
        /// </summary>
        MissionRewardAlreadyReceived = -20332,

        /// <summary>
        /// 각성이 되지 않아 수행할 수 없음
        /// </summary>
        AwakeningNotPicked = -20333,

        /// <summary>
        /// 스탯 레벨을 더 올릴 수 없을 때
        /// </summary>
        RaiseStatMaxFail = -20334,

        /// <summary>
        /// 하루 플레이 한계를 넘어섬
        /// </summary>
        PlayLimitExceed = -20341,
        /// <summary>
        /// 스테이지 종료됨 - 퀵플레이를 사용할 수 없음
        /// </summary>
        StageClose = -20342,
        /// <summary>
        /// 일자의 변경이 아직 일어나지 않음
        /// </summary>
        DayChangeNotYet = -20343,

        /// <summary>
        /// 가격이 일치하지 않음
        /// </summary>
        PriceNotMatch = -20401,
        /// <summary>
        /// 구매 한계를 넘어섬
        /// </summary>
        BuyLimitExceed = -20402,
        /// <summary>
        /// 구매가 유효하지 않음
        /// </summary>
        BuyNotEffective = -20403,

        /// <summary>
        /// 판매 중이지 않음
        /// </summary>
        NotOnSale = -20404,
        /// <summary>
        /// 잘못된 결제 방식
        /// </summary>
        PaymentOptionInvalid = -20405,

        /// <summary>
        /// PrePurchaseProduct 을 구입하지 않아 구매할 수 없음
        /// </summary>
        PrePurchaseProductRequired = -20406,

        /// <summary>
        /// Ruby 구독 기간 끝남
        /// </summary>
        RubySubscriptionExpired = -20407,
        /// <summary>
        /// Ruby 구독 보상을 이미 받음
        /// </summary>
        RubySubscriptionAlreadyReceived = -20408,
        /// <summary>
        /// 친구 목록 갱신 쿨타임 초기화가 유효하지 않음
        /// </summary>
        ResetFriendCoolTimeNotEffective = -20409,

        /// <summary>
        /// 스태미너를 가득 채웠습니다
        /// </summary>
        StaminaFulled = -20435,

        /// <summary>
        /// 성장 패키지의 보상을 이미 수령함
        /// </summary>
        GrowPackageRewardAlreadyTaken = -20436,

        CouponC101 = -20437,
        CouponC102 = -20438,
        CouponC103 = -20439,
        CouponC104 = -20440,
        CouponC105 = -20441,
        CouponC106 = -20442,
        CouponC201 = -20443,
        CouponC202 = -20444,
        CouponC203 = -20445,
        CouponC204 = -20446,
        CouponC205 = -20447,
        CouponC206 = -20448,
        CouponC211 = -20449,
        CouponC212 = -20450,
        CouponC213 = -20451,
        CouponC214 = -20452,
        CouponC221 = -20453,
        CouponC222 = -20454,
        CouponC223 = -20455,
        CouponC301 = -20456,

        #endregion

        #region FriendRaid
        FriendRaidNotFound = -20501,
        FriendRaidAlreadyFinished = -20502,
        FriendRaidNotCleared = -20503,
        FriendRaidRewardTimeout = -20504,
        FriendRaidNoRewardToTake = -20505,
        FriendRaidRewardAlreadyTaken = -20506,
        BossHpUnderLimit = -20507,
        #endregion

        #region 친구/그룹

        /// <summary>
        /// 그룹 요청 가능한 대상이 아님
        /// </summary>
        GroupInvalidTarget = -20607,
        /// <summary>
        /// 친구 요청 수락 필요함
        /// </summary>
        GroupNeedConfirm = -20608,
        /// <summary>
        /// 이미 요청함
        /// </summary>
        GroupAlreadyRequested = -20609,
        /// <summary>
        /// 이미 그룹에 포함됨
        /// </summary>
        GroupAlreadyGroup = -20610,
        /// <summary>
        /// 그룹 가득참
        /// </summary>
        GroupFull = -20611,
        /// <summary>
        /// 요청받은 플레이어의 그룹이 가득참
        /// </summary>
        GroupRequesterFull = -20612,
        /// <summary>
        /// 그룹 Delete Cooltime
        /// </summary>
        FriendDeletedRecently = -20614,
        /// <summary>
        /// 그룹 Delete Limit
        /// </summary>
        GroupDeletedLimitExceed = -20615,
        /// <summary>
        /// 유효하지 않은 친구 요청 종류
        /// </summary>
        FriendRequestTypeFail = -20616,
        /// <summary>
        /// Incoming Friend Request List가 가득참 
        /// </summary>
        IncomingFriendRequestFull = -20617,
        /// <summary>
        /// 친구 목록을 찾을 수 없음
        /// </summary>
        FriendNotFound = -20618,
        /// <summary>
        /// 완료되지 않은 친구 목록 정보 동기화 과정
        /// </summary>
        FriendDataNotSynchronized = -20619,
        /// <summary>
        /// 자신의 친구 목록이 가득차서 응답할 수 없음
        /// </summary>
        GroupMyConfirmLimitExceed = -20620,
        /// <summary>
        /// 친구의 친구 목록이 가득차서 응답할 수 없음
        /// </summary>
        GroupFriendConfirmLimitExceed = -20621,

        #endregion

        #region 메일

        NotPermitted = -20701,

        #endregion

        #region 채팅

        /// <summary>
        /// 채팅 채널 가득참
        /// </summary>
        ChatChannelFull = -20801,
        /// <summary>
        /// 이미 채널에 접속함
        /// </summary>
        ChatChannelAlreadyJoined = -20802,

        /// <summary>
        /// 개인 채팅 요청 한계 초과
        /// </summary>
        PrivateChatRequestLimitExceed = -20811,
        /// <summary>
        /// 개인 채팅 요청이 유효하지 않음
        /// </summary>
        PrivateChatRequestInvalid = -20812,
        /// <summary>
        /// 개인 채팅 요청을 이미 보낸 경우 추후 현재 채널도 전달해줘야함
        /// </summary>
        PrivateChatRequestAlreadySent = -20813,
        #endregion

        #region 길드

        GuildNotExist = -20901,

        GuildMemberFull = -20902,

        GuildAlreadyRequested = -20903,

        GuildAlreadyJoined = -20904,

        GuildLeftRecently = -20905,

        GuildNameInvalid = -20906,

        GuildNameDuplicate = -20907,

        GuildNotMember = -20908,

        GuildContributionInvalidGoods = -20909,

        GuildDailyFreeContributionCountExcess = -20910,

        GuildNoticeInvalid = -20911,
        #endregion

        #region 인증

        /// <summary>
        /// 인증(로그인) 실패
        /// </summary>
        AuthenticationFail = -30000,
        /// <summary>
        /// SAUser를 찾을 수 없음
        /// </summary>
        SaNoUser = -30001,
        /// <summary>
        /// 페이스북 인증 실패
        /// </summary>
        FacebookAuthenFail = -30011,

        /// <summary>
        /// 인증 실패 - 연결을 이을 대상 계정이 없음
        /// </summary>
        BindNoSessionFail = -30101,
        /// <summary>
        /// 이전의 데이터를 이전 계정과 연결하는 작업이 불허됨 
        /// </summary>
        BindStubbornFail = -30102,

        /// <summary>
        /// 로그인 실패
        /// </summary>
        LoginFailed = -30200,
        /// <summary>
        /// 사용자 차단됨
        /// </summary>
        UserBanned = -30201,
        /// <summary>
        /// 사용자 삭제됨
        /// </summary>
        UserUnregistered = -30202,
        /// <summary>
        /// xignCode 인증 실패
        /// </summary>
        XignCodeFailed = -30203,

        /// <summary>
        /// 버전이 낮아서 로그인할 수 없음
        /// </summary>
        InvalidClientVersion = -30230,

        /// <summary>
        /// 사용자 정보가 낮아서 로그인할 수 없음
        /// </summary>
        InvalidUserDataVersion = -30231,
        /// <summary>
        /// 구글 계정 연결 시 로그인한 계정이 이미 연결된 계정인 경우
        /// </summary>
        AuthAlreadyBind = -30300,
        #endregion

        #region 결제

        PaymentFail = -40000,

        PaymentInvalidReceipt = -40001,

        PaymentNotExist = -40002,

        PaymentAlreadyGiven = -40003,

        PaymentGivenWithoutReceiptToken = -40004,

        PaymentUnparsableReceipt = -40005,

        PaymentRefunded = -40006,

        PaymentInvalidProduct = -40007,

        #endregion

        #region Nudge

        /// <summary>
        /// 이미 보상을 받음
        /// </summary>
        NudgeRewardAlreadyTaken = -41001,

        #endregion

        #region 운영

        /// <summary>
        /// 서비스 점검중(점검중)
        /// </summary>
        ChannelOffline = -50001,
        /// <summary>
        /// 유저가 접속중이지 않습니다.(점검중)
        /// </summary>
        UserOffline = -50002,
        /// <summary>
        /// 서비스가 오프라인됨(점검중)
        /// </summary>
        ServiceOffline = -50004,

        #endregion,
        Success = Ok,
        SUCCESS = Ok,
        NoError = Ok,
        Application_Success = Ok,
        E_Fail = Fail,
        GameCommonError = Fail,
        AlreadyJoinedChatChannel = ChatChannelAlreadyJoined,
        ERROR_BANNED_USER = UserBanned,
        ERROR_INVALID_VERSION = InvalidClientVersion,
        NotEnoughGeoleGold = -20115,
        RAISE_FAILED_STAT_MAX = RaiseStatMaxFail,
        ReceiptAlreadyExists = PaymentAlreadyGiven,
        ReceiptAlreadyWithdrawn = PaymentRefunded,
        ShopItemCountNotEnoughProduct = NotEnoughQuota,
        ShopProducCheckBuyTypeExceedCount = BuyLimitExceed,
        WebErrorClientNetworkError = NetworkFail,
        INVALID_CONNECTION = NetworkFail,
        UserFriendAlreadyProceeded = GroupAlreadyGroup,
        UserFriendAlreadySentReq = GroupAlreadyRequested,
        UserFriendAlreadyReceivedReq = GroupNeedConfirm,
        ContainsInvalidWord = -20307,
        NotProperWord = ContainsInvalidWord,
        DigestUpdated = -20344,
        UserCannotAddOrDeleteMyself = -20622,
        FriendNotYou = UserCannotAddOrDeleteMyself,
        FRIEND_REQUEST_ERROR_INVALID_REQUEST_ID = -20623,
    }

    public enum SaleStandType
    {
        None = 0,
        Premium = 1,
        Functional = 2,
        Medal = 3,
        Ruby = 4,
        JewelShop = Ruby,
        Coin = Premium,
        VipLevelUp = 5,
    }

    // 이벤트 상품 종류
    public enum ShopProductFestivalType
    {
        None = 0,
        DailyFreeCount = 1,                 // 일일 무료 횟수
        DiscountRate = 2,                   // 할인율
        FirstOrderBonus = 4,                // 첫 구매 보너스
        MedalCharacter = 5,                 // 문페 캐릭터 재발매
    }

    /// <summary>
    /// 상점 상품의 결제형태
    /// </summary>
    public enum ShopProductPaymentOption
    {
        None = 0,
        /// <summary>
        /// 실 화폐
        /// </summary>
        Cash = 1,

        Ruby = 2,
        JackpotKey = 3,
        Fame = 4,
        Gold = 5,
        Medal = 6,
        Currency = Cash,
        ExternalPayment = Cash,
        InAppPurchase = Cash,
        Pay = Cash,
        Real = Cash,
        Receipt = Cash,
    }

    /// <summary>
    /// 상점 상품의 상품 형태
    /// </summary>
    public enum ShopProductType
    {
        Ruby = 100,
        JackpotKey = 120,
        RubySubscription = 200,
        NpcUpgrade = 201,       // Deprecated
        QuickPlayBonus = 202,   // Deprecated
        Package = 300,
        GrowPackage = 301,
        RefillStamina = 400,
        InventorySize = 401,
        Gold = 402,
        ResetFriendsCoolTime = 403,
        ResetRegionPlayCount = 404,
        RechargeQuickPlayCount = 405,
        NameTicket = 406,
        MedalCharacter = 407,
        RubyGacha = 500,
        FameGacha = 501,
        ContinueGame = 602,
        RewardAdditional = 603,
        JackpotBox = 700,
        Coin = 100,
        Diamond = 120,
        PotionLimit = 200,
        PotionRate = 201,
        PotionRanker = 202,
        ItemBoxAuto = 300,
        ItemBoxOut = 301,
        MasterBoltAmount = 400,
        RuneAMagnet = 401,
        RuneBPicker = 402,
        RuneCPusher = 403,
        RuneDStrike = 404,
        RuneEExpander = 405,
        RuneFInvincible = 406,
        RuneGErasor = 407,
        StagePass = 500,
        StagePassGift = 501,
        Item = 602,
        Equip = 603,
        StageTicket = 700,
        Bomb100 = 100,
        Bomb120 = 120,
        Continue200 = 200,
        Continue201 = 201,
        Continue202 = 202,
        DistanceUp = 300,
        DistanceUp2 = 301,
        LifeBuy = 400,
        Appstore401 = 401,
        Appstore402 = 402,
        Appstore403 = 403,
        Appstore404 = 404,
        Appstore405 = 405,
        Appstore406 = 406,
        Appstore407 = 407,
        TicketBuy500 = 500,
        TicketBuy501 = 501,
        HeldEmblem602 = 602,
        HeldEmblem603 = 603,
        CharaGacha = 700,
        ActionPointRefill = RefillStamina,
        BoardSizeUp = InventorySize,
        GoldCharge = Gold,
        FriendWaitProductReset = ResetFriendsCoolTime,
        NicknameChangeCard = NameTicket,
        RubyAddTo = Ruby,
        KeyAddTo = JackpotKey,
        Cash = Ruby,
        SubscriptionItem = RubySubscription,
        GachaNew = RubyGacha,
        CharacterJackpot = JackpotBox,
        SinglePackage = Package,
        GachaMedal = 800,
        FameGachaDiscount = 801,
        Premium = 802,
        RevivalPackage = 803,
        BeginnerPackage = 804,
        ActivityPackage = 805,
        CharacterPackage = 806,
        GoldPackage = 807,
        EnhancePack = 808,
    }

    public enum StageMonsterBuffType
    {
        None = 0,
        AttackBuff = 1,
        HpBuff = 2,
        ElementResist = 3,
        ClassResist = 4,
        ImmuneCC = 5,
        ImmuneSkill = 6,
    }

    public enum StageRewardIconType
    {
        None = 0,
        Experience = 1,
        Evolution = 2,
        Gold = 3,
    }

    public enum TankStatType
    {
        Armor = 0,
        WaveHeal = 1,
        SkillLevel = 2,
        NearDamageReduce = 3,
        FarDamageReduce = 4,
        BigDamageReduce = 5,
        SmallDamageReduce = 6,
        KeyChance = 7,
        CoolDownCharge = 8,
        HpBonus = 9,
        HpDrain = 10,
        SkillDamageMultiplier = 11,
        SkillCoolTimeReduce = 12,
        RESIST_ARMOR = Armor,
        WAVE_HEAL = WaveHeal,
        SKILL_LEVEL = SkillLevel,
        Skill = SkillLevel,
        NEAR_DAMAGE_REDUCE = NearDamageReduce,
        REDUCE_NEAR_DAMAGE = NearDamageReduce,
        FAR_DAMAGE_REDUCE = FarDamageReduce,
        REDUCE_FAR_DAMAGE = FarDamageReduce,
        BIG_DAMAGE_REDUCE = BigDamageReduce,
        REDUCE_BIG_DAMAGE = BigDamageReduce,
        SMALL_DAMAGE_REDUCE = SmallDamageReduce,
        REDUCE_SMALL_DAMAGE = SmallDamageReduce,
        HP_BONUS = HpBonus,
        HP_DRAIN = HpDrain,
        SKILL_DAMAGE_MULTIPLIER = SkillDamageMultiplier,
        SKILL_COOL_TIME_REDUCE = SkillCoolTimeReduce,
        INCREASE_ACTIVE_SKILL_CHARGE = CoolDownCharge,
        ExtraCoin = 13,
        ProtectiveBarrier = 14,
    }
}
