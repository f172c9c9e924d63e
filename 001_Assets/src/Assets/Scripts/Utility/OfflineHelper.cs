/*
 * Builds a complete local game session with no server connection, filling the global state in G
 * with a fixed user, inventory, teams, friends, guild, mail and friend raids. Init drives the
 * whole sequence: it loads tables, settings and sounds, starts the loading screen and auth lookup,
 * runs the Init* builders, and finally starts chat and loads the font. InitUser has to run first,
 * because the later builders add items through G.Uc, read G.Uc.Items and G.Uc.Friends, and write
 * to G.Uc.Friends and G.Uc.Posts. Several builders also call GainItemWithAwakeningIds, so the
 * inventory keeps growing after InitUser returns.
 */
using Core;
using Core.Utility;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using TemplateTable;
using TrackableData;
using UnityEngine;

public static class OfflineHelper
{
    /// <summary>
    /// Does nothing if either G.Comm or G.Uc is already set, so it cannot overwrite a connected or
    /// already built session. Only those two fields are checked; every other global it touches is
    /// reassigned without a check.
    /// </summary>
    public static void Init()
    {
        if (G.Comm != null || G.Uc != null)
            return;

        G.MainContext = new MainContext();
        // An endpoint that is already set is kept, and one is built from BuildSetting.ServerName
        // only when the field is null.
        G.ServerEndPoint = G.ServerEndPoint ?? new ServerEndPointData(BuildSetting.ServerName);

        // A settings failure is only logged, and the rest of the setup still runs on whatever did
        // load.
        if (!LoadGameData())
            G.Logger.Error("GameSettings failed to initialize.");

        LoadSound();
        
        G.LoadingScreenManager.Init();
        G.SocialPlatformManager.GetAuthToken(AuthType.Guest); // no login: the saved auth map (none), as a login reads it
        // Must come before InitFriends, InitGuild, InitPost and InitFriendRaid, since each of them
        // reads or writes G.Uc, which is created here.
        InitUser();
        InitFriends();
        InitGuild();
        InitPost();
        InitFriendRaid();
        // The chat steps run after the user and friend data exist, in the order load tip, reset
        // status, join channel.
        G.ChatManager.LoadTip();
        G.ChatManager.ResetStatus();
        G.ChatManager.JoinChannel();

        LocalizationManager.LoadFont();
    }

    /// <summary>
    /// The planning tables are loaded through ResourceManager before G.LoadGameSettings runs, and
    /// the same postfix goes to both. The result reports only whether the settings loaded; the
    /// table load returns nothing that is checked.
    /// </summary>
    public static bool LoadGameData(string postfix = null)
    {
        // 기획 테이블 
        ResourceManager.LoadGameData(postfix);

        return G.LoadGameSettings(postfix);
    }

    /// <summary>
    /// Loads two named audio controllers, "UI" and "SFX_CutScene", with the same true flag.
    /// </summary>
    public static void LoadSound()
    {
        G.ResourceManager.LoadAudioController("UI", true);
        G.ResourceManager.LoadAudioController("SFX_CutScene", true);
    }

