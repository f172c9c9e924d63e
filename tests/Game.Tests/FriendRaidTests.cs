using System;
using GameCommon.Model;
using Xunit;

namespace Game.Tests
{
    // The friend raid's battle (J39) through the game-server stand-in: the raid the friend raid tutorial finds for the user,
    // entered from the challenge selector, fought in GameScene to GameFriendRaidResultDialog and back to its entrance; a raid
    // that a quick play finds, shown by EncounterFriendRaidDialog and entered.
    public class FriendRaidTests : IDisposable
    {
        readonly GameServer.Server _server = StartTests.StartServer();

        public void Dispose()
        {
            StartTests.FreshStart();
            _server.Stop();
        }

        [Fact]
        public void RaidBattleShowsItsResultAndReturnsToTheEndedRaid()
        {
            // Past stage 4-1 without the raid tutorial; "No" to the tutorial's move. The starter team's auto-fire fells the boss.
            _server.NewUserSetup = uc => uc.User.MaxStage = 200401;
            _server.NewUserSetup += uc => uc.User.Tutorial &= ~UserTutorial.FriendRaid;
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click Button2\nwait 2\nclick NavBar_BackButton\nwait 2\n"
                + "click ChallengingRegionButton\nwait 2\nclick Buttons/ButtonTemplate(Clone)#1\nwait 3\nclick UnparticipatedTabButton\nwait 1\nclick EnterButton\nwait 3\nclick EnterButton\nwait 2\n"
                + "click StartButton\nwait 13\nclick RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 3\nshow\nclick DialogCloseButton\nwait 5\nshow\nclick EnterButton\nwait 1\n");

            Assert.Contains("GameFriendRaidResultDialog/Accessor/DamageLabel: 2000(100%)", screen);
            Assert.Contains("GameFriendRaidResultDialog/Accessor/BossHpLabel: 0(0%)", screen);
            Assert.Contains("GameFriendRaidResultDialog/Accessor/Reward_ValueLabel: 500", screen);
            Assert.Equal((9, 1000 + 500), (G.Uc.User.RaidStamina, G.Uc.User.Gold));
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/HpBar_Label: 0/2000(0%)", screen);
            Assert.Contains("FriendRaid_Entrance/Slots/SlotTemplate(Clone)/PlayCount_Label: 1/5", screen);
            // The raid the user finished is over: its disabled EnterButton takes no click, the entrance stays.
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/HpBar_Label: 0/2000(0%)", screen.Substring(screen.LastIndexOf("scene ")));
        }

        [Fact]
        public void QuickPlayThatFindsARaidShowsItAndEntersIt()
        {
            // A cleared Sky Fortress entrance (grade A) quick-played; the server's next won stage finds Raid Golem.
            _server.FoundFriendRaidId = 220001;
            _server.NewUserSetup = uc =>
            {
                (uc.User.MaxStage, uc.User.RemainingQuickPlayCount) = (200701, 3);
                uc.SetStageGrade(1, UserStageGrade.A);
            };
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\n"
                + "click SlotTemplate(Clone)/StartButton\nwait 2\nclick QuickPlayButton\nwait 1\nclick ButtonQuickPlay\nwait 10\n"
                + "click RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 5\nshow\nclick EncounterFriendRaidDialog/EnterButton\nwait 5\n");

            Assert.Contains("EncounterFriendRaidDialog/Accessor/Caption_Label: 레이드 발견", screen);
            Assert.Contains("EncounterFriendRaidDialog/Accessor/NameLabel: Raid Golem", screen);
            Assert.Contains("EncounterFriendRaidDialog/Accessor/ClearReward_Description: 10 Medal", screen);
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/RaidNameLabel: Raid Golem", screen);
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/HpBar_Label: 5000/5000(100%)", screen);
        }
    }
}
