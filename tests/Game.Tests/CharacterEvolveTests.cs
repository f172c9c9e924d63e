using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J16-J18: the Character page's Evolve, Transcend and Awaken tabs as a user runs them: the Player's frame loop and
    // clicks from MainScene's offline start, or against the game-server stand-in after a guest login.
    public class CharacterEvolveTests : IDisposable
    {
        // Guest login and a new player with the first starter character (Flame Rosa), as LoginTests runs them, to the Character page.
        const string ToCharacterPage = "wait 10\nclick LoginButton_Guest\nclick Button1\nwait 2\nclick Button1\nwait 2\nclick TouchHere_Accessor\nwait 5\n"
            + "click CreateButton\nclick ButtonOk\nclick Button1\nwait 5\nclick CharacterButton\nwait 2\n";
        // The offline user's inventory as the Evolve tab lists it: the 3rd slot is item 9, Veteran Flame Pyra.
        const string Evolve = "click CharacterButton\nwait 2\nclick EvolveTabButton\nwait 1\nclick SlotTemplate(Clone)/CharacterSlot#3\nwait 1\n";

        readonly GameServer.Server _server = Player.Program.StartServer();

        public void Dispose()
        {
            StartTests.FreshStart();
            _server.Stop();
            // A program started anew opens the Character page on its first tab, not on the tab this test left it at.
            typeof(MainScene_Character).GetField("_lastTabIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        }

        static string Play(string commands, List<string> exceptions, string scene = "MainScene")
        {
            StartTests.FreshStart();
            Application.LogCallback log = (message, stack, type) =>
            {
                if (type == LogType.Exception)
                    exceptions.Add(message + "\n" + stack);
            };
            var output = new StringWriter();
            Application.logMessageReceived += log;
            try
            {
                Player.Program.Run(scene, new StringReader(commands + "show\nquit\n"), output);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return output.ToString();
        }

        // The same against the game-server stand-in, whose new user the setup changes (the stages cleared, the items owned).
        string PlayOnServer(Action<TrackableUserContext> setup, string commands, List<string> exceptions)
        {
            _server.NewUserSetup = uc =>
            {
                uc.User.MaxStage = 999999;
                setup(uc);
            };
            PlayerPrefs.SetInt("PermissionDialog", 1);
            PlayerPrefs.SetInt("AgreementSigned", 1);
            PlayerPrefs.SetInt("PushSignedExt", 1);
            foreach (var key in new[] { "AuthToken", "LastSelectedServer", "GuestAuthToken:Localhost", "GuestAuthToken:" + BuildSetting.ServerName })
                PlayerPrefs.DeleteKey(key);
            return Play(ToCharacterPage + commands, exceptions, "LoginScene");
        }

        [Fact]
        public void OfflineEvolvePlaysTheCutSceneOfTheEvolvedCharacter() // J16
        {
            var exceptions = new List<string>();
            var screen = Play(Evolve + "show\nclick EvolveButton\nwait 5\nshow\nclick ButtonOk\nwait 3\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Contains("Evolve/EvolveButtonPriceLabel: 5,000", screen);
            Assert.Contains("CutScene_Evolve(Clone)/CharacterInfo/NameLabel: Legendary Flame Pyra", screen);
            var last = screen.Substring(screen.LastIndexOf("scene MainScene"));
            Assert.DoesNotContain("CutScene_Evolve", last);
            Assert.DoesNotContain("EvolveButtonPriceLabel", last);
        }

        [Fact]
        public void EvolveOnTheServerTurnsTheCharacterIntoItsTargetForTheMaterialAndGold() // J16
        {
            var exceptions = new List<string>();
            var screen = PlayOnServer(uc => uc.GainItem(10008921), "click EvolveTabButton\nwait 1\nclick SlotTemplate(Clone)/CharacterSlot#1\nwait 1\n"
                + "click EvolveButton\nwait 5\nshow\nclick ButtonOk\nwait 3\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Contains("CutScene_Evolve(Clone)/CharacterInfo/NameLabel: Veteran Flame Rosa", screen);
            Assert.Equal(10000322, G.Uc.Items[1].CharacterId);
            Assert.Single(G.Uc.Items);
            Assert.Equal(0, G.Uc.User.Gold);
        }

        [Theory]
        [InlineData(999, false, "MessageLabel: 골드가 부족합니다.")]
        [InlineData(1000, true, "MessageLabel: 팀에 참가중인 상태의 캐릭터는 진화재료로 사용될 수 없습니다.")]
        public void EvolveRefusesTooLittleGoldAndAMaterialInATeam(int gold, bool materialInTeam, string message) // J16
        {
            var exceptions = new List<string>();
            var screen = PlayOnServer(uc =>
            {
                uc.User.Gold = gold;
                var material = uc.GainItem(10008921).Key;
                if (materialInTeam)
                    uc.Teams.Add(2, new UserTeam(string.Empty, new[] { material, 0, 0, 0 }));
            }, "click EvolveTabButton\nwait 1\nclick SlotTemplate(Clone)/CharacterSlot#1\nwait 1\nclick EvolveButton\nwait 2\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Contains(message, screen);
            Assert.Equal(10000321, G.Uc.Items[1].CharacterId);
            Assert.Equal(2, G.Uc.Items.Count);
        }

        // The Transcend tab: the first character on the screen and the second as its material, the transcendence asked and
        // confirmed, its effect played.
        const string Transcend = "click TranscendTabButton\nwait 1\nclick SlotTemplate(Clone)/CharacterSlot#1\nwait 1\nclick SlotTemplate(Clone)/CharacterSlot#2\nwait 1\n"
            + "click TranscendButton\nwait 1\nclick ButtonOk\nwait 20\n";

        [Fact]
        public void OfflineTranscendShowsTheRaisedMaxLevel() // J17
        {
            var exceptions = new List<string>();
            var screen = Play("click CharacterButton\nwait 2\n" + Transcend + "show\nclick TranscendDialog/DialogCloseButton\nwait 1\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Contains("TranscendDialog/Accessor/DescLabel: [dac077]Veteran Leaf Ivy의 초월이 성공하였습니다.\n최대 레벨이 [+up]65[-]로 상승 하였습니다.", screen);
            Assert.DoesNotContain("TranscendDialog/", screen.Substring(screen.LastIndexOf("scene MainScene")));
        }

        [Fact]
        public void TranscendOnTheServerTakesTheMaterialAndGold() // J17
        {
            var exceptions = new List<string>();
            var screen = PlayOnServer(uc => uc.GainItem(10000321), Transcend, exceptions);

            Assert.Empty(exceptions);
            Assert.Contains("TranscendDialog/Accessor/StatsAfter_LevelLabel: [ffeb00]25", screen);
            Assert.Equal(1, G.Uc.Items[1].Transcendence);
            Assert.Single(G.Uc.Items);
            Assert.Equal(0, G.Uc.User.Gold);
        }

        [Fact]
        public void TranscendRefusesTooLittleGold() // J17
        {
            var exceptions = new List<string>();
            var screen = PlayOnServer(uc =>
            {
                uc.User.Gold = 999;
                uc.GainItem(10000321);
            }, Transcend, exceptions);

            Assert.Empty(exceptions);
            Assert.Contains("MessageLabel: 골드가 부족합니다.", screen);
            Assert.Equal(0, G.Uc.Items[1].Transcendence);
            Assert.Equal(2, G.Uc.Items.Count);
        }

        [Fact]
        public void AwakenOnTheServerFillsTheSlotForTheMaterialAndGold() // J18
        {
            var exceptions = new List<string>();
            var screen = PlayOnServer(uc => uc.GainItem(10003221), "click AwakenTabButton\nwait 1\nclick SlotTemplate(Clone)/CharacterSlot#1\nwait 1\n"
                + "click SlotTemplate(Clone)/CharacterSlot#2\nwait 1\nclick AwakenButton\nwait 20\nshow\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Contains("Awaken/ResultDialog/Accessor/AcquiredAwakening_NameLabel: Power I", screen);
            Assert.Equal(130001, G.Uc.Items[1].GetAwakeningId(1));
            Assert.Single(G.Uc.Items);
            Assert.Equal(0, G.Uc.User.Gold);
        }

        [Fact]
        public void AwakenRefusesWithoutItsMaterials() // J18
        {
            var exceptions = new List<string>();
            var screen = Play("click CharacterButton\nwait 2\nclick AwakenTabButton\nwait 1\nclick SlotTemplate(Clone)/CharacterSlot#2\nwait 1\nclick AwakenButton\nwait 1\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Contains("Awaken/AwakenButtonPriceLabel: 1000", screen);
            Assert.Contains("MessageLabel: 각성 재료가 부족합니다.", screen);
        }
    }
}