    /// <summary>
    /// Creates a fresh user context with admin permission, fixed currencies and stage progress, and
    /// empty trackable collections, then fills the items, teams and tanks. The Init guard ensures
    /// G.Uc was null before this runs. MainItemId is 1, and InitGuild later looks up G.Uc.Items by
    /// that key, so one of the items gained here must end up stored under key 1.
    /// </summary>
    static void InitUser()
    {
        G.Uc = new TrackableUserContext
        {
            User = new TrackableUserData
            {
                Permission = UserPermission.Admin,
                Name = Nls.Str("오프라인"),
                Rank = 1,
                Level = 7,
                Exp = 12,
                VipLevel = 0,
                Stamina = 30,
                RaidStamina = 10,
                Fame = 100,
                Gold = 1000,
                RubyEvent = 10,
                RubyCash = 0,
                MainTankId = GameRule.Data.TankInitial,
                MaxStage = 200701,
                MainStage = 200701,
                MainItemId = 1,
                MainTeamId = 1,
                InventoryExtraSize = 20,
                HordeMaxStage = 208002,
                Locale = LocaleCode.KoKR,
                RegisterCountry = "KR"
            },
            Items = new TrackableDictionary<int, UserItem>(),
            Teams = new TrackableDictionary<byte, UserTeam>(),
            Tanks = new TrackableDictionary<int, UserTank>(),
            Cards = new TrackableDictionary<byte, long>(),
            Missions = new TrackableDictionary<int, UserMission>(),
            RegionPlayCounts = new TrackableDictionary<int, short>(),
            ShopProductBuyCounts = new TrackableDictionary<short, short>(),
            StageGrades = new TrackableDictionary<byte, long>()
        };

        // Stores int.MaxValue (0x7FFFFFFF), which sets every bit below the sign bit in the
        // tutorial value.
        G.Uc.User.Tutorial = (UserTutorial)int.MaxValue;

        // The level is read from Character.Table, so this item has the character's maximum level.
        // The five ids fill awakening slots 1 to 5 in order, so slot 1 gets 130016 and slot 5 gets
        // 130012.
        GainItemWithAwakeningIds(10006423, (short)Character.Table[10006423].MaxLevel, 0, 130016, 130015, 130014, 130013, 130012);
        GainItemWithAwakeningIds(10006423, 1, 10, 130011, 130010, 130009, 130008, 130007);
        GainItemWithAwakeningIds(10006423, 1, 2, 130006, 130005, 130004, 130003, 130002);
        // The same id can fill several slots, so slots 1 to 3 all hold 130016 here.
        GainItemWithAwakeningIds(10006423, 1, 0, 130016, 130016, 130016);
        GainItemWithAwakeningIds(10006423, 1, 0, 130001);

        // Uses the plain GainItem overload, so this copy gets no awakening ids.
        G.Uc.GainItem(10006423, (short)Character.Table[10006423].MaxLevel, 0);
        
        // Each team needs exactly four member entries. Teams 1 to 6 and teams 11 to 16 are
        // separate team ids that reuse mostly the same layouts.
        SetUserTeam(1, "첫번째 팀", new int[] { 1, 2, 3, 4 });
        SetUserTeam(2, "기타 등등", new int[] { 5, 6, 0, 0 });
        SetUserTeam(3, "팀3", new int[] { 7, 8, 0, 0 });
        SetUserTeam(4, "팀4", new int[] { 0, 9, 10, 0 });
        SetUserTeam(5, "팀5", new int[] { 0, 0, 11, 12 });
        SetUserTeam(6, "팀6", new int[] { 13, 0, 0, 14 });
    
        SetUserTeam(11, "첫번째 팀", new int[] { 1, 2, 3, 4 });
        SetUserTeam(12, "기타 등등", new int[] { 5, 6, 0, 0 });
        SetUserTeam(13, "팀3", new int[] { 7, 0, 0, 0 });
        SetUserTeam(14, "팀4", new int[] { 8, 0, 0, 0 });
        SetUserTeam(15, "팀5", new int[] { 9, 0, 0, 0 });
        SetUserTeam(16, "팀6", new int[] { 0, 0, 0, 0 });

        // Tanks are added as key/value pairs keyed by tank id. Each id here appears only once.
        var a = new KeyValuePair<int, UserTank>(180001, new UserTank(0, 0));
        G.Uc.Tanks.Add(a);
        a = new KeyValuePair<int, UserTank>(180003, new UserTank(8, 0));
        G.Uc.Tanks.Add(a);
        a = new KeyValuePair<int, UserTank>(180005, new UserTank(4, 0));
        G.Uc.Tanks.Add(a);

        G.Uc.GainItem(10003531);
        G.Uc.GainItem(10005522);
        G.Uc.GainItem(10006422);
        G.Uc.GainItem(10006221);
        // Adds to the value already in the new user data rather than setting it.
        G.Uc.User.RemainingQuickPlayCount += 10;

        // Runs five times. Each pass makes one max-level 10007532 call and two calls each for
        // 10003231 and 10005742, so those make 5, 10 and 10 GainItem calls in total.
        for (int i = 0; i < 5; ++i)
        {
            G.Uc.GainItem(10007532, (short)Character.Table[10007532].MaxLevel);
            G.Uc.GainItem(10003231);
            G.Uc.GainItem(10003231);
            G.Uc.GainItem(10005742);
            G.Uc.GainItem(10005742);
        }

        G.Uc.GainItem(10000342);
        G.Uc.GainItem(10000343);
        G.Uc.GainItem(10000521);
        G.Uc.GainItem(10001533);
        G.Uc.GainItem(10008921);
        G.Uc.GainItem(10008931);
        G.Uc.GainItem(10008941);

        // The first call uses the overload with no count. The others pass counts of 10, 100, 200
        // and 300.
        G.Uc.GainSoulStone(50005521);
        G.Uc.GainSoulStone(50007531, 10);
        G.Uc.GainSoulStone(50005241, 100);
        G.Uc.GainSoulStone(50006631, 200);
        G.Uc.GainSoulStone(50005741, 300);
    }

