using System;
using GameCommon.Data;
using GameCommon.Model;
using Xunit;

namespace Game.Tests
{
    // Chat (J47), guild (J48), missions (J49) and festivals (J50) as a user runs them: the Player's frame loop and clicks,
    // against the game-server stand-in after a guest login (offline from MainScene where the code has that branch).
    public class ChatGuildTests : IDisposable
    {
        readonly GameServer.Server _server;

        public ChatGuildTests()
        {
            _server = StartTests.StartServer();
        }

        public void Dispose()
        {
            StartTests.FreshStart();
            _server.Stop();
        }

        [Fact]
        public void MissionsShowTheirProgressAndAFinishedOnesRewardIsTaken() // J49
        {
            // A user past the missions' stage who cleared stage 1-1: its mission is finished.
            _server.NewUserSetup = uc =>
            {
                uc.User.MaxStage = 200105;
                uc.Missions[230001] = new UserMission(MissionState.Open, 1);
            };

            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click MissionButton\nwait 2\nclick InfinitlyTabButton\nwait 1\n");
            Assert.Contains("Infinitly/Missions/MissionTemplate(Clone)/ProgressBar_Label: 1/1", screen);

            var gold = G.Uc.User.Gold;
            screen = StartTests.Play(null, "click ReceiveRewardButton\nwait 3\n");
            Assert.Equal(gold + 500, G.Uc.User.Gold);
            Assert.Equal(MissionState.Completed, G.Uc.Missions[230001].State);
            Assert.Contains("StatBar_Gold_Label: " + (gold + 500).ToString("N0"), screen);
        }
    }
}
