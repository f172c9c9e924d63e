using Xunit;

namespace Game.Tests
{
    // J9: the Lobby's character, tank, shop and gacha buttons open their pages on their first tab, its dialog buttons their
    // dialogs over the Lobby, from the offline start with no exception.
    public class LobbyShopPageTests
    {
        [Theory]
        [InlineData("CharacterButton", "Character", "Character/TabController/Team/TeamTabController/Team1 [button]")]
        [InlineData("TankButton", "Tank", "Tank/Accessor/TankPage/Accessor/InfoPanel_Name_Label: Rover")]
        [InlineData("ShopButton", "Shop", "Premium/ShopProductView/Slots/Page/SlotTemplate(Clone)/Accessor/Default_Name: Ruby Summon")]
        [InlineData("RubySubscriptionButton", "Shop", "Shop/TabController/Ruby/RubyProducts/RubyProductTemplate(Clone)/Count: 60")]
        [InlineData("GachaButton", "Gacha", "Gacha/Pages/PageTemplate(Clone)/Frame_Title: 루비뽑기")]
        [InlineData("GrowPackageButton", "Lobby", "DialogRoot/GrowPackageDialog/Accessor/Description_SumRubyLabel: 총600루비")]
        [InlineData("FreeRubyButton", "Lobby", "DialogRoot/FreeRubyDialog/Accessor/Frame_RubyMaxCountLabel: 최대저장: 5개")]
        [InlineData("CouponButton", "Lobby", "DialogRoot/CouponDialog/DialogCloseButton [button]")]
        public void LobbyButtonOpensItsPage(string button, string page, string shown)
        {
            var screen = StartTests.Play("MainScene", "click " + button + "\nwait 2\n");

            Assert.Equal(page, G.ActivePageNavigator.CurrentPageName);
            Assert.Contains(shown, screen);
        }
    }
}