    /// <summary>
    /// Builds a UserItem stamped with Clock.ServiceNow at the given level and power level, with
    /// zero for the other numeric fields. SetAwakeningId returns a new value that is assigned back
    /// to userItem, so dropping that assignment would lose every awakening id. Slots are 1-based:
    /// array index i goes to slot i + 1. The item is added to G.Uc, and the Value of the GainItem
    /// result is returned, which callers use to read AwakeningData.
    /// </summary>
    static UserItem GainItemWithAwakeningIds(int characterId, short level, short powerLevel, params int[] awakeningIds)
    {
        var userItem = new UserItem(Clock.ServiceNow, characterId, 0, level, 0, powerLevel, 0, 0, 0);

        for (int i = 0; i < awakeningIds.Length; i++)
            userItem = userItem.SetAwakeningId(i + 1, awakeningIds[i]);

        return G.Uc.GainItem(userItem).Value;
    }

    /// <summary>
    /// Returns without a change if members is null or does not have exactly four entries. A team id
    /// that already exists is replaced through the indexer.
    /// </summary>
    static void SetUserTeam(byte teamId, string teamName, params int[] members)
    {
        if (members == null || members.Length != 4)
            return;

        G.Uc.Teams[teamId] = new UserTeam(teamName, members);
    }

    /// <summary>
    /// Registers auth entries Auth1 to Auth20, each named AuthUser plus its number and given an
    /// empty photo URL. It then adds friends with uids 1 to 6, one friend digest for each, and
    /// pending requests from uids 1 to 4.
    /// </summary>
    static void InitFriends()
    {
        G.AuthFriendMap = new Dictionary<string, AuthFriendInfo>();
        for (int i = 1; i <= 20; i++)
        {
            string authId = "Auth" + i;

            G.AuthFriendMap[authId] = new AuthFriendInfo
            {
                Name = "AuthUser" + i,
                PhotoUrl = String.Empty,
            };
        }

        G.Uc.Friends = new TrackableDictionary<int, UserFriend>();
        // Friends 1 to 3 pass DateTime.MinValue as the first timestamp, while friends 4 to 6 pass
        // Clock.ServiceNow. The other arguments are the same for all six.
        G.Uc.Friends[1] = new UserFriend(DateTime.MinValue,
                                                 0,
                                                 Clock.ServiceNow,
                                                 (byte)0);

        G.Uc.Friends[2] = new UserFriend(DateTime.MinValue,
                                                 0,
                                                 Clock.ServiceNow,
                                                 (byte)0);

        G.Uc.Friends[3] = new UserFriend(DateTime.MinValue,
                                                 0,
                                                 Clock.ServiceNow,
                                                 (byte)0);

        G.Uc.Friends[4] = new UserFriend(Clock.ServiceNow,
                                                 0,
                                                 Clock.ServiceNow,
                                                 (byte)0);

        G.Uc.Friends[5] = new UserFriend(Clock.ServiceNow,
                                                 0,
                                                 Clock.ServiceNow,
                                                 (byte)0);
        
        G.Uc.Friends[6] = new UserFriend(Clock.ServiceNow,
                                                 0,
                                                 Clock.ServiceNow,
                                                 (byte)0);

        // Starts with no sent requests and four received ones. Requests 1 and 2 have type Request,
        // and requests 3 and 4 have type Invite. Their uids match friend keys 1 to 4.
        G.FriendRequest = new FriendRequestData
        {
            SentRequests = new List<FriendRequestData.FriendRequest>(),
            ReceivedRequests = new List<FriendRequestData.FriendRequest>()
        };

        G.FriendRequest.ReceivedRequests.Add(new FriendRequestData.FriendRequest
        {
            RequestId = 1,
            Type = FriendRequestType.Request,
            Uid = 1,
        });

        G.FriendRequest.ReceivedRequests.Add(new FriendRequestData.FriendRequest
        {
            RequestId = 2,
            Type = FriendRequestType.Request,
            Uid = 2,
        });

        G.FriendRequest.ReceivedRequests.Add(new FriendRequestData.FriendRequest
        {
            RequestId = 3,
            Type = FriendRequestType.Invite,
            Uid = 3,
        });

        G.FriendRequest.ReceivedRequests.Add(new FriendRequestData.FriendRequest
        {
            RequestId = 4,
            Type = FriendRequestType.Invite,
            Uid = 4,
        });

        // These calls also add five more level-1 items to the user's own inventory. Here they are
        // used only to get packed AwakeningData values for the friend digests.
        UserItem mainItem1 = GainItemWithAwakeningIds(10006423, 1, 0, 130016, 130015, 130014, 130013, 130012);
        UserItem mainItem2 = GainItemWithAwakeningIds(10006423, 1, 0, 130011, 130010, 130009, 130008, 130007);
        UserItem mainItem3 = GainItemWithAwakeningIds(10006423, 1, 0, 130006, 130005, 130004, 130003, 130002);
        UserItem mainItem4 = GainItemWithAwakeningIds(10006423, 1, 0, 130016, 130016, 130016);
        UserItem mainItem5 = GainItemWithAwakeningIds(10006423, 1, 0, 130001);
        
        SetFriendUserDigestData(1, "Auth1", "UserA", 1, 200203, 10003341, mainItem1.AwakeningData);
        SetFriendUserDigestData(2, "Auth2", "UserB", 1, 200201, 10000821, mainItem2.AwakeningData);
        SetFriendUserDigestData(3, "Auth3", "UserC", 1, 200201, 10003221, mainItem3.AwakeningData);
        SetFriendUserDigestData(4, "Auth4", "UserD", 1, 200201, 10005521, mainItem4.AwakeningData);
        SetFriendUserDigestData(5, "Auth5", "UserE", 1, 200202, 10004341, mainItem5.AwakeningData);
        // The sixth friend leaves out the awakening argument, so its digest stores the default of
        // 0.
        SetFriendUserDigestData(6, "Auth6", "UserF", 1, 200202, 10001641);
    }

