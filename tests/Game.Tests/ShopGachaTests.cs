using Xunit;

namespace Game.Tests
{
    // The gacha (J23), the shop's products (J24) and the ruby shop (J25) as a user runs them: the Player's frame loop and
    // clicks, offline from MainScene or against the game-server stand-in after a guest login.
    public class ShopGachaTests
    {
        [Fact]
        public void OfflineRubyGachaShowsTheCharacterGained() // J23
        {
            var screen = StartTests.Play("MainScene", "click GachaButton\nwait 2\nclick SingleGachaButton\nwait 5\n");

            Assert.Contains("CutScene_Gacha(Clone)/Accessor/CharacterInfo/NameLabel: Veteran Aqua Marina", screen);
            screen = StartTests.Play(null, "click CharacterInfoButtonOk\nwait 2\n");
            Assert.DoesNotContain("CutScene_Gacha", screen);
        }
    }
}
