using System.Linq;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The party page starts Sky Fortress' first stage (200701) with the team and tank chosen; the won battle
    // finishes back on MainScene; a cleared stage's quick play; a coplay friend's skill.
    public class AdventureStageTests
    {
        const string ToTeam = "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\nclick SlotTemplate(Clone)/StartButton\nwait 2\n";

        // Started without a friend (asked: yes); the leader's skill kills the stage's slime at once.
        const string StartAndWin = "click StartButton\nwait 1\nclick Button1\nwait 3\nclick UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\n";

        [Fact]
        public void OfflineStartLoadsTheStageWithTheChosenTeamAndTank()
        {
            var screen = StartTests.Play("MainScene", ToTeam + "click TeamRightArrow\nwait 1\nclick TankRightArrow\nwait 1\nshow\nclick StartButton\nwait 1\nclick Button1\nwait 3\n");
            var (stage, tank, members) = (G.GameContext.StageId, G.GameContext.TankId, G.GameContext.Members.Take(4).Select(m => m.InventoryItemId).ToArray());
            // The choices are kept for the offline user (PlayerPrefs): the next test's starts with the first team and tank again.
            G.MainContext.TeamId = 1;
            TankManager.SetTankId(GameCommon.Data.RegionType.Normal, G.Uc.User.MainTankId);

            Assert.Contains("Adventure_Team/StageCaption: 7-1 Entrance", screen);
            Assert.Contains("NormalView/TeamNameLabel: 기타 등등", screen);
            Assert.Equal("GameScene", Application.loadedLevelName);
            Assert.Equal((200701, 180003), (stage, tank));
            Assert.Equal(new[] { 5, 6, 0, 0 }, members);
            Assert.Contains("WaveInfo/MonsterCountLabel: 1", screen);
            Assert.DoesNotContain("TutorialSkipButton", screen);
        }

        [Fact]
        public void OfflineWonBattleShowsItsResultAndReturnsToTheStageList()
        {
            var screen = StartTests.Play("MainScene", ToTeam + StartAndWin + "wait 10\nshow\nclick ReturnButtons_OkButton\nwait 5\n");

            Assert.Equal(GameCommon.Message.GameResult.Win, G.GameContext.Result);
            Assert.Contains("UI Root/ResultScene/Accessor/Stage_RegionNumber: 7", screen);
            Assert.Contains("ReturnButtons/ReturnButtons_NextStageButton [button]", screen);
            Assert.Equal("MainScene", Application.loadedLevelName);
            Assert.Equal("Adventure_World", G.ActivePageNavigator.CurrentPageName);
            Assert.Contains("NormalRegionDialog/TitleLabel: Sky Fortress", screen);
        }

        // The first coplay friend chosen (Arrow Rain) joins the battle with the friend's skill on the fifth skill button.
        [Fact]
        public void OfflineStartWithACoplayFriendGivesItsSkill()
        {
            var screen = StartTests.Play("MainScene", ToTeam + "click SlotTemplate(Clone)/SelectButton\nwait 1\nclick StartButton\nwait 3\n");

            Assert.Equal("GameScene", Application.loadedLevelName);
            Assert.Contains("SkillButtonAnchor4/SkillButtonTemplate(Clone)/Name: Arrow Rain", screen);
        }

        // Green Meadow's Boss Lair (its last stage) first won clears the region: its exp (the stage's stamina) levels the
        // user up in the result, which plays the region's character's cut scene and has no next stage, and the world
        // map's RankUpDialog shows rank 2.
        const string Skill = "click UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\n";

        [Fact]
        public void RegionsLastStageWonRanksUpTheUser()
        {
            var server = StartTests.StartServer();
            server.NewUserSetup = uc =>
            {
                uc.User.MaxStage = 200104;
                uc.User.Exp = 33;
                uc.Teams[1] = new UserTeam("", new[] { uc.GainItem(10006423, 70).Key, 0, 0, 0 });
            };
            try
            {
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click AdventureButton\nwait 2\nclick RegionButton#2\nwait 2\nclick StartButton #5\nwait 2\n"
                    + "click StartButton\nwait 1\nclick Button1\nwait 4.5\n" + Skill + "wait 0.5\n" + Skill + "wait 2\n" + Skill + "wait 12\nclick RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 3\nshow\n"
                    + "click DialogCloseButton\nwait 3\nclick Button1\nwait 3\nshow\nclick ButtonOk\nwait 3\nshow\nclick ReturnButtons_OkButton\nwait 8\n");
                var result = screen.Substring(screen.IndexOf("scene ResultScene"));
                Assert.Contains("UserLevelUpDialog/LevelUpSplash/Subtitles/SubtitleTemplate(Clone)/Label: 2", result);
                // The region's character (its RewardCid), new to the user, plays its CharacterAcquired cut scene.
                Assert.Contains("ResultScene/CutScene Root/CutScene_CharacterAcquired(Clone)/CharacterInfo/NameLabel: Flame Rosa", result);
                Assert.Contains("ReturnButtons/ReturnButtons_OkButton [button]", result);
                Assert.DoesNotContain("ReturnButtons_NextStageButton", result);
                Assert.Contains("RankUpDialog/RankUp_ClearLabel: 지역 1스테이지를 모두 클리어 하였습니다.", screen);
                Assert.Equal((200105, 2, 2, 1), (G.Uc.User.MaxStage, G.Uc.User.Rank, G.Uc.User.Level, G.Uc.User.Exp));
            }
            finally
            {
                server.Stop();
            }
        }

        // A new guest with Sky Fortress open (200608 cleared; or its first stage cleared with grade A) and a Legendary Flame
        // Pyra leading team 1.
        static string PlayOnServer(bool cleared, int stamina, string commands)
        {
            var server = StartTests.StartServer();
            server.NewUserSetup = uc =>
            {
                uc.User.MaxStage = cleared ? 200701 : 200608;
                uc.SetStageGrade(1, cleared ? UserStageGrade.A : UserStageGrade.None);
                uc.User.Stamina = (short)stamina;
                uc.User.RemainingQuickPlayCount = cleared ? 3 : 0;
                uc.User.StaminaRefillTime = Core.Utility.Clock.ServiceNow;
                uc.Teams[1] = new UserTeam("", new[] { uc.GainItem(10006423, 70).Key, 0, 0, 0 });
            };
            try
            {
                return StartTests.Play("LoginScene", StartTests.ToMainScene + ToTeam + commands);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ServerStartSpendsStaminaAndTheWinGivesTheStageRewards()
        {
            var screen = PlayOnServer(false, 30, StartAndWin + "wait 10\nclick RewardBoxTemplate(Clone)\nwait 2\nshow\nclick DoneButton\nwait 6\n"
                + "click Button1\nwait 3\nshow\nclick ReturnButtons_OkButton\nwait 6\n");

            Assert.Contains("GameSelectRewardDialog/RewardBoxes/RewardBoxTemplate(Clone)/ProductSlot/ProductSlot(Clone)/CountLabel: 1,080", screen);
            // The result: the reward's gold once, the stage's exp (its stamina) to the user and the leader, the next stage.
            var result = screen.Substring(screen.IndexOf("scene ResultScene"));
            Assert.Contains("Rewards/RewardTemplate(Clone)/ProductSlot/CountLabel: 1,080", result);
            Assert.Contains("Accessor/UserExpLabel: 6/35", result);
            Assert.Contains("ReturnButtons/ReturnButtons_NextStageButton [button]", result);
            Assert.Contains("TopBar/StatBar_Stamina_Label: 24/30", screen);
            Assert.Equal(1000 + 1080 + 2160, G.Uc.User.Gold);
            Assert.Equal((200701, 1, 6), (G.Uc.User.MaxStage, G.Uc.User.Level, G.Uc.User.Exp));
            Assert.Equal("Adventure_World", G.ActivePageNavigator.CurrentPageName);
            Assert.Contains("NormalRegionDialog/TitleLabel: Sky Fortress", screen);
        }

        // The box the key doesn't open holds the stage's reward not given (its character, 10003231); one more box bought
        // for the product's 5 rubies gives it.
        [Fact]
        public void OneMoreBoxBoughtGivesTheStageRewardNotGiven()
        {
            var screen = PlayOnServer(false, 30, StartAndWin + "wait 10\nclick RewardBoxTemplate(Clone)\nwait 2\nshow\nclick BuyMoreButton\nwait 1\nclick ConfirmButton\nwait 5\n"
                + "click RewardBoxTemplate(Clone)#2\nwait 2\n");

            Assert.Contains("GameSelectRewardDialog/BuyMoreButton/Label: 5개를 사용해 한 번 더 열기", screen);
            Assert.Equal((30 - 5, 3), (G.Uc.User.GetRuby(), G.Uc.Items.Count));
            Assert.Contains(G.Uc.Items.Values, i => i.CharacterId == 10003231);
        }

        // Trail (1-2, wave Stage/200102.json: a move pattern, a spawn group, a spitting slime's bullets, drops) won by a new
        // guest's skill buttons.
        [Fact]
        public void ServerSecondStageIsWonByClicks()
        {
            var server = StartTests.StartServer();
            server.NewUserSetup = uc => uc.User.MaxStage = GameCommon.Data.EidTable.Stage.FirstStage;
            const string Skill = "click SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 5\n";
            try
            {
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click AdventureButton\nwait 2\nclick RegionButton#2\nwait 2\n"
                    + "click SlotTemplate(Clone)/StartButton#2\nwait 2\nclick StartButton\nwait 1\nclick Button1\nwait 4\nshow\n" + string.Concat(Enumerable.Repeat(Skill, 6))
                    + "click RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 6\nclick Button1\nwait 2\nclick ReturnButtons_OkButton\nwait 6\n");

                Assert.Contains("WaveInfo/TotalWaveLabel: 2", screen);
                Assert.Equal(GameCommon.Message.GameResult.Win, G.GameContext.Result);
                Assert.Equal(200102, G.Uc.User.MaxStage);
                Assert.Contains("NormalRegionDialog/TitleLabel: Green Meadow", screen);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void StartWithoutEnoughStaminaIsRefused()
        {
            var screen = PlayOnServer(false, 2, "click StartButton\nwait 1\n");

            Assert.Contains("PurchaseInductionDialog/DescriptionLabel1: 행동력이 부족해서 입장할 수 없습니다.", screen);
            Assert.Equal("MainScene", Application.loadedLevelName);
            Assert.Equal(2, G.Uc.User.Stamina);
        }

        [Fact]
        public void QuickPlayOfAClearedStageShowsItsRewardsAndResult()
        {
            var screen = PlayOnServer(true, 30, "click QuickPlayButton\nwait 1\nshow\nclick ButtonQuickPlay\nwait 10\nclick RewardBoxTemplate(Clone)\nwait 2\nshow\n"
                + "click DoneButton\nwait 5\nshow\nclick ReturnButtons_OkButton\nwait 5\n");

            Assert.Contains("QuickPlayDialog/MessageLabel: 빠른 전투로 바로 클리어하시겠습니까?", screen);
            Assert.Contains("GameSelectRewardDialog/RewardBoxes/RewardBoxTemplate(Clone)/ProductSlot/ProductSlot(Clone)/CountLabel: 1,080", screen);
            Assert.Contains("UI Root/ResultScene/Accessor/Stage_NameLabel: Entrance", screen);
            Assert.Equal((24, 1000 + 1080, 2), (G.Uc.User.Stamina, G.Uc.User.Gold, G.Uc.User.RemainingQuickPlayCount));
            Assert.Equal("Adventure_World", G.ActivePageNavigator.CurrentPageName);
        }
    }
}