    /// <summary>
    /// Builds guild 1 with leader uid 7 and a member list that includes uids 7, 8 and 9, friends 1
    /// and 5, and the user's own G.Uid. It then caches digests for the user and for uids 7 to 9.
    /// The three GainItemWithAwakeningIds calls add three more items to the user's inventory.
    /// </summary>
    static void InitGuild()
    {
        UserItem mainItem1 = GainItemWithAwakeningIds(10006423, 1, 0, 130016, 130015, 130014, 130013, 130012);
        UserItem mainItem2 = GainItemWithAwakeningIds(10006423, 1, 0, 130011, 130010, 130009, 130008, 130007);
        UserItem mainItem3 = GainItemWithAwakeningIds(10006423, 1, 0, 130006, 130005, 130004, 130003, 130002);

        G.Guild = new GuildContext()
        {
            GuildId = 1,
            GuildDigestData = new GuildDigestData()
            {
                GuildId = 1,
                Name = "test",
                Notice = "Hello World",
                Level = 1,
                Reputation = 0,
                AutoApproval = false,
                MemberCount = 5,
                LeaderUid = 7
            },
            GuildMembers = new List<GuildMemberDigest>()
            {
                new GuildMemberDigest()
                {
                    // Register times come from DateTime.Now, the device's local clock, not
                    // Clock.ServiceNow. The offsets run from 12 days ago up to the current time.
                    Uid = 7, Contribution = 10, RegisterTime = DateTime.Now - TimeSpan.FromHours(1)
                },
                new GuildMemberDigest()
                {
                    Uid = 8, Contribution = 10, RegisterTime = DateTime.Now - TimeSpan.FromDays(12)
                },
                new GuildMemberDigest()
                {
                    Uid = 9, Contribution = 10, RegisterTime = DateTime.Now
                },
                new GuildMemberDigest()
                {
                    Uid = 1, Contribution = 10, RegisterTime = DateTime.Now - TimeSpan.FromHours(4)
                },
                new GuildMemberDigest()
                {
                    Uid = 5, Contribution = 10, RegisterTime = DateTime.Now - TimeSpan.FromMinutes(10)
                },
                new GuildMemberDigest()
                {
                    Uid = G.Uid, Contribution = 10, RegisterTime = DateTime.Now - TimeSpan.FromSeconds(10)
                }
            },
            JoinRequests = new List<GuildJoinRequest>(),
            UserJoinRequests = new List<GuildUserJoinRequest>()
        };

        // The user's guild id and level must match the GuildContext built above.
        G.Uc.User.GuildId = 1;
        G.Uc.User.GuildLevel = 1;

        // 내 Mainitem의 Awakening 수치를 받아서 세팅해준다
        var userItem = G.Uc.Items[G.Uc.User.MainItemId];
        // Reads G.Uc.Items by MainItemId, so it depends on InitUser having stored an item under
        // that key. The user's digest is cached under the MyGuildMember type, unlike the others.
        G.UserDigestCache.Set(
            new UserDigestData()
            {
                Uid = G.Uid,
                Name = G.Uc.User.Name,
                Rank = G.Uc.User.Rank,
                MainStage = G.Uc.User.MainStage,
                Comment = G.Uc.User.Comment,

                MainItemCharacterId = userItem.CharacterId,
                MainItemLevel = userItem.Level,
                MainItemPowerLevel = userItem.PowerLevel,
                MainItemAwakeningData = userItem.AwakeningData
            }, UserDigestCache.DataType.MyGuildMember);




        // Uses the friend helper, so the digests for uids 7 to 9 are cached under the MyFriend
        // type even though they are guild members.
        SetFriendUserDigestData(7, "Auth7", "UserG", 1, 200203, 10003341, mainItem1.AwakeningData);
        SetFriendUserDigestData(8, "Auth8", "UserH", 1, 200201, 10000821, mainItem2.AwakeningData);
        SetFriendUserDigestData(9, "Auth9", "UserI", 1, 200201, 10003221, mainItem3.AwakeningData);
    }


