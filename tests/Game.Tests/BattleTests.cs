using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The battle (J33): the offline game that LoginScene's dev panel starts runs the test stage in GameScene.
    public class BattleTests
    {
        [Fact]
        public void OfflineGameRunsTheTestStageBattle()
        {
            foreach (var key in new[] { "PermissionDialog", "AgreementSigned", "PushSignedExt" })
                PlayerPrefs.SetInt(key, 1);

            var screen = StartTests.Play("LoginScene", "wait 8\nclick DevPanelWidget\nclick OfflineGameButton\nwait 1\nclick StartButton\nwait 6\n");

            var scene = Object.FindObjectOfType<GameScene>();
            Assert.Contains("WaveInfo/CurrentWaveLabel: 1", screen);
            Assert.Contains("WaveInfo/MonsterCountLabel: 1", screen);
            Assert.Contains("SkillButtonTemplate(Clone)/Name: Bullet Storm", screen);
            Assert.Equal(5, scene.Controller.Party.GetCharacters().Count());
            Assert.Single(scene.Controller.WaveManager.GetSpawnedMonsters());
        }
    }
}
