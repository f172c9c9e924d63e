using System;
using GameCommon.Model;
using Xunit;

namespace Game.Tests
{
    // The Character page's Evolve, Transcend and Awaken tabs as a user runs them: offline from
    // MainScene, or against the game-server stand-in after a guest login.
    public class CharacterEvolveTests : IDisposable
    {
        // Guest login and a new player with the first starter character (Flame Rosa, item 1), to the Character page.
        const string ToCharacterPage = "wait 10\nclick LoginButton_Guest\nclick Button1\nwait 2\nclick Button1\nwait 2\nclick TouchHere_Accessor\nwait 9\nclick TutorialSkipButton\nwait 5\n"
            + "click CreateButton\nclick ButtonOk\nclick Button1\nwait 5\nclick CharacterButton\nwait 2\n";
        // A slot of the tabs' shared inventory by its place on the screen.
        const string Slot = "/Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #";

        readonly GameServer.Server _server = StartTests.StartServer();

        public void Dispose()
        {
            StartTests.FreshStart();
            _server.Stop();
        }

        // A new guest on this device whose new user the setup changes (the stages
        // cleared, the items owned), on the Character page.
        string PlayOnServer(Action<TrackableUserContext> setup, string commands)
        {
            _server.NewUserSetup = uc =>
            {
                uc.User.MaxStage = 999999;
                setup(uc);
            };
            return StartTests.Play("LoginScene", ToCharacterPage + commands);
        }

        // The n-th screen that the Player showed.
        static string Shown(string screens, int n)
        {
            return screens.Split("scene MainScene")[n];
        }

        [Fact]
        public void OfflineEvolvePlaysTheCutSceneOfTheEvolvedCharacter()
        {
            // The offline user's Veteran Flame Pyra (item 9).
            var screens = StartTests.Play("MainScene", "click CharacterButton\nwait 2\nclick EvolveTabButton\nwait 1\nclick Character" + Slot + "2\nwait 1\n"
                + "show\nclick EvolveButton\nwait 5\nshow\nclick ButtonOk\nwait 3\n");

            Assert.Contains("Evolve/EvolveButtonPriceLabel: 5,000", Shown(screens, 1));
            Assert.Contains("CutScene_Evolve(Clone)/CharacterInfo/NameLabel: Legendary Flame Pyra", Shown(screens, 2));
            Assert.DoesNotContain("CutScene_Evolve", Shown(screens, 3));
            Assert.DoesNotContain("EvolveButtonPriceLabel", Shown(screens, 3));
        }

        [Fact]
        public void EvolveOnTheServerTurnsTheCharacterIntoItsTargetForTheMaterialAndGold()
        {
            var screens = PlayOnServer(uc => uc.GainItem(10008921), "click EvolveTabButton\nwait 1\nclick Character" + Slot + "1\nwait 1\n"
                + "click EvolveButton\nwait 5\nshow\nclick ButtonOk\nwait 3\n");

            Assert.Contains("CutScene_Evolve(Clone)/CharacterInfo/NameLabel: Veteran Flame Rosa", Shown(screens, 1));
            Assert.Equal(10000322, G.Uc.Items[1].CharacterId);
            Assert.Single(G.Uc.Items);
            Assert.Equal(0, G.Uc.User.Gold);
        }

        [Theory]
        [InlineData(999, false, "MessageLabel: 골드가 부족합니다.")]
        [InlineData(1000, true, "MessageLabel: 팀에 참가중인 상태의 캐릭터는 진화재료로 사용될 수 없습니다.")]
        public void EvolveRefusesTooLittleGoldAndAMaterialInATeam(int gold, bool materialInTeam, string message)
        {
            var screens = PlayOnServer(uc =>
            {
                uc.User.Gold = gold;
                var material = uc.GainItem(10008921).Key;
                if (materialInTeam)
                    uc.Teams[2] = new UserTeam(string.Empty, new[] { material, 0, 0, 0 });
            }, "click EvolveTabButton\nwait 1\nclick Character" + Slot + "1\nwait 1\nclick EvolveButton\nwait 2\n");

            Assert.Contains(message, Shown(screens, 1));
            Assert.Equal(10000321, G.Uc.Items[1].CharacterId);
            Assert.Equal(2, G.Uc.Items.Count);
        }