    /// <summary>
    /// Caches a digest with main item level 1 and power level 0 whatever the caller passes. The
    /// comment is the name plus "_Comment", so "UserA" becomes "UserA_Comment".
    /// </summary>
    static void SetFriendUserDigestData(int uid, string authId, string name, short rank, int mainStage, int mainItemCharacterId, int mainItemAwakeningData = 0)
    {
        G.UserDigestCache.Set(new UserDigestData
        {
            Uid = uid,
            Name = name,
            Rank = rank,
            MainStage = mainStage,
            Comment = name + "_Comment",
            MainItemCharacterId = mainItemCharacterId,
            MainItemLevel = 1,
            MainItemPowerLevel = 0,
            MainItemAwakeningData = mainItemAwakeningData
        }, UserDigestCache.DataType.MyFriend);
    }

    /// <summary>
    /// Replaces the post collection with nine posts keyed 0 to 8. Each one is stamped
    /// Clock.ServiceNow, has default(DateTime) as its second time, and carries one Goods reward.
    /// Posts 5 to 8 add a localized text through Nls.Str, and their first argument is 0.
    /// </summary>
    static void InitPost()
    {
        G.Uc.Posts = new TrackableDictionary<int, UserPost>();
        G.Uc.Posts[0] = new UserPost(1,
                                                   PostSendReason.Achieve,
                                                   Clock.ServiceNow,
                                                   default(DateTime),
                                                   Goods.Stamina(10));
        G.Uc.Posts[1] = new UserPost(3,
                                         PostSendReason.Survey,
                                         Clock.ServiceNow,
                                         default(DateTime),
                                         Goods.Character(10001641));

        G.Uc.Posts[2] = new UserPost(4,
                                         PostSendReason.Compensation,
                                         Clock.ServiceNow,
                                         default(DateTime),
                                         Goods.RewardBag(210001));
        
        G.Uc.Posts[3] = new UserPost(4,
                                         PostSendReason.Achieve,
                                         Clock.ServiceNow,
                                         default(DateTime),
                                         Goods.Fame(50));
        G.Uc.Posts[4] = new UserPost(5,
                                         PostSendReason.Survey,
                                         Clock.ServiceNow,
                                         default(DateTime),
                                         Goods.Character(10000322));
        G.Uc.Posts[5] = new UserPost(0,
                                         PostSendReason.Compensation,
                                         Clock.ServiceNow,
                                         default(DateTime),
                                         Goods.Character(10000322),
                                         Nls.Str("운영자가 보낸 선물입니다."));
        
        G.Uc.Posts[6] = new UserPost(0,
                                         PostSendReason.Compensation,
                                         Clock.ServiceNow,
                                         default(DateTime),
                                         Goods.Gold(12345),
                                         Nls.Str("운영자가 보낸 선물입니다."));
        G.Uc.Posts[7] = new UserPost(0,
                                         PostSendReason.Compensation,
                                         Clock.ServiceNow,
                                         default(DateTime),
                                         Goods.Stamina(10),
                                         Nls.Str("운영자가 보낸 선물입니다."));
        G.Uc.Posts[8] = new UserPost(0,
                                         PostSendReason.Compensation,
                                         Clock.ServiceNow,
                                         default(DateTime),
                                         Goods.Ruby(10),
                                         Nls.Str("운영자가 보낸 선물입니다."));
    }

