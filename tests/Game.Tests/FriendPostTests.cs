/*
 * Drives the social features as a user would, through scripted clicks in StartTests.Play. Most
 * tests run against a server started for each test instance; the offline tests play from MainScene
 * with no server. TwoGuests logs in one guest, keeps its saved auth tokens and then clears them,
 * so the next login makes a second guest. Writing the tokens back later logs the first guest in
 * again, which lets one test play both sides of a request or a gift. NewUserSetup handlers shape
 * each new user's data before the clicks. Assertions read the returned screen text and the client
 * state in G.
 */
using System;
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Friends, a visit, the plaza's gifts, an adventurer's coplay and posts as a user runs them:
    // the Player's frame loop and clicks, against the game-server stand-in, where a second guest on the same server finds the first.
    public class FriendPostTests : IDisposable
    {
        /// <summary>
        /// Script from MainScene to the Friend page's friend-mate tab, whose request pane lists
        /// users to ask; each wait gives the next screen time to load.
        /// </summary>
        const string FriendPage = "click CommunityButton\nwait 1\nclick FriendButton\nwait 2\nclick GroupFriendMateTabButton\nwait 2\n";
        /// <summary>
        /// The PlayerPrefs keys that hold a guest's login; deleting both makes the next login
        /// create a new guest, and restoring both brings the old one back.
        /// </summary>
        static readonly string[] TokenKeys = { "AuthToken", "GuestAuthToken:Localhost" };
        /// <summary>
        /// The login script up to its "click RightButton" step, used where restored tokens log an
        /// existing user in; if that step were missing, IndexOf gives -1 and Substring would fail
        /// the type's initialization.
        /// </summary>
        static readonly string Login = StartTests.ToMainScene.Substring(0, StartTests.ToMainScene.IndexOf("click RightButton"));

        readonly GameServer.Server _server;

        // A new server; its users have passed the stage that opens the Community and Plaza buttons.
        public FriendPostTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own server, and
            // Dispose stops it.
            _server = StartTests.StartServer();
            // Plain assignment replaces any earlier handler; the tests add theirs with +=, so this
            // MaxStage applies to every user they make.
            _server.NewUserSetup = uc => uc.User.MaxStage = GameRule.Data.CommunityButtonRequiredStageId;
        }

        public void Dispose()
        {
            // Dispose runs after each test, whether it passed or failed.
            StartTests.FreshStart();
            _server.Stop();
        }

        // The first guest made; then a second guest on this device (the first one's tokens kept and returned), to MainScene.
        static string[] TwoGuests(Action<TrackableUserContext> secondSetup, GameServer.Server server)
        {
            // The full login script makes the first guest and takes it to MainScene.
            StartTests.Play("LoginScene", StartTests.ToMainScene);
            // ToArray reads the values before the deletes below, so the copies survive them.
            var first = TokenKeys.Select(k => PlayerPrefs.GetString(k)).ToArray();
            Array.ForEach(TokenKeys, k => PlayerPrefs.DeleteKey(k));
            // Added only after the first guest exists, so just the users made later get it; the
            // caller's next login makes that second guest.
            if (secondSetup != null)
                server.NewUserSetup += secondSetup;
            // The caller writes these back into TokenKeys, in the same order, to log the first
            // guest in again.
            return first;
        }

        // The user types in the Friend page's search box.
        static void Type(string text)
        {
            // A null scene keeps playing where the last script left off, so the typing goes to the
            // Friend page that is already open.
            StartTests.Play(null, "type SearchInput " + text + "\n");
        }

        [Fact]
        public void SecondGuestFindsAndAsksTheFirstWhoAcceptsThenDeletes()
        {
            var first = TwoGuests(null, _server);
            // The second guest's login; its request pane already lists Guest1 before any search.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + FriendPage);
            Assert.Contains("RequestPane/Slots/SlotTemplate(Clone)/NameLabel: Guest1", screen);
            // An empty search asks nothing; a name nobody has finds no one; the first's name finds the first.
            Type("");
            // An empty search leaves the listed Guest1 in place.
            Assert.Contains("RequestPane/Slots/SlotTemplate(Clone)/NameLabel: Guest1", StartTests.Play(null, "click SearchButton\nwait 1\n"));
            Type("Nobody");
            Assert.DoesNotContain("RequestPane/Slots/SlotTemplate(Clone)", StartTests.Play(null, "click SearchButton\nwait 1\n"));
            // The no-result label must be active as well, not only the slots gone.
            Assert.True(UnityEngine.Object.FindObjectOfType<MainScene_Friend_GroupFriendMate_Request>().SearchNoResult.gameObject.activeSelf);
            Type("Guest1");
            // RequestButton asks for a confirmation, and Button1 sends the request.
            screen = StartTests.Play(null, "click SearchButton\nwait 1\nclick RequestButton\nclick Button1\nwait 1\n");
            Assert.Contains("UiMessageBox/MessageLabel: 절친 신청을 했습니다.", screen);
            // Kept to check that the first guest's friend list holds this uid after it accepts.
            var second = G.Uid;

            // The first accepts on the Friend page, then deletes the friend from the Plaza.
            for (int i = 0; i < TokenKeys.Length; ++i)
                PlayerPrefs.SetString(TokenKeys[i], first[i]);
            // The restored tokens and the short login bring the first guest back; its ConfirmPane
            // shows Guest2's pending request, captured by show before the accept.
            screen = StartTests.Play("LoginScene", Login + FriendPage + "show\nclick ConfirmOkButton\nwait 1\n");
            Assert.Contains("ConfirmPane/Slots/SlotTemplate(Clone)/NameLabel: Guest2", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 절친 신청을 수락했습니다.", screen);
            // The second guest's uid is the key checked in the first guest's Friends.
            Assert.True(G.Uc.Friends.ContainsKey(second));
            // Button1 dismisses the acceptance message before going back. In the Plaza, the
            // friend's template opens its dialog, where GroupRemove and then Button1 delete the
            // friend.
            screen = StartTests.Play(null, "click Button1\nclick TopBar/BackButton\nwait 1\nclick PlazaButton\nwait 2\nclick FriendTemplate(Clone)\nwait 1\nclick GroupRemove\nclick Button1\nwait 2\n");
            Assert.Contains("UiMessageBox/MessageLabel: 절친을 삭제했습니다.", screen);
            // The list held only the second guest, so deleting it empties the list.
            Assert.Empty(G.Uc.Friends);
        }

        [Fact]
        public void SecondGuestVisitsTheFirstFoundOnTheFriendPage()
        {
            TwoGuests(null, _server);
            // On the visit page, GroupRequestButton and then Button1 send a request; the last
            // Button1 closes the message and leads back to MainScene.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + FriendPage + "click RequestPane/Slots/SlotTemplate(Clone)/VisitButton\nwait 3\n"
                + "show\nclick GroupRequestButton\nclick Button1\nwait 1\nshow\nclick Button1\nwait 1\n");

            Assert.Contains("Visit/Visit/Accessor/ProfileCard/UserNameLabel: Guest1", screen);
            Assert.Contains("PageTemplate(Clone)/Characters/CharacterStandeeTemplate(Clone)/Accessor/LevelLabel: Lv.1", screen);
            // The visit's own request button asks the first.
            Assert.Contains("UiMessageBox/MessageLabel: 절친 신청을 했습니다.", screen);
            // Only the text after returning is checked, so the visit's request button must no
            // longer show there.
            Assert.DoesNotContain("Visit/Visit/Accessor/GroupFriendRequestButton", screen.Substring(screen.LastIndexOf("scene MainScene")));
        }

        [Fact]
        public void OfflineVisitOfAPlazaFriendShowsTheOfflineUsersTeam()
        {
            // With no server, the Plaza lists a local friend named Offline, whose dialog's
            // VisitButton opens the visit.
            var screen = StartTests.Play("MainScene", "click PlazaButton\nwait 2\nclick FriendTemplate(Clone)\nwait 2\nclick CharacterDetailDialog/Accessor/Friend/VisitButton\nwait 3\n");

            Assert.Contains("Visit/Visit/Accessor/ProfileCard/UserNameLabel: Offline", screen);
            Assert.Contains("PageTemplate(Clone)/Characters/CharacterStandeeTemplate(Clone)/Accessor/NameLabel: Pyra", screen);
        }

        [Fact]
        public void PlazaGiftFromAFriendIsTakenThenNoGiftIsLeft()
        {
            // Both changes reach only the second guest, because TwoGuests adds them after the
            // first exists.
            TwoGuests(uc =>
            {
                // The Plaza lists Guest1 below, so key 1 here names the first guest.
                uc.Friends[1] = new UserFriend();
                uc.GainPost(new UserPost(1, PostSendReason.ByGood, default(DateTime), default(DateTime), Goods.Gold(100)));
            }, _server);
            // Made with the friend and the gift, the second comes again.
            StartTests.Play("LoginScene", StartTests.ToMainScene);
            // The two shows capture the Plaza before and after the take; DialogCloseButton closes
            // the dialog that the take opened.
            var screen = StartTests.Play("LoginScene", Login + "click PlazaButton\nwait 2\nshow\nclick TakeAllPostButton\nwait 1\nshow\nclick DialogCloseButton\nwait 2\n");

            Assert.Contains("Plaza/Plaza/Friends/FriendTemplate(Clone)/Name: Guest1", screen);
            // A new user's 1,000 gold plus the gift's 100.
            Assert.Contains("StatBar_Gold_Label: 1,100", screen);
            Assert.Empty(G.Uc.Posts);
            // With no posts left, a second take-all only shows the no-gift message.
            screen = StartTests.Play(null, "click TakeAllPostButton\nwait 1\n");
            Assert.Contains("UiMessageBox/MessageLabel: 선물이 없습니다.", screen);
        }

        [Fact]
        public void GuildCoplayWinSendsAGiftThatTheCoplayerTakesInThePlaza()
        {
            // The first makes guild Alpha (joined without approval); the second joins it and quick-plays its cleared Sky Fortress 7-1 with the first's
            // character from the party page's guild tab (a guild mate's coplay gets gifts, ResultScene), and sends the first offered.
            _server.NewUserSetup += uc =>
            {
                (uc.User.Gold, uc.User.MaxStage, uc.User.RemainingQuickPlayCount) = (70000, 200701, 3);
                // Added before the first login, so both guests get this gold, stage, quick-play
                // count and grade.
                uc.SetStageGrade(1, UserStageGrade.A);
            };
            StartTests.Play("LoginScene", StartTests.ToMainScene + "click CommunityButton\nwait 1\nclick GuildButton\nwait 2\nclick CreateButton\nwait 1\n");
            // Set while the dialog is open between two Play calls, so the ButtonOk that follows
            // submits this name.
            UnityEngine.Object.FindObjectOfType<CreateGuildDialog>().NameInput.value = "Alpha";
            // AutoApprovalButton on the management tab lets the second guest join without waiting
            // for approval.
            StartTests.Play(null, "click ButtonOk\nclick Button1\nwait 3\nclick Tab_GuildManagementTabButton\nwait 1\nclick Tab_GuildManagement/InfoFrame/Accessor/AutoApprovalButton\nwait 1\n");
            // The same token swap as TwoGuests, done here because the first guest must make the
            // guild first.
            var first = TokenKeys.Select(k => PlayerPrefs.GetString(k)).ToArray();
            Array.ForEach(TokenKeys, k => PlayerPrefs.DeleteKey(k));

            StartTests.Play("LoginScene", StartTests.ToMainScene + "click CommunityButton\nwait 1\nclick GuildButton\nwait 2\n");
            // A prefix of the guild's name is enough for the search to find it.
            UnityEngine.Object.FindObjectOfType<MainScene_Guild_SearchFrame>().Accessor.Search_Input.value = "Alp";
            // On the party page, the Guild tab lists the first guest's character to select. The
            // quick play runs, and after the reward box the friend reward dialog appears; show
            // captures it before the first reward option is picked.
            var screen = StartTests.Play(null, "click GuildSearchButton\nwait 2\nclick AutoJoinButton\nwait 2\nclick Button1\nclick TopBar/BackButton\nwait 1\n"
                + "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\nclick SlotTemplate(Clone)/StartButton\nwait 2\nclick TypeTabController/Guild\nwait 2\n"
                + "click TeamCoplayFrame/Slots/SlotTemplate(Clone)/SelectButton\nwait 1\nclick QuickPlayButton\nwait 1\nclick ButtonQuickPlay\nwait 10\n"
                + "click RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 5\nshow\nclick RewardSelector_Rewards/RewardSelector_RewardTemplate(Clone)#1\nwait 2\n");
            // The offered gift includes gold, and the dialog names Guest1 as the coplayer.
            Assert.Contains("FriendRewardDialog/RewardSelector_Rewards/RewardSelector_RewardTemplate(Clone)/RewardLabel: Gold", screen);
            Assert.Contains("FriendRewardDialog/ProfileCard_NameLabel: Guest1", screen);

            // The first comes again: the gift from its guild mate, taken in the Plaza.
            for (int i = 0; i < TokenKeys.Length; ++i)
                PlayerPrefs.SetString(TokenKeys[i], first[i]);
            screen = StartTests.Play("LoginScene", Login + "click PlazaButton\nwait 2\nclick TakeAllPostButton\nwait 1\nshow\nclick DialogCloseButton\nwait 2\n");
            // Read after the Plaza take, so the total includes the gift the second guest picked.
            Assert.Contains("StatBar_Gold_Label: 20,500", screen);
            Assert.Empty(G.Uc.Posts);
        }

        [Fact]
        public void AdventurerListedOnThePartyPageCoplaysAndIsOfferedAGift()
        {
            // A second guest of the adventurers' rank, not the first's friend, quick-plays its cleared Sky Fortress 7-1 with the
            // first's character from the party page's adventurers (an adventurer's coplay gets gifts, ResultScene).
            TwoGuests(uc =>
            {
                (uc.User.Rank, uc.User.MaxStage, uc.User.RemainingQuickPlayCount) = ((short)GameRule.Data.AdventurerRequiredRank, 200701, 3);
                uc.SetStageGrade(1, UserStageGrade.A);
            }, _server);
            // Without the Guild tab, the party page's default list is shown; show captures it with
            // Guest1 before its SelectButton is clicked.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\n"
                + "click SlotTemplate(Clone)/StartButton\nwait 2\nshow\nclick TeamCoplayFrame/Slots/SlotTemplate(Clone)/SelectButton\nwait 1\nclick QuickPlayButton\nwait 1\n"
                + "click ButtonQuickPlay\nwait 10\nclick RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 5\n");
            // Guest1 is listed even though it is not the second guest's friend.
            Assert.Contains("TeamCoplayFrame/Slots/SlotTemplate(Clone)/Name: Guest1", screen);
            Assert.Contains("FriendRewardDialog/ProfileCard_NameLabel: Guest1", screen);
        }

        [Fact]
        public void PlazaGiftSettingKeepsTheGiftsChosenButNotFewerThanTwo()
        {
            // Prefix of a gift slot's click; the number after # picks the slot.
            const string Slot = "click GiftSettingDialog/Slots/SlotTemplate(Clone)#";
            // Three slot clicks, then show captures the refusal; Button1 dismisses it, and
            // ConfirmButton tries to save.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click PlazaButton\nwait 2\nclick GiftSettingButton\nwait 1\n"
                + Slot + "1\n" + Slot + "2\n" + Slot + "3\nshow\nclick Button1\nclick ConfirmButton\nwait 2\n");

            Assert.Contains("UiMessageBox/MessageLabel: 받고 싶은 선물을\n1개 이하로 설정할 수 없습니다.", screen);
            // The stored setting still reads 12 after the confirm, so the refused choice was not
            // saved.
            Assert.Equal(12, G.Uc.User.DesiredFriendRewardSetting);
        }

        [Fact]
        public void OfflineFacebookSignInFailsAndTheListStaysEmpty()
        {
            // With no server, the Facebook sign-in fails; after it, show captures the invite tab,
            // and the list tab opens.
            var screen = StartTests.Play("MainScene", "click CommunityButton\nwait 1\nclick FriendButton\nwait 2\nclick FacebookInviteTabButton\nwait 1\nclick FacebookLoginButton\nwait 3\n"
                + "show\nclick FacebookListTabButton\nwait 2\n");

            // The login button is still offered after the failed sign-in.
            Assert.Contains("FacebookInvite/FacebookLoginButton [button]", screen);
            Assert.False(G.SocialPlatformManager.IsAuthenticated(AuthType.AUTH_FACEBOOK__LEGACY));
            // The friend count label reads zero when no one is signed in.
            Assert.Contains("FacebookList/CountLabel: 페북 친구 0명", screen);
        }

        [Fact]
        public void PostsTakenOneThenAllAddTheirGoods()
        {
            // All three posts go to every user this test makes.
            _server.NewUserSetup += uc =>
            {
                uc.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), Goods.Gold(500)));
                uc.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), Goods.Ruby(20)));
                uc.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), Goods.Ruby(5)));
            };
            // TakeButton takes one post, the gold one going by the totals; show captures that,
            // then TakeAllButton takes the rest.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click PostButton\nwait 2\nclick TakeButton\nwait 2\nshow\nclick TakeAllButton\nwait 2\n");

            // A new user's 1,000 gold plus the 500 gold post.
            Assert.Contains("StatBar_Gold_Label: 1,500", screen);
            // Three posts less the one taken, against the shown limit of 100 with its color
            // markup.
            Assert.Contains("PostInboxDialog/CaptionCountLabel: 2 / [ccaa88]100[-]", screen);
            // The two ruby posts add 20 + 5 = 25 to the user's rubies.
            Assert.Contains("StatBar_Ruby_Label: 55", screen);
            Assert.Contains("PostInboxDialog/CaptionCountLabel: 0 / [ccaa88]100[-]", screen);
            Assert.Empty(G.Uc.Posts);
        }

        [Fact]
        public void OfflinePostTakenGoesToTheLocalUser()
        {
            // With no server, TakeButton #2 takes the second of the local posts.
            var screen = StartTests.Play("MainScene", "click PostButton\nwait 2\nclick TakeButton #2\nwait 2\n");

            Assert.Contains("PostInboxDialog/CaptionCountLabel: 3 / [ccaa88]100[-]", screen);
            // The local user's 1,000 gold plus the post's 12,345, which the top bar shows as
            // 13,345.
            Assert.Equal(1000 + 12345, G.Uc.User.Gold);
            // The top bar shows the change.
            Assert.Contains("TopBar/StatBar_Gold_Label: 13,345", screen);
            // The post button's notice count matches the 3 posts left.
            Assert.Contains("TopBar/ControlBar_PostButton_Notice/Label: 3", screen);
        }

        [Fact]
        public void PostThatWouldOverfillStaminaIsRefusedAndKept() // the server's refusal
        {
            // A post worth StaminaMax stamina, which the server refuses to add.
            _server.NewUserSetup += uc => uc.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), Goods.Stamina(GameRule.Data.StaminaMax)));
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click PostButton\nwait 2\nclick TakeButton\nwait 2\n");

            // The server's refusal text reaches the message box.
            Assert.Contains("UiMessageBox/MessageLabel: Other\nYou cannot hold more stamina.", screen);
            // Refused, the post stays in the inbox as the only one.
            Assert.Single(G.Uc.Posts);
        }
    }
}
