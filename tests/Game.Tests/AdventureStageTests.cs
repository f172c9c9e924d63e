using System.Linq;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J31: the party page starts Sky Fortress' first stage (200701) with the team and tank chosen; J34: the won battle
    // finishes back on MainScene; J32: a cleared stage's quick play.
    public class AdventureStageTests
    {
        const string ToTeam = "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\nclick SlotTemplate(Clone)/StartButton\nwait 2\n";

        // Started without a friend (asked: yes); the leader's skill kills the stage's slime at once.
        const string StartAndWin = "click StartButton\nwait 1\nclick Button1\nwait 3\nclick UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\n";

        [Fact]
        public void OfflineStartLoadsTheStageWithTheChosenTeamAndTank()
        {
            var screen = StartTests.Play("MainScene", ToTeam + "click TeamRightArrow\nwait 1\nclick TankRightArrow\nwait 1\nshow\nclick StartButton\nwait 1\nclick Button1\nwait 3\n");

            Assert.Contains("Adventure_Team/StageCaption: 7-1 Entrance", screen);
            Assert.Contains("NormalView/TeamNameLabel: 기타 등등", screen);
            Assert.Equal("GameScene", Application.loadedLevelName);
            Assert.Equal(200701, G.GameContext.StageId);
            Assert.Equal(180003, G.GameContext.TankId);
            Assert.Equal(new[] { 5, 6, 0, 0 }, G.GameContext.Members.Take(4).Select(m => m.InventoryItemId));
            Assert.Contains("WaveInfo/MonsterCountLabel: 1", screen);
        }

        [Fact]
        public void OfflineWonBattleReturnsToTheStageList()
        {
            var screen = StartTests.Play("MainScene", ToTeam + StartAndWin + "wait 10\n");

            Assert.Equal(GameCommon.Message.GameResult.Win, G.GameContext.Result);
            Assert.Equal("MainScene", Application.loadedLevelName);
            Assert.Equal("Adventure_World", G.ActivePageNavigator.CurrentPageName);
            Assert.Contains("NormalRegionDialog/TitleLabel: Sky Fortress", screen);
        }
    }
}