    /// <summary>
    /// fuid is the smallest friend key, which is 1 after InitFriends. LINQ Min throws on an empty
    /// sequence, so this must run after friends are added. Each dictionary key equals the raid's
    /// Id, and Add throws on a repeated key.
    /// </summary>
    static void InitFriendRaid()
    {
        G.FriendRaidInstances = new Dictionary<int, FriendRaidData>();

        var fuid = G.Uc.Friends.Min(x => x.Key);

        // Raid 2 was found by the user and runs from 30 minutes ago to 60 minutes from now, so it
        // is still in progress. Both the user and fuid are listed as participants.
        G.FriendRaidInstances.Add(2, new FriendRaidData
        {
            FinderUid = G.Uid,
            FinisherUid = 0,
            FriendRaidId = 220001,
            StartTime = Clock.ServiceNow.AddMinutes(-30),
            FinishTime = Clock.ServiceNow.AddMinutes(60),
            BossHp = 1000,
            Id = 2,
            Participants = new List<FriendRaidParticipant>
                {
                    new FriendRaidParticipant()
                    {
                        Damage = 1030,
                        PlayCount = 2,
                        Uid = G.Uid,
                        TeamCharacterIds = new List<int>(){10000322,10001641}
                    },
                    new FriendRaidParticipant()
                    {
                        Damage = 1232,
                        PlayCount = 1,
                        Uid = fuid,
                        TeamCharacterIds = new List<int>(){10000322,10001641}
                    }
                }
        });

        // Raid 1 was found by the friend. It started 20 minutes ago, ends in 50, and lists only
        // the friend as a participant.
        G.FriendRaidInstances.Add(1, new FriendRaidData
        {
            FinderUid = fuid,
            FinisherUid = 0,
            FriendRaidId = 220001,
            BossHp = 2000,
            Id = 1,
            StartTime = Clock.ServiceNow.AddMinutes(-20),
            FinishTime = Clock.ServiceNow.AddMinutes(50),

            Participants = new List<FriendRaidParticipant>
                {
                    new FriendRaidParticipant()
                    {
                        Damage = 100,
                        PlayCount = 1,
                        Uid = fuid,
                        TeamCharacterIds = new List<int>(){10000322,10001641}
                    }
                }
        });

        // Raid 3 ended 5 minutes ago, since its finish time is ServiceNow minus 5 minutes and its
        // start is 90 minutes back. It was found by the user but lists only the friend as a
        // participant.
        G.FriendRaidInstances.Add(3, new FriendRaidData
        {
            FinderUid = G.Uid,
            FinisherUid = 0,
            FriendRaidId = 220001,
            BossHp = 3000,
            Id = 3,
            StartTime = Clock.ServiceNow.AddMinutes(-90),
            FinishTime = Clock.ServiceNow.AddMinutes(-5),
            Participants = new List<FriendRaidParticipant>
                {
                    new FriendRaidParticipant()
                    {
                        Damage = 1232,
                        PlayCount = 1,
                        Uid = fuid,
                        TeamCharacterIds = new List<int>(){10000322,10001641}
                    }
                }
        });
    }
}
