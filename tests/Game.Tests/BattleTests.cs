using System.Linq;
using GameCommon.Message;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The battle (J33): the offline game that LoginScene's dev panel starts runs the test stage in GameScene.
    public class BattleTests
    {
        const string ToBattle = "wait 8\nclick DevPanelWidget\nclick OfflineGameButton\nwait 1\nclick StartButton\nwait 6\n";

        static string Play(string commands)
        {
            foreach (var key in new[] { "PermissionDialog", "AgreementSigned", "PushSignedExt" })
                PlayerPrefs.SetInt(key, 1);
            return StartTests.Play("LoginScene", ToBattle + commands);
        }

        [Fact]
        public void OfflineGameRunsTheTestStageBattle()
        {
            var screen = Play("");

            var scene = Object.FindObjectOfType<GameScene>();
            Assert.Contains("WaveInfo/CurrentWaveLabel: 1", screen);
            Assert.Contains("WaveInfo/MonsterCountLabel: 1", screen);
            Assert.Contains("SkillButtonTemplate(Clone)/Name: Bullet Storm", screen);
            Assert.Equal(5, scene.Controller.Party.GetCharacters().Count());
            Assert.Single(scene.Controller.WaveManager.GetSpawnedMonsters());
        }

        [Fact]
        public void SkillKillsTheWaveAndTheClearedGameGoesBackToLogin()
        {
            var screen = Play("click UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 2\nshow\nwait 4\n");

            Assert.Contains("WaveInfo/MonsterCountLabel: 0", screen);
            Assert.Equal(GameResult.Win, G.GameContext.Result);
            Assert.Equal("LoginScene", Application.loadedLevelName);
        }

        [Fact]
        public void MonsterDestroysTheTankAndTheLostGameGoesBackToLogin()
        {
            var screen = Play("wait 15\nshow\nwait 10\n");

            Assert.Contains("CoreInfo/HpCount: 0", screen);
            Assert.Equal(GameResult.Defeat, G.GameContext.Result);
            Assert.Equal("LoginScene", Application.loadedLevelName);
        }

        [Fact]
        public void BackKeyPausesTheBattleUntilContinue()
        {
            var screen = Play("key Escape\nwait 20\nshow\nclick ContinueGameButton\nwait 1\n");

            Assert.Contains("DialogRoot/GamePauseDialog/ContinueGameButton [button]", screen);
            Assert.Contains("CoreInfo/HpCount: 1000", screen);
            Assert.Null(G.UiManager.GetModalHandle<GamePauseDialog>());
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
