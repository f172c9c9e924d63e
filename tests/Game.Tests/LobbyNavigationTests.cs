/*
 * Each test starts MainScene through StartTests.Play with a script of clicks, keys and waits. It
 * then checks the page name G.ActivePageNavigator reports and searches the printed output. The
 * theory takes one Lobby button per row, and the other two tests walk forward and back, and to the
 * quit dialog and out.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // From the offline start the Lobby's buttons open their pages and dialogs, the TopBar's back button returns to the
    // page before, and the device's back key on the Lobby asks to quit.
    public class LobbyNavigationTests
    {
        /// <summary>
        /// Each row gives the button clicked, the page expected afterwards and a line the printed
        /// screen must hold. Rows whose page stays Lobby open a dialog, and for those the last
        /// assertion requires the Lobby's own PlazaButton to be printed too.
        /// </summary>
        [Theory]
        [InlineData("PlazaButton", "Plaza", "Plaza/Plaza/Friends/FriendTemplate(Clone)/Name: User")]
        [InlineData("AdventureButton", "Adventure_World", "Atlas_Regions/Atlas_RegionTemplate(Clone)/Accessor/NameLabel: Green Meadow")]
        [InlineData("CommunityButton", "Lobby", "DialogRoot/CommunityDialog/FriendButtonNotice/Label: 4")]
        [InlineData("MissionButton", "Lobby", "MissionDialog/TabController/Daily/MissionCountLabel")]
        [InlineData("HallOfFameButton", "Lobby", "HallOfFameDialog/HallOfFameTabController/EventTabButton")]
        [InlineData("ChallengingRegionButton", "Lobby", "SelectChallengingRegionDialog/Buttons/ButtonTemplate(Clone)/NameLabel: Horde Battle")]
        [InlineData("CharacterButton", "Character", "Character/TabController/Team/TeamTabController/Team1 [button]")]
        [InlineData("TankButton", "Tank", "Tank/Accessor/TankPage/Accessor/InfoPanel_Name_Label: Rover")]
        [InlineData("ShopButton", "Shop", "Premium/ShopProductView/Slots/Page/SlotTemplate(Clone)/Accessor/Contents/Default/Default_Name: Ruby Summon")]
        [InlineData("RubySubscriptionButton", "Shop", "Premium/ShopProductView/Slots/Page/SlotTemplate(Clone)/Accessor/Contents/Default/Default_Name: Monthly Ruby Pass")]
        [InlineData("GachaButton", "Gacha", "Gacha/Pages/PageTemplate(Clone)/Frame_Title: 루비뽑기")]
        [InlineData("GrowPackageButton", "Lobby", "DialogRoot/GrowPackageDialog/Accessor/Description_SumRubyLabel: 총600루비")]
        [InlineData("FreeRubyButton", "Lobby", "DialogRoot/FreeRubyDialog/Accessor/Frame_RubyMaxCountLabel: 최대저장: 5개")]
        [InlineData("CouponButton", "Lobby", "DialogRoot/CouponDialog/DialogCloseButton [button]")]
        public void LobbyButtonOpensItsPageOrDialog(string button, string page, string shown)
        {
            var screen = StartTests.Play("MainScene", "click " + button + "\nwait 2\n");

            Assert.Equal(page, G.ActivePageNavigator.CurrentPageName);
            Assert.Contains(shown, screen);
            // A page hides the Lobby; a dialog shows over it.
            Assert.Equal(page == "Lobby", screen.Contains("Pages/Lobby/Lobby/PlazaButton [button]"));
        }

        [Fact]
        public void BackReturnsToThePageBefore()
        {
            // Each wait lets the page switch settle before the next step, and the path
            // TopBar/BackButton picks the back button under TopBar.
            var screen = StartTests.Play("MainScene", "click PlazaButton\nwait 1\nclick TopBar/BackButton\nwait 1\n");

            Assert.Equal("Lobby", G.ActivePageNavigator.CurrentPageName);
            Assert.Contains("Pages/Lobby/Lobby/PlazaButton [button]", screen);
            // The whole output is searched, so no Plaza path may appear anywhere; this holds
            // because nothing is shown while Plaza is open.
            Assert.DoesNotContain("Pages/Plaza/", screen);
        }

        [Fact]
        public void BackKeyOnTheLobbyAsksToQuit()
        {
            // After the split, screens[1] is the text between the first and second markers and
            // screens[2] what follows, so the dialog must be in one and gone from the other. The
            // second Escape reopens it for QuitButton.
            var screens = StartTests.Play("MainScene", "key Escape\nshow\nclick AppQuitDialog/DialogCloseButton\nshow\nkey Escape\nclick QuitButton\n")
                .Split("scene MainScene");

            Assert.Contains("DialogRoot/AppQuitDialog/QuitButton [button]", screens[1]);
            Assert.DoesNotContain("AppQuitDialog", screens[2]);
            Assert.True(Engine.QuitRequested);
        }
    }
}
