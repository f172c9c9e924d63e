/*
 * These tests run the battle through StartTests.Play scripts and check the screen text each script
 * returns, along with the global state left in G, GameScene and the loaded level. Offline tests go
 * through Play, which enters the game from LoginScene's dev panel. Server tests start the server
 * first and set NewUserSetup before the login that creates the user, so it shapes that user's
 * stages, items, team and flags. The server is stopped in a finally, so it stops even when a
 * script throws. A later Play call with a null scene goes on from wherever the previous one left
 * off.
 */
using System.Linq;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The battle: the offline game that LoginScene's dev panel starts runs the test stage in GameScene (or the
    // first stage of the region that `regionClicks` clicks on its region list pick).
    public class BattleTests
    {
        /// <summary>
        /// Builds the offline script in this order: the login wait, the dev panel, then `picks`,
        /// then `regionClicks` region-list clicks, then the start button, then `commands`. The
        /// picks and region clicks come before StartButton so they take effect before the battle
        /// loads.
        /// </summary>
        static string Play(string commands, int regionClicks = 0, string picks = "")
        {
            // Each of the three keys is set to 1 before every script, so every call starts from
            // the same stored values.
            foreach (var key in new[] { "PermissionDialog", "AgreementSigned", "PushSignedExt" })
                PlayerPrefs.SetInt(key, 1);
            // With regionClicks 2 this gives "click RegionList\nclick RegionList\n". With 0 it is
            // empty and the test stage stays picked.
            var region = string.Concat(Enumerable.Repeat("click RegionList\n", regionClicks));
            return StartTests.Play("LoginScene", "wait 8\nclick DevPanelWidget\nclick OfflineGameButton\nwait 1\n" + picks + region + "click StartButton\nwait 3\n" + commands);
        }

        [Fact]
        public void OfflineGameRunsTheTestStageBattle()
        {
            var screen = Play("");

            // Play returns while GameScene is still loaded, so the live controller can be
            // inspected after the script.
            var scene = Object.FindObjectOfType<GameScene>();
            Assert.Contains("WaveInfo/CurrentWaveLabel: 1", screen);
            Assert.Contains("WaveInfo/MonsterCountLabel: 1", screen);
            Assert.Contains("SkillButtonTemplate(Clone)/Name: Bullet Storm", screen);
            Assert.Equal(5, scene.Controller.Party.GetCharacters().Count());
            // Outside developer mode the dev buttons stay off, as the scene saved them.
            Assert.False(G.DeveloperMode);
            Assert.DoesNotContain("DevWaveSkipButton", screen);
        }

        [Fact]
        public void PartyAutoFireClearsTheStageAndTheClearedGameGoesBackToLogin()
        {
            // The mid-script show captures the cleared wave. The later wait lets the game finish,
            // and by then the scene is LoginScene again.
            var screen = Play("wait 5\nshow\nwait 9\n");

            Assert.Contains("WaveInfo/MonsterCountLabel: 0", screen);
            Assert.Equal(GameResult.Win, G.GameContext.Result);
            Assert.Equal("LoginScene", Application.loadedLevelName);
        }

        [Fact]
        public void SkillButtonFiresItsSkillAndStartsItsCoolDown()
        {
            // The 0.2 s wait is short enough that the cool-down label has not yet dropped from 14.
            var screen = Play("click UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 0.2\n");

            Assert.Contains("SkillInfo/Name: Bullet Storm", screen);
            Assert.Contains("SkillButtonAnchor0/SkillButtonTemplate(Clone)/CoolDownLabel: 14", screen);
            Assert.Contains("WaveInfo/MonsterCountLabel: 0", screen);
        }

        // The first member's fourth kind, Flame Wren: her Binding Arrow (110016) had no prefab.
        [Fact]
        public void SkillThatHadNoPrefabFiresAndStartsItsCoolDown()
        {
            // Three KindList clicks move the first member from his first kind to his fourth before
            // the battle starts.
            var screen = Play("click UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 0.2\n", 0, "click KindList\nclick KindList\nclick KindList\n");

            Assert.Contains("SkillButtonAnchor0/SkillButtonTemplate(Clone)/Name: Binding Arrow", screen);
            Assert.Contains("SkillButtonAnchor0/SkillButtonTemplate(Clone)/CoolDownLabel: 16", screen);
        }

        // Two Whirlwinds (the third and fifth members') are two clones of one prefab: each keeps its own cool-down (the iron slime
        // keeps the wave on).
        [Fact]
        public void ClonesOfOneSkillPrefabKeepTheirOwnCoolDown()
        {
            // The two buttons are clicked 1.5 s apart, so their cool-downs start at different
            // times. Each anchor's label is checked on its own, so one clone sharing or resetting
            // the other's cool-down would show up.
            var screen = Play("click UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor2/SkillButtonTemplate(Clone)\nwait 1.5\n"
                + "click UI Root/GameScene/SkillButtonAnchor4/SkillButtonTemplate(Clone)\nwait 0.5\n", 2);

            Assert.Contains("SkillButtonAnchor2/SkillButtonTemplate(Clone)/CoolDownLabel: 1", screen);
            Assert.Contains("SkillButtonAnchor4/SkillButtonTemplate(Clone)/CoolDownLabel: 1", screen);
        }

        [Fact]
        public void KilledMonstersItemDropIsCollectedAndPowersUpTheParty()
        {
            // No screen text is needed here, because the buff widget and each character's
            // condition are read straight from the scene.
            Play("wait 5\n");

            var scene = Object.FindObjectOfType<GameScene>();
            Assert.True(scene.BuffPowerUp.gameObject.activeSelf);
            Assert.All(scene.Controller.Party.GetCharacters(), c => Assert.True(c.GetCondition(CharacterCondition.AttackPower).Active));
        }

        [Fact]
        public void MonsterThePartyCannotKillDestroysTheTankAndTheLostGameGoesBackToLogin()
        {
            // The show at 33 s captures the destroyed tank before the further 20 s lets the defeat
            // return the game to LoginScene.
            var screen = Play("wait 33\nshow\nwait 20\n", 2);

            Assert.Contains("CoreInfo/HpCount: 0", screen);
            Assert.Equal(GameResult.Defeat, G.GameContext.Result);
            Assert.Equal("LoginScene", Application.loadedLevelName);
        }

        [Fact]
        public void TanksHealSkillRestoresTheStruckCore()
        {
            var screen = Play("wait 22\n", 2);

            var core = Object.FindObjectOfType<GameScene>().Controller.Core;
            // Multiplying before dividing keeps integer rounding to a single step: a MaxHp of 1000
            // gives 1000 * 11 / 10 = 1100.
            Assert.Equal(core.MaxHp * 11 / 10, (int)core.TotalCoreHeal); // the start's fill and one heal of 10 %
            // The label is compared with the core's Hp truncated by the int cast.
            Assert.Contains("CoreInfo/HpCount: " + (int)core.Hp, screen);
            Assert.Contains("CoreInfo/SkillDescription: Repairs the tank every 10 seconds.", screen);
        }

        [Fact]
        public void ColosseumStageRunsToItsClear()
        {
            Play("wait 12\n", 10);

            Assert.Equal(RegionType.Colosseum, G.GameContext.StageDesc.Type);
            Assert.Equal(GameResult.Win, G.GameContext.Result);
            Assert.Equal("LoginScene", Application.loadedLevelName);
        }

        // No click opens a Colosseum region (the world map has no case for it): its party page is opened as the code opens
        // a stage's, and the leader's skill wins; the finish gives the stage's sure soul stone.
        [Fact]
        public void ColosseumServerWinGivesItsSoulStone()
        {
            var server = StartTests.StartServer();
            // GainItem's Key makes the new character team 1's leader, and the other three team
            // places are left at 0.
            server.NewUserSetup = uc => uc.Teams[1] = new UserTeam("", new[] { uc.GainItem(10006423, 70).Key, 0, 0, 0 });
            string screen;
            try
            {
                StartTests.Play("LoginScene", StartTests.ToMainScene);
                // GoTo opens the party page directly between the two scripts. The next Play passes
                // null so it goes on in MainScene.
                G.ActivePageNavigator.GoTo("Adventure_Team", new MainScene_Adventure_Team.Argument { StageId = 207001 });
                screen = StartTests.Play(null, "wait 2\nclick StartButton\nwait 1\nclick Button1\nwait 3\n"
                    + "click UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 10\nclick RewardBoxTemplate(Clone)\nwait 2\n");
            }
            finally
            {
                server.Stop();
            }

            Assert.Equal(GameResult.Win, G.GameContext.Result);
            Assert.Contains("RewardBoxTemplate(Clone)/ProductSlot/ProductSlot(Clone)/CountLabel: 1", screen);
            // This reads whichever ProductSlot FindObjectOfType returns, which is the reward slot
            // counted on screen.
            Assert.Equal(50005521, Object.FindObjectOfType<ProductSlot>().SoulStoneSlot.SoulStoneId);
            Assert.Equal(1, G.Uc.SoulStones[50005521].Count);
        }

        // Sky Fortress 7-1 from the party page, with a team whose leader doesn't shoot (a crystal): the slime wins (about 45 s).
        static string LoseServerBattle(string commands, bool usedFreeContinue = false)
        {
            // The battle's outcome hangs on this setup: MaxStage 200608 opens 7-1, Stamina 30 pays
            // for the start, and the sole team member is the crystal. With usedFreeContinue the
            // free continue is marked used and both ruby balances are zeroed, so a continue must
            // be paid for.
            var server = StartTests.StartServer();
            server.NewUserSetup = uc =>
            {
                uc.User.MaxStage = 200608;
                uc.User.Stamina = 30;
                if (usedFreeContinue)
                {
                    uc.User.UserFlag |= UserFlag.FirstFreeContinue;
                    uc.User.RubyCash = uc.User.RubyEvent = 0;
                }
                uc.Teams[1] = new UserTeam("", new[] { uc.GainItem(10008921, 1).Key, 0, 0, 0 });
            };
            try
            {
                // The return value is computed before the finally stops the server, so callers
                // assert on a game whose server has already stopped.
                return StartTests.Play("LoginScene", StartTests.ToMainScene + "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\n"
                    + "click SlotTemplate(Clone)/StartButton\nwait 2\nclick StartButton\nwait 1\nclick Button1\nwait 45\n" + commands);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void LostServerBattleAsksToContinueAndItsGiveUpFinishesTheGame()
        {
            // The first show captures the continue dialog at the defeat. The later clicks answer
            // the give-up and the defeat result, which leads back to MainScene.
            var screen = LoseServerBattle("show\nclick GiveUpButton\nwait 10\nshow\nclick Button1\nwait 2\nclick DefeatReturnButtons_OkButton\nwait 5\n");

            Assert.Contains("GameContinueDialog/Description: [282828]Repairs the tank fully and goes on with the battle.[-]", screen);
            Assert.Equal(GameResult.GameOver, G.GameContext.Result);
            // The lost normal stage's result gives the stamina back (ResultScene's defeat).
            Assert.Contains("ProductMessageBox/CaptionLabel: 행동력 반환", screen);
            Assert.Equal("MainScene", Application.loadedLevelName);
        }

        [Fact]
        public void ContinueRevivesTheTankForItsFirstFreeUse()
        {
            var screen = LoseServerBattle("click ContinueButton\nwait 0.1\nclick Button1\nwait 0.5\nshow\nwait 1\n");

            Assert.Contains("CoreInfo/HpCount: 1000", screen);
            Assert.Equal(1, G.GameContext.GameContinueCount);
            // The bitwise and keeps only the FirstFreeContinue bit, so this holds exactly when the
            // continue has set that flag.
            Assert.Equal(UserFlag.FirstFreeContinue, G.Uc.User.UserFlag & UserFlag.FirstFreeContinue);
        }

        [Fact]
        public void ContinueWithoutRubiesAsksToBuyThem()
        {
            // Passing true uses up the free continue and leaves no rubies, so the confirmed
            // continue asks to buy them instead of reviving.
            var screen = LoseServerBattle("click ContinueButton\nwait 0.1\nclick Button1\nwait 0.5\n", true);

            Assert.Contains("UiMessageBox/MessageLabel: 루비가 부족합니다.", screen);
            Assert.Equal(0, G.GameContext.GameContinueCount);
        }

        // Sky Fortress 7-2 (its own waves: Sky Slimes sized from its recommended power, 7,800) is lost by a new guest's starter
        // alone: GameContinueDialog, then the give-up's defeat result; the stage stays uncleared.
        [Fact]
        public void TeamFarBelowTheRecommendedPowerLosesTheStage()
        {
            var server = StartTests.StartServer();
            // The tuple assignment sets MaxStage and Stamina together. 200701 opens 7-2, which the
            // #2 start button picks.
            server.NewUserSetup = uc => (uc.User.MaxStage, uc.User.Stamina) = (200701, 30);
            try
            {
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\n"
                    + "click SlotTemplate(Clone)/StartButton#2\nwait 2\nshow\nclick StartButton\nwait 1\nclick Button1\nwait 60\nshow\nclick GiveUpButton\nwait 10\nclick Button1\nwait 2\nshow\n");

                Assert.Contains("Adventure_Team/WinRateLabel: 22%", screen);
                Assert.Contains("GameContinueDialog/GiveUpButton [button]", screen);
                Assert.Equal(GameResult.GameOver, G.GameContext.Result);
                Assert.Contains("DefeatReturnButtons/DefeatReturnButtons_OkButton [button]", screen);
                // MaxStage unchanged at 200701 shows the lost stage stays uncleared.
                Assert.Equal(200701, G.Uc.User.MaxStage);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void BackKeyPausesTheBattleUntilContinue()
        {
            // Twenty seconds pass while paused, yet the screen still shows the one monster. After
            // ContinueGameButton, the closed modal and a nonzero time scale show the battle has
            // resumed.
            var screen = Play("key Escape\nwait 20\nshow\nclick ContinueGameButton\nwait 1\n");

            Assert.Contains("DialogRoot/GamePauseDialog/ContinueGameButton [button]", screen);
            Assert.Contains("WaveInfo/MonsterCountLabel: 1", screen);
            Assert.Null(G.UiManager.GetModalHandle<GamePauseDialog>());
            Assert.NotEqual(0f, Time.timeScale);
        }
    }
}
