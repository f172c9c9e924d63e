using System;
using System.Linq;
using UnityEngine;
using GameCommon.Data;
using GameCommon.Model;
using Xunit;

namespace Game.Tests
{
    // The friend raid's battle through the game-server stand-in: the raid the friend raid tutorial finds for the user,
    // entered from the challenge selector, fought in GameScene to GameFriendRaidResultDialog and back to its entrance; a raid
    // that a won quick play finds (the tutorial off), shown by EncounterFriendRaidDialog and entered, quick-played and felled
    // for its finder's medals (a tank bought with them); a friend who fells a found raid: the finder's reward as a post.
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
            // The stage's 500 gold and the raid's participant reward (the tutorial's raid has no finder reward).
            Assert.Equal((9, 1000 + 500 + 500), (G.Uc.User.RaidStamina, G.Uc.User.Gold));
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/HpBar_Label: 0/2000(0%)", screen);
            Assert.Contains("FriendRaid_Entrance/Slots/SlotTemplate(Clone)/PlayCount_Label: 1/5", screen);
            // The raid the user finished is over: its disabled EnterButton takes no click, the entrance stays.
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/HpBar_Label: 0/2000(0%)", screen.Substring(screen.LastIndexOf("scene ")));
        }

        [Fact]
        public void WonStageFindsARaidWhoseFallGivesTheFindersMedals()
        {
            // A cleared Sky Fortress entrance (grade A) quick-played by a user past 4-1 without a raid, where the tutorial is off
            // (GameRule's EnableTutorial, from the data's load at the login on: the raid tutorial never met): it finds Raid Golem.
            _server.NewUserSetup = uc =>
            {
                (uc.User.MaxStage, uc.User.RemainingQuickPlayCount, uc.User.Tutorial) = (200701, 3, UserTutorial.None);
                uc.SetStageGrade(1, UserStageGrade.A);
                uc.Teams[1] = new UserTeam("", new[] { uc.GainItem(10006423, 70).Key, 0, 0, 0 });
            };
            const string Login = "wait 10\nclick LoginButton_Guest\nclick Button1\nwait 2\nclick Button1\nwait 2\nclick TouchHere_Accessor\n";
            StartTests.Play("LoginScene", Login);
            GameRule.Data.EnableTutorial = false;
            try
            {
                FindAndFellARaid(StartTests.ToMainScene.Substring(Login.Length));
            }
            finally
            {
                GameRule.Data.EnableTutorial = true;
            }
        }

        void FindAndFellARaid(string toMainScene)
        {
            var screen = StartTests.Play(null, toMainScene + "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\n"
                + "click SlotTemplate(Clone)/StartButton\nwait 2\nclick QuickPlayButton\nwait 1\nclick ButtonQuickPlay\nwait 10\n"
                + "click RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 5\nshow\nclick EncounterFriendRaidDialog/EnterButton\nwait 5\n");

            Assert.Contains("EncounterFriendRaidDialog/Accessor/Caption_Label: 레이드 발견", screen);
            Assert.Contains("EncounterFriendRaidDialog/Accessor/NameLabel: Raid Golem", screen);
            Assert.Contains("EncounterFriendRaidDialog/Accessor/ClearReward_Description: 3000 Medal", screen);
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/RaidNameLabel: Raid Golem", screen);
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/HpBar_Label: 5000/5000(100%)", screen);

            // A quick play hurts the boss (the team's damage, at most GameRule's share); then the fight fells it: the finder's
            // medals and the participant's gold, and the medals buy a tank.
            screen = StartTests.Play(null, "click EnterButton\nwait 2\nclick QuickPlayButton\nwait 1\nclick ButtonQuickPlay\nwait 5\nclick RewardBoxTemplate(Clone)\nwait 2\n"
                + "click DoneButton\nwait 3\nshow\nclick DialogCloseButton\nwait 5\n");
            Assert.Contains("GameFriendRaidResultDialog/Accessor/DamageLabel: 1000(20%)", screen);
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/HpBar_Label: 4000/5000(80%)", screen);
            var gold = G.Uc.User.Gold;
            screen = StartTests.Play(null, "click EnterButton\nwait 2\nclick StartButton\nwait 3\n"
                + "click UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 20\nclick RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 3\nshow\n"
                + "click DialogCloseButton\nwait 8\nclick NavBar_BackButton\nwait 2\nclick NavBar_BackButton\nwait 2\nshow\nclick TankButton\nwait 2\nclick TabButtonTemplate(Clone)#2\nwait 1\nclick InfoPanel_Button\nwait 1\nclick ButtonConfirm\nwait 2\n");
            Assert.Contains("GameFriendRaidResultDialog/Accessor/BossHpLabel: 0(0%)", screen);
            Assert.Equal(gold + 500 + 500, G.Uc.User.Gold);
            Assert.Contains("StatBar_Medal_Label: 3,000", screen);
            Assert.Equal(0, G.Uc.User.Medal);
            Assert.True(G.Uc.Tanks.ContainsKey(180002));
        }

        [Fact]
        public void FriendWhoFellsTheRaidGivesTheFinderItsRewardAsAPost()
        {
            // The first finds Raid Golem by a won quick play; the second, its friend, fells it from its raid list: the finisher's
            // medals at once, the finder's (and its participant's gold, having quick-played it) as posts.
            string[] keys = { "AuthToken", "GuestAuthToken:Localhost" };
            _server.NewUserSetup = uc =>
            {
                (uc.User.MaxStage, uc.User.RemainingQuickPlayCount) = (200701, 3);
                uc.SetStageGrade(1, UserStageGrade.A);
                uc.Teams[1] = new UserTeam("", new[] { uc.GainItem(10006423, 70).Key, 0, 0, 0 });
            };
            StartTests.Play("LoginScene", StartTests.ToMainScene + "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\nclick SlotTemplate(Clone)/StartButton\nwait 2\n"
                + "click QuickPlayButton\nwait 1\nclick ButtonQuickPlay\nwait 10\nclick RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 5\nclick EncounterFriendRaidDialog/EnterButton\nwait 5\n"
                + "click EnterButton\nwait 2\nclick QuickPlayButton\nwait 1\nclick ButtonQuickPlay\nwait 5\nclick RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 3\nclick DialogCloseButton\nwait 5\n");
            var first = keys.Select(k => PlayerPrefs.GetString(k)).ToArray();
            Array.ForEach(keys, PlayerPrefs.DeleteKey);
            _server.NewUserSetup += uc => uc.Friends[1] = new UserFriend();

            // (Made, the second comes again: a login brings its friends' raids.)
            var login = StartTests.ToMainScene.Substring(0, StartTests.ToMainScene.IndexOf("click RightButton"));
            StartTests.Play("LoginScene", StartTests.ToMainScene);
            var screen = StartTests.Play("LoginScene", login + "click ChallengingRegionButton\nwait 2\nclick Buttons/ButtonTemplate(Clone)#1\nwait 3\nclick UnparticipatedTabButton\nwait 1\n"
                + "click EnterButton\nwait 3\nclick EnterButton\nwait 2\nclick StartButton\nwait 3\n"
                + "click UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 20\nclick RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 3\nshow\n");
            Assert.Contains("GameFriendRaidResultDialog/Accessor/BossHpLabel: 0(0%)", screen);
            Assert.Equal(1000, G.Uc.User.Medal);

            for (int i = 0; i < keys.Length; ++i)
                PlayerPrefs.SetString(keys[i], first[i]);
            screen = StartTests.Play("LoginScene", login + "click PostButton\nwait 2\nclick TakeAllButton\nwait 2\n");
            Assert.Contains("StatBar_Medal_Label: 3,000", screen);
        }
    }
}
