/*
 * Drives the game through StartTests.Play scripts of clicks, waits, typing and "show" dumps
 * against a game server started for each test, and checks both the returned screen text and the
 * client's model in G.Uc. Before the first login, a test sets the server's NewUserSetup so that
 * the new guest begins with a given stage, gold, team or friend. Play with a null scene goes on
 * from the screen the previous call left. Two-user tests save, delete and restore the two
 * PlayerPrefs auth token keys, so a login either makes a new guest or returns as an earlier one.
 */
using System;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Chat, guild, missions and festivals as a user runs them: the Player's frame loop and clicks,
    // against the game-server stand-in after a guest login.
    public class ChatGuildTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server and its own
        /// NewUserSetup hook.
        /// </summary>
        readonly GameServer.Server _server;

        public ChatGuildTests()
        {
            _server = StartTests.StartServer();
        }

        public void Dispose()
        {
            // StartTests.FreshStart runs while the server is still up, and the server is stopped
            // after it.
            StartTests.FreshStart();
            _server.Stop();
        }

        [Fact]
        public void MissionsShowTheirProgressAndAFinishedOnesRewardIsTaken()
        {
            // A user before Green Meadow's boss lair wins stage 1-1, then 1-5 (a leader whose skill clears them): their missions
            // move; 1-1's is completed and opens the next, Clear Green Meadow, which the region's clear completes (its character's cut scene ended).
            _server.NewUserSetup = uc =>
            {
                uc.User.MaxStage = 200104;
                // Team 1 is replaced so that the gained character is its only member, in the
                // leader's slot; the three zeros are empty slots.
                uc.Teams[1] = new UserTeam("", new[] { uc.GainItem(10006423, 70).Key, 0, 0, 0 });
            };
            // One stage win, played twice. The second copy gets an extra ButtonOk click and a
            // 3-second wait, added by Replace just before the return click, for a dialog only the
            // second win shows.
            const string Win = "click StartButton\nwait 1\nclick Button1\nwait 3\nclick UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 10\n"
                + "click RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 6\nclick Button1\nwait 2\nclick ReturnButtons_OkButton\nwait 6\n";
            // The show dumps the Daily tab before the Infinitly tab is opened; the screen returned
            // at the end then holds both tabs' mission labels.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click AdventureButton\nwait 2\nclick RegionButton#2\nwait 2\nclick SlotTemplate(Clone)/StartButton\nwait 2\n"
                + Win + "click StartButton #5\nwait 2\n" + Win.Replace("click ReturnButtons", "click ButtonOk\nwait 3\nclick ReturnButtons") + "click RankUpDialog/DialogCloseButton\nwait 1\nclick NavBar_BackButton\nwait 2\nclick MissionButton\nwait 2\nshow\nclick InfinitlyTabButton\nwait 1\n");
            Assert.Contains("Daily/Missions/MissionTemplate(Clone)/ProgressBar_Label: 2/3", screen);
            Assert.Contains("Infinitly/Missions/MissionTemplate(Clone)/ProgressBar_Label: 1/1", screen);
            // A finished mission shows no move button.
            Assert.DoesNotContain("Infinitly/Missions/MissionTemplate(Clone)/MoveButton", screen);

            // Gold and ruby are taken before the rewards, so the check below adds only the rewards
            // of the two receive clicks.
            var (gold, ruby) = (G.Uc.User.Gold, G.Uc.User.GetRuby());
            screen = StartTests.Play(null, "click ReceiveRewardButton\nwait 3\nclick ReceiveRewardButton\nwait 3\n");
            Assert.Equal((gold + 500, ruby + 10), (G.Uc.User.Gold, G.Uc.User.GetRuby()));
            Assert.Equal((MissionState.RewardReceived, MissionState.RewardReceived), (G.Uc.Missions[230001].State, G.Uc.Missions[230002].State));
            // N0 inserts group separators, so a balance of 1300 gold is expected as "1,300".
            Assert.Contains("StatBar_Gold_Label: " + (gold + 500).ToString("N0"), screen);
        }

        [Fact]
        public void GuildRefusesAnEmptyOrLongNameAndIsCreatedContributedLeftFoundAndJoined()
        {
            _server.NewUserSetup = uc =>
            {
                uc.User.MaxStage = 200105;
                // Worked through the asserts below: creating the guild takes 65,000 − 15,000 =
                // 50,000 gold, and one contribution takes 10,000. The 5,000 left is too little for
                // a second contribution.
                uc.User.Gold = 65000;
            };
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click CommunityButton\nwait 1\nclick GuildButton\nwait 2\nclick BenefitButton\nwait 1\n");
            Assert.Contains("BenefitDialog/Slots/SlotTemplate(Clone)/DescLabel: " + Nls.Str("무료 기부 시 행동력 보상"), screen);
            StartTests.Play(null, "click DialogCloseButton\nclick CreateButton\nwait 1\n");
            // Both the empty name and the thirteen-letter one get the same message, formatted with
            // 2. Button1 closes it before the next try.
            foreach (var name in new[] { "", "ThirteenChars" })
            {
                var refused = StartTests.Play(null, "type CreateDialog/NameInput " + name + "\nclick ButtonOk\n");
                Assert.Contains("MessageLabel: " + Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.", 2), refused);
                StartTests.Play(null, "click Button1\n");
            }

            // Five letters pass. Button1 confirms the creation after ButtonOk.
            screen = StartTests.Play(null, "type CreateDialog/NameInput Alpha\nclick ButtonOk\nclick Button1\nwait 3\n");
            Assert.Contains("Tab_MyGuild/InfoFrame/Accessor/GuildName: Alpha", screen);
            Assert.Equal(15000, G.Uc.User.Gold);

            screen = StartTests.Play(null, "click Tab_MyGuild/ContributionButton\nwait 1\nclick ContributionDialog/Slots/SlotTemplate(Clone)\nclick Button1\nwait 2\n");
            Assert.Contains("MessageLabel: " + Nls.Format("길드명성이 {0} 올랐습니다.", 10), screen);
            Assert.Equal(5000, G.Uc.User.Gold);
            // A contribution the user can't pay is refused: the gold offer, no gold taken.
            screen = StartTests.Play(null, "click Button1\nclick ContributionDialog/Slots/SlotTemplate(Clone)\nclick Button1\nwait 2\n");
            Assert.Contains("PurchaseInductionDialog/CaptionLabel: Gold Pouch", screen);
            Assert.Equal(5000, G.Uc.User.Gold);

            // The leader lets the guild approve joins automatically before leaving it.
            screen = StartTests.Play(null, "click PurchaseInductionDialog/DialogCloseButton\nclick DialogCloseButton\nclick Tab_GuildManagementTabButton\nwait 1\n"
                + "click Tab_GuildManagement/InfoFrame/Accessor/AutoApprovalButton\nwait 1\nclick Tab_MyGuildTabButton\nclick GuildLeaveButton\nclick Button1\nwait 2\n");
            // A GuildId of 0 means the user is in no guild.
            Assert.Equal(0, G.Uc.User.GuildId);
            // The prefix "Alp" finds the guild, which still exists at level 1 after its leader
            // left.
            screen = StartTests.Play(null, "type Search_Input Alp\nclick GuildSearchButton\nwait 2\nclick VisitButton\nwait 2\n");
            Assert.Contains("SlotTemplate(Clone)/Name: Lv. 1 Alpha", screen);
            Assert.Contains("GuildInfoDialog/InfoFrame/Accessor/GuildName: Alpha", screen);
            // AutoJoinButton joins at once because auto approval was turned on before leaving. The
            // new GuildId is 1.
            screen = StartTests.Play(null, "click DialogCloseButton\nclick AutoJoinButton\nwait 2\n");
            Assert.Contains("MessageLabel: " + Nls.Str("길드에 가입되었습니다."), screen);
            Assert.Equal(1, G.Uc.User.GuildId);
        }

        // Two guests: the first creates a guild, the second asks to join it, the first logs in again and confirms in its
        // management tab; the second is a member.
        [Fact]
        public void GuildJoinRequestIsConfirmedByTheLeader()
        {
            const string ToGuild = "click CommunityButton\nwait 1\nclick GuildButton\nwait 2\n";
            string[] keys = { "AuthToken", "GuestAuthToken:Localhost" };
            // The gold is exactly the creation cost.
            _server.NewUserSetup = uc => (uc.User.MaxStage, uc.User.Gold) = (200105, GameRule.Data.CreateGuildGoldCost);
            StartTests.Play("LoginScene", StartTests.ToMainScene + ToGuild + "click CreateButton\nwait 1\ntype CreateDialog/NameInput Alpha\nclick ButtonOk\nclick Button1\nwait 3\n");
            // The first guest's tokens are kept, then deleted, so that the next login creates a
            // second guest.
            var first = Array.ConvertAll(keys, k => PlayerPrefs.GetString(k));
            Array.ForEach(keys, PlayerPrefs.DeleteKey);
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + ToGuild + "type Search_Input Alp\nclick GuildSearchButton\nwait 2\nclick JoinButton\nwait 2\n");
            Assert.Contains("RequestFrame/Accessor/WaitingCountLabel: " + Nls.Format("신청현황 ({0})", 1), screen);
            // The request only waits: it shows a count of 1, and the user is not yet in a guild.
            Assert.Equal(0, G.Uc.User.GuildId);

            // With the first guest's tokens back, the next login returns as the guild's leader.
            for (int i = 0; i < keys.Length; ++i)
                PlayerPrefs.SetString(keys[i], first[i]);
            // Only the part of ToMainScene before its first "click RightButton" is kept, so the
            // returning guest skips the steps from there on. IndexOf returning -1 would make
            // Substring throw.
            var login = StartTests.ToMainScene.Substring(0, StartTests.ToMainScene.IndexOf("click RightButton"));
            // The first show holds the request list and the second the confirmation message.
            screen = StartTests.Play("LoginScene", login + ToGuild + "click Tab_GuildManagementTabButton\nwait 2\nshow\nclick ConfirmButton\nwait 2\nshow\nclick Button1\nclick Tab_MyGuildTabButton\nwait 2\n");
            Assert.Contains("RequestedListFrame/Accessor/Slots/SlotTemplate(Clone)/Name: Guest2", screen);
            Assert.Contains("MessageLabel: " + Nls.Str("길드에 추가되었습니다."), screen);
            Assert.Contains("Tab_MyGuild/MemberListFrame/Accessor/Slots/SlotTemplate(Clone)/Name: Guest2", screen);
        }

        [Fact]
        public void ChatMessageIsSentAndShownBackInItsChannel()
        {
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click ChatButton\nwait 2\n");
            // This checks only that a first message label begins with this color tag.
            Assert.Contains("ChatDialog/Accessor/MessageSlots/ChatMessage(Clone)(Clone)/Accessor/MessageLabel: [f0ac54]", screen);
            // Typing alone sends the message, and it comes back in the channel's slots.
            screen = StartTests.Play(null, "type MessageInput Hello all\nwait 2\n");
            Assert.Contains("ChatDialog/Accessor/MessageSlots/ChatMessage(Clone)(Clone)/Accessor/NoColorMessageLabel: Hello all", screen);

            // A private channel of its own, in a tab of its own, and left.
            screen = StartTests.Play(null, "click CreateChannelButton\nwait 2\n");
            // The first private channel made is numbered 1.
            Assert.Contains("MessageLabel: " + Nls.Format("비공개채널{0}이 생성되었습니다", 1), screen);
            Assert.Contains("TabButtonTemplate(Clone)/Label: " + Nls.Format("비공개채널{0}", 1), screen);

            screen = StartTests.Play(null, "click Button1\nclick LeaveButton\nclick Button1\nwait 2\n");
            // The remaining tab's button stays; only the private channel's label is gone.
            Assert.Contains("ChatDialog/Accessor/TabButtons/TabButtonTemplate(Clone) [button]", screen);
            Assert.DoesNotContain("TabButtonTemplate(Clone)/Label: " + Nls.Format("비공개채널{0}", 1), screen);
        }

        // Two guests who are friends: the second invites the first to a new private channel where it says "Come in"; the
        // first logs in again, accepts in its channel invitations and goes to that channel's tab. (The Plaza's friend list
        // brings the friend's digest.)
        static string Joined(GameServer.Server server)
        {
            const string ToChat = "click PlazaButton\nwait 2\nclick TopBar/BackButton\nwait 1\nclick ChatButton\nwait 2\n";
            string[] keys = { "AuthToken", "GuestAuthToken:Localhost" };
            var login = StartTests.ToMainScene.Substring(0, StartTests.ToMainScene.IndexOf("click RightButton"));
            // Counts the new users this server creates, for the friend setup below.
            var made = 0;
            // The private channels (and their names) that users of an earlier test's server kept on this device are not on this one.
            Array.ForEach(new[] { "PrivateChatChannels_1", "PrivateChatChannels_2", "PrivateChannelName_1_1", "PrivateChannelName_1_2" }, PlayerPrefs.DeleteKey);
            server.NewUserSetup = uc =>
            {
                uc.User.MaxStage = GameRule.Data.CommunityButtonRequiredStageId;
                // The first new user gets a friend entry keyed 2, and every later one gets one
                // keyed 1. For the two guests made here, each lists the other.
                uc.Friends[++made == 1 ? 2 : 1] = new UserFriend();
            };
            // The first guest is made and its tokens saved; the second is made, then logs in again
            // to create channel 1 and close its message.
            StartTests.Play("LoginScene", StartTests.ToMainScene);
            var first = Array.ConvertAll(keys, k => PlayerPrefs.GetString(k));
            Array.ForEach(keys, PlayerPrefs.DeleteKey);
            StartTests.Play("LoginScene", StartTests.ToMainScene);
            StartTests.Play("LoginScene", login + ToChat + "click CreateChannelButton\nwait 2\nclick Button1\n");
            // The show holds the invitation list before Guest1's invite button is clicked.
            var screen = StartTests.Play(null, "type MessageInput Come in\nwait 1\nclick ChannelMenuButton\nclick AddRequestButton\nwait 2\nshow\nclick SlotTemplate(Clone)/AddRequestButton\nwait 2\n");
            Assert.Contains("AddPrivateChatRequestDialog/Slots/SlotTemplate(Clone)/UserName: Guest1", screen);
            Assert.Contains("MessageLabel: " + Nls.Format("{0}님을\n채널에 초대하였습니다.", "Guest1"), screen);
            for (int i = 0; i < keys.Length; ++i)
                PlayerPrefs.SetString(keys[i], first[i]);
            // The first guest's tokens are restored, so it logs in to accept. The second tab
            // button is the private channel's.
            return StartTests.Play("LoginScene", login + ToChat + "click ChatDialog/ConfirmButton\nwait 2\nshow\n"
                + "click SlotTemplate(Clone)/ConfirmOkButton\nwait 2\nshow\nclick Button1\nclick CloseButton\nwait 1\nclick TabButtonTemplate(Clone) #2\nwait 1\n");
        }

        [Fact]
        public void PrivateChatRequestOfAFriendIsAcceptedAndItsChannelJoined()
        {
            var screen = Joined(_server);

            Assert.Contains("PrivateChatConfirmDialog/Slots/SlotTemplate(Clone)/UserName: Guest2", screen);
            Assert.Contains("UiMessageBox/MessageLabel: " + Nls.Str("채널 초대를 수락하였습니다.") + "\n" + Nls.Str("이제 해당 채널에 입장 가능합니다."), screen);
            Assert.Contains("TabButtonTemplate(Clone)/Label: " + Nls.Format("비공개채널{0}", 1), screen);
            Assert.Contains("ChatMessage(Clone)(Clone)/Accessor/NoColorMessageLabel: Come in", screen);
            // The accepted channel is the only private channel the ChatManager holds.
            Assert.Single(G.ChatManager.PrivateChannels);
        }

        [Fact]
        public void ChatUserLinkShowsTheUserInfoAndThePrivateChannelListsItsUsers()
        {
            Joined(_server);
            // Guest2's name in its message is a link to its user info.
            var screen = StartTests.Play(null, "click MessageSlots/ChatMessage(Clone)(Clone)/Accessor/MessageLabel#1\nwait 2\n");
            Assert.Contains("UserInfoDialog/Accessor/NameLabel: Guest2", screen);

            screen = StartTests.Play(null, "click UserInfoDialog/DialogCloseButton\nclick ChannelMenuButton\nclick UserListButton\nwait 2\n");
            // The caption counts the channel's two users against 50.
            Assert.Contains("ChatUserListDialog/CaptionLabel: " + Nls.Format("{0} 참여목록", Nls.Format("비공개채널{0}", 1)) + " (2/50)", screen);
            Assert.Contains("ChatUserListDialog/Slots/SlotTemplate(Clone)/UserName: Guest1", screen);
            Assert.Contains("ChatUserListDialog/Slots/SlotTemplate(Clone)/UserName: Guest2", screen);
        }

        [Fact]
        public void FestivalAttendanceUserSupportAndCustomVisitShowTheirDaysWithTheirRewards()
        {
            // A user of two days' visits whose day changes: the third day's visit and its reward.
            _server.NewUserSetup = uc => (uc.User.FestivalVisitProgress, uc.User.DayChangeTime) = (2, uc.User.DayChangeTime.AddDays(-1));

            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "wait 2\nclick FestivalVisitButton\nwait 2\n");
            Assert.Contains("FestivalVisitDialog/Slots/SlotTemplate(Clone)/DayLabel: 3", screen);
            Assert.Contains("FestivalVisitDialog/Slots/BigSlotTemplate(Clone)/BonusRequiredRankLabel: [fff89a]V1[-]     [dd]x2", screen);
            Assert.Contains("StatBar_Gold_Label: 1,300", screen);

            screen = StartTests.Play(null, "click CloseButton\nwait 1\n");
            Assert.DoesNotContain("FestivalVisitDialog/", screen);

            // A new user who chose Korean on the login screen (the device reports no country: the locale's) and whose day changes:
            // the user support and special attendance festivals of KR, their days with their rewards, the first day's as posts.
            PlayerPrefs.DeleteKey("GuestAuthToken:Localhost");
            _server.NewUserSetup = uc => uc.User.DayChangeTime = uc.User.DayChangeTime.AddDays(-1);
            try
            {
                screen = StartTests.Play("LoginScene", "wait 10\nclick LocalePanelWidget\nclick ko-KR\nclick OkButton\n" + StartTests.ToMainScene + "wait 2\nclick NewUserSupportButton\nwait 2\n");
                Assert.Equal("KR", G.Uc.User.RegisterCountry);
                Assert.Contains("FestivalUserSupportDialog/Slots/SlotTemplate(Clone)/DayLabel: " + Nls.Format("{0}일차", 3), screen);
                // Contains matches any slot. The day-3 label shows only that the dialog lists
                // later days, while each festival's progress is 1.
                Assert.Equal((1, 1), (G.Uc.User.FestivalNewUserSupportProgress, G.Uc.User.FestivalCustomVisitProgress));
                var (gold, ruby) = (G.Uc.User.Gold, G.Uc.User.GetRuby());
                // Taking all posts adds 1,000 gold and 10 ruby.
                screen = StartTests.Play(null, "click CloseButton\nwait 1\nclick PostButton\nwait 2\nclick TakeAllButton\nwait 2\n");
                Assert.Equal((gold + 1000, ruby + 10), (G.Uc.User.Gold, G.Uc.User.GetRuby()));

                screen = StartTests.Play(null, "click FestivalCustomVisitButton\nwait 2\n");
                Assert.Contains("FestivalCustomVisitDialog/Slots/SlotTemplate(Clone)/ProductSlot/CountLabel: 30", screen);
            }
            finally
            {
                // The finally block runs even when an assertion fails. It drops the stored locale
                // and sets up localization again before later tests read their expected texts.
                PlayerPrefs.DeleteKey("Locale");
                LocalizationManager.Initialize();
            }
        }
    }
}
