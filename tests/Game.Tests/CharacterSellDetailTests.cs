using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The Character page's detail dialog and card book, sell, soul stone and dev tabs, as a
    // user runs them: offline from MainScene, or against the game-server stand-in after a guest login.
    public class CharacterSellDetailTests
    {

        // Sell tab: the inventory's slots by their place on the screen.
        const string SellSlot = "click Character/Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #";

        [Fact]
        public void SellGivesTheGoldAndRefusesInTeamAndLockedCharacters() // the lock set in the detail dialog
        {
            var server = StartTests.StartServer();
            try
            {
                // Past the stage that opens selling, with two characters besides the starter in team 1: Flame Bruno, Leaf Fern.
                server.NewUserSetup = uc =>
                {
                    uc.User.MaxStage = GameRule.Data.SellRequiredStageId;
                    uc.GainItem(10000521);
                    uc.GainItem(10001641);
                };

                // The Team tab's inventory: Flame Bruno's detail dialog, locked (the Favorite button).
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click CharacterButton\nwait 2\nclick Character/Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #2\n"
                    + "click Favorite\nwait 1\nshow\nclick CharacterDetailDialog/DialogCloseButton\nclick SellTabButton\nclick SellButton\nshow\nclick Button1\n"
                    + SellSlot + "1\nshow\nclick Button1\n" + SellSlot + "2\nshow\nclick Button1\n" + SellSlot + "3\nshow\nclick SellButton\nwait 2\nshow\nclick Button1\n"
                    + "click CharacterSellPriceInfoButton\n");

                Assert.Contains("CharacterDetailDialog/Accessor/Base_Name: Flame Bruno", screen);
                Assert.Contains("MessageLabel: 판매할 캐릭터를 선택해 주세요!", screen);
                Assert.Contains("MessageLabel: 사용중인 캐릭터는 판매할 수 없습니다.", screen);
                Assert.Contains("MessageLabel: 좋아요 표시된 캐릭터는 판매할 수 없습니다.", screen);
                Assert.Contains("Sell/GoldLabel: 골드 400", screen);
                Assert.Contains("MessageLabel: 400 골드를 획득했습니다.", screen);
                Assert.Contains("TopBar/StatBar_Gold_Label: 1,400", screen);
                Assert.Contains("CharacterSellPricesInfoDialog/Slots/SlotTemplate(Clone)/GachaOnly_CountLabel: x4", screen);
                Assert.Equal(new[] { 10003341, 10000521 }, G.Uc.Items.Values.Select(i => i.CharacterId).OrderByDescending(id => id));
                Assert.True(G.Uc.Items.Values.Single(i => i.CharacterId == 10000521).IsProtected);
            }
            finally
            {
                StartTests.FreshStart();
                server.Stop();
            }
        }

        [Fact]
        public void DevTabShowsInDeveloperModeAndPicksACharacter()
        {
            var server = StartTests.StartServer();
            try
            {
                // The stand-in's users have the offline user's permission (Admin): the top bar shows them its developer button.
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click CharacterButton\nwait 2\n");
                Assert.DoesNotContain("DevTabButton", screen);

                // The top bar's developer button turns developer mode on; the page shown again has the Dev tab.
                screen = StartTests.Play(null, "key Escape\nclick ControlBar_DevButton\nshow\nclick Button1\nclick CharacterButton\nwait 2\nclick DevTabButton\n"
                    + "click DeleteButton\nshow\nclick Button1\nclick Character/Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #1\n");

                Assert.Contains("MessageLabel: Developer mode ON", screen);
                Assert.Contains("TabController/DevTabButton [button]", screen);
                Assert.Contains("MessageLabel: 아이템이 선택되지 않았습니다.", screen);
                Assert.Contains("Dev/EvolveMaterialLabel: Leaf Robin(1)", screen);

                // The character picked is made again, the new one deleted; a dev gacha of two draws lists them, nothing gained.
                screen = StartTests.Play(null, "click CreateButton\nwait 1\nshow\nclick Character/Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #2\n"
                    + "click DeleteButton\nwait 1\n");
                Assert.Contains("Inventory/CountLabel: [633a39]내 캐릭터 [633a39]2", screen);
                Assert.Equal(new[] { 1 }, G.Uc.Items.Keys);
                UnityEngine.Object.FindObjectOfType<MainScene_Character_Dev>().RubyGachaCountInput.value = "2";
                screen = StartTests.Play(null, "click RubyGachaButton\nwait 1\n");
                Assert.Contains("DevGachaResultDialog/Slots/SlotTemplate(Clone)/CharacterNameLabel: Veteran Aqua Marina: 2개", screen);
                Assert.Single(G.Uc.Items);
            }
            finally
            {
                G.DeveloperMode = false;
                PlayerPrefs.DeleteKey("DeveloperMode");
                StartTests.FreshStart();
                server.Stop();
            }
        }

        [Fact]
        public void SoulStonesMakeTheirCharacter()
        {
            var server = StartTests.StartServer();
            try
            {
                // Sky Fortress 7-1's first clear gives Leaf Sage's 90 soul stones (its ClearRewards), as many as its row requires.
                server.NewUserSetup = uc =>
                {
                    uc.User.MaxStage = 200608;
                    uc.Teams[1] = new UserTeam("", new[] { uc.GainItem(10006423, 70).Key, 0, 0, 0 });
                };
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\nclick SlotTemplate(Clone)/StartButton\nwait 2\n"
                    + "click StartButton\nwait 1\nclick Button1\nwait 3\nclick UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 10\n"
                    + "click RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 6\nclick Button1\nwait 2\nclick ReturnButtons_OkButton\nwait 6\n");
                Assert.Equal(90, G.Uc.GetSoulStone(50005241).Count);

                screen = StartTests.Play(null, "click NavBar_BackButton\nwait 2\nclick CharacterButton\nwait 2\nclick SoulStoneTabButton\nclick SoulStoneInventory/Slots/New Game Object/SlotTemplate(Clone)/SoulStoneSlot#1\nshow\n"
                    + "click CraftButton\nshow\nclick Button1\nwait 5\nclick TeamTabButton\n");

                Assert.Contains("SoulStone/Accessor/Name: Leaf Sage", screen);
                Assert.Contains("SoulStone/Accessor/CountLabel: [9F470A]보유한 소환석 개수 : [9F470A]90[9F470A]/90", screen);
                Assert.Contains("UiMessageBox/CaptionLabel: 소환석 합성 경고", screen);
                Assert.Contains("Character/Inventory/CountLabel: [633a39]내 캐릭터 [633a39]3", screen);
                Assert.Contains(G.Uc.Items.Values, i => i.CharacterId == 10005241);
                Assert.Equal(0, G.Uc.GetSoulStone(50005241).Count);
            }
            finally
            {
                StartTests.FreshStart();
                server.Stop();
            }
        }

        [Fact]
        public void DetailDialogShowsEvolveAndMaterialInfoAndTheCardBookItsElements()
        {
            var screen = StartTests.Play("MainScene", "click CharacterStandeeTemplate(Clone)\nshow\nclick EvolveInfo\nshow\nclick EvolveInfoDialog/DialogCloseButton\n"
                + "click RewardStage\nshow\nclick MaterialInfoDialog/DialogCloseButton\nclick CharacterDetailDialog/DialogCloseButton\n"
                + "click CharacterButton\nwait 2\nclick CardBookButton\nshow\nclick Water\nclick CardBookDialog/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot\n");

            Assert.Contains("CharacterDetailDialog/Accessor/Base_Name: Legendary Flame Pyra", screen);
            Assert.Contains("CharacterDetailDialog/Accessor/Item_Level_Label: Lv. 70", screen);
            Assert.Contains("EvolveInfoSlotTemplate(Clone)/CharacterStandee/CharacterStandeeTemplate(Clone)/Accessor/NameLabel: Veteran Flame Pyra", screen);
            Assert.Contains("MaterialInfoDialog/Grid/SlotTemplate(Clone)/Accessor/Label: Veteran Flame Pyra 진화", screen);
            Assert.Contains("CardBookDialog/CountLabel: 전체 캐릭터  15/ ", screen);
            Assert.Contains("CardBookDialog/CountLabel: Water 캐릭터  5/ ", screen);
            // A card's character (no item of the user's) shows its experience in the character layout.
            Assert.Contains("CharacterDetailDialog/Accessor/Character_Level_ExpLabel: 0/35", screen);
        }
    }
}