        // The Transcend tab: a character and a material (the list sorted anew for it), the transcendence asked and confirmed,
        // its effect played.
        static string Transcend(int slot, int materialSlot)
        {
            return "click TranscendTabButton\nwait 1\nclick Character" + Slot + slot + "\nwait 1\nclick Character" + Slot + materialSlot + "\nwait 1\n"
                + "click TranscendButton\nwait 1\nclick ButtonOk\nwait 20\n";
        }

        [Fact]
        public void OfflineTranscendShowsTheRaisedMaxLevel()
        {
            // Two of the offline user's Aqua Lumi.
            var screens = StartTests.Play("MainScene", "click CharacterButton\nwait 2\n" + Transcend(10, 3) + "show\nclick TranscendDialog/DialogCloseButton\nwait 1\n");

            Assert.Contains("TranscendDialog/Accessor/DescLabel: [dac077]Aqua Lumi의 초월이 성공하였습니다.\n최대 레벨이 [+up]25[-]로 상승 하였습니다.", Shown(screens, 1));
            Assert.DoesNotContain("TranscendDialog/", Shown(screens, 2));
        }

        [Fact]
        public void TranscendOnTheServerTakesTheMaterialAndGold()
        {
            var screens = PlayOnServer(uc => uc.GainItem(10000321), Transcend(1, 2));

            Assert.Contains("TranscendDialog/Accessor/StatsAfter_LevelLabel: [ffeb00]25", Shown(screens, 1));
            Assert.Equal(1, G.Uc.Items[1].Transcendence);
            Assert.Single(G.Uc.Items);
            Assert.Equal(0, G.Uc.User.Gold);
        }

        [Fact]
        public void TranscendRefusesTooLittleGold()
        {
            var screens = PlayOnServer(uc =>
            {
                uc.User.Gold = 999;
                uc.GainItem(10000321);
            }, Transcend(1, 2));

            Assert.Contains("MessageLabel: 골드가 부족합니다.", Shown(screens, 1));
            Assert.Equal(0, G.Uc.Items[1].Transcendence);
            Assert.Equal(2, G.Uc.Items.Count);
        }

        [Fact]
        public void AwakenOnTheServerFillsTheSlotForTheMaterialAndGold()
        {
            var screens = PlayOnServer(uc => uc.GainItem(10003221), "click AwakenTabButton\nwait 1\nclick Character" + Slot + "1\nwait 1\n"
                + "click Character" + Slot + "2\nwait 1\nclick AwakenButton\nwait 20\n");

            // One of the Awakening table, drawn by its PickWeight.
            var awakening = GameCommon.Data.Awakening.Table[G.Uc.Items[1].GetAwakeningId(1)];
            Assert.Contains("Awaken/ResultDialog/Accessor/AcquiredAwakening_NameLabel: " + awakening.Name, Shown(screens, 1));
            Assert.Single(G.Uc.Items);
            Assert.Equal(0, G.Uc.User.Gold);
        }

        [Fact]
        public void AwakenRefusesWithoutItsMaterials()
        {
            var screens = StartTests.Play("MainScene", "click CharacterButton\nwait 2\nclick AwakenTabButton\nwait 1\nclick Character" + Slot + "30\nwait 1\n"
                + "click AwakenButton\nwait 1\n");

            Assert.Contains("Awaken/AwakenButtonPriceLabel: 2000", Shown(screens, 1));
            Assert.Contains("MessageLabel: 각성 재료가 부족합니다.", Shown(screens, 1));
        }
    }
}
