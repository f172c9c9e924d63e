/*
 * Drives the gacha, shop products and ruby shop with scripted Player commands, then checks both
 * the printed screens and the client's user state in G.Uc. Each test gets its own server from
 * StartTests.StartServer. Online tests reach MainScene through StartTests.ToMainScene; offline
 * ones start MainScene directly. Several tests chain Play calls with a null scene to continue the
 * running scene. Dispose turns the store's payment switch off, resets the process-wide game state
 * with FreshStart and stops the server, so every test starts from the same point.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The gacha, the shop's products and the ruby shop as a user runs them: the Player's frame loop and
    // clicks, offline from MainScene or against the game-server stand-in after a guest login.
    public class ShopGachaTests : IDisposable
    {
        /// <summary>
        /// One ruby draw: open the gacha page, pick the single draw, confirm, and wait for the cut
        /// scene to show the gained character. Later commands that use it as a prefix assume the
        /// CharacterInfo result is on screen and close it with CharacterInfoButtonOk.
        /// </summary>
        const string RubyGacha = "click GachaButton\nwait 2\nclick SingleGachaButton\nclick GachaConfirmButton\nwait 5\n";

        readonly GameServer.Server _server;

        // A new game-server stand-in for each test (a fresh guest account); the offline tests leave it unused.
        public ShopGachaTests()
        {
            _server = StartTests.StartServer();
        }

        public void Dispose()
        {
            // PaymentSucceeds is static and the paid-purchase tests set it to true, so it is reset
            // here to keep the next test from meeting a store that pays.
            IapStoreGooglePlay.PaymentSucceeds = false;
            StartTests.FreshStart();
            _server.Stop();
        }

        [Fact]
        public void OfflineRubyGachasShowTheCharactersGained()
        {
            var screen = StartTests.Play("MainScene", RubyGacha);

            Assert.Contains("CutScene_Gacha(Clone)/Accessor/CharacterInfo/NameLabel: Veteran Aqua Marina", screen);
            // The eleven-draw: the result slots of the characters gained, until the result's OK.
            screen = StartTests.Play(null, "click CharacterInfoButtonOk\nwait 2\nclick MultipleGachaButton\nclick GachaConfirmButton\nwait 8\n");
            // screen now holds only this second Play's output, so the single draw's lines cannot
            // add to the count. The count is of lines ending in a level-one result slot label.
            Assert.Equal(10, screen.Split('\n').Count(l => l.EndsWith("GachaSlotTemplate(Clone)/CharacterSlotPrefab/CharacterSlot(Clone)/LevelLabel: 1")));
            screen = StartTests.Play(null, "click GachaResultButtonOk\nwait 2\n");
            // After the result's OK, the final show lists no CutScene_Gacha object at all.
            Assert.DoesNotContain("CutScene_Gacha", screen);
        }

        [Fact]
        public void RubyGachaGivesTheGachaGoodsForItsPriceThenRefusesWithoutRubies()
        {
            // After the first draw spends the new guest's rubies, a show records the result. The
            // script then closes the character info and tries a second single draw, which brings
            // up the shortage question instead of a draw.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + RubyGacha + "show\nclick CharacterInfoButtonOk\nwait 2\nclick SingleGachaButton\nwait 2\n");

            Assert.Contains("CharacterInfo/NameLabel: Veteran Aqua Marina", screen);
            Assert.Contains("StatBar_Ruby_Label: 0", screen);
            // The drawn character is checked in the client's item map as well as on screen, by its
            // character id.
            Assert.Contains(G.Uc.Items.Values, item => item.CharacterId == 10006632);
            Assert.Contains("UiMessageBox/MessageLabel: 루비가 부족합니다.\n구매를 위해 이동하시겠습니까?", screen);
        }

        [Fact]
        public void ShopGachaProductRunsTheGachaForItsPrice()
        {
            // Products are clicked by their shown name. The show before ButtonConfirm captures the
            // confirm dialog with its cost message before the purchase goes through.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click ShopButton\nwait 2\nclick Ruby Summon\nwait 1\nshow\nclick ButtonConfirm\nwait 5\n");

            Assert.Contains("BuyShopProductConfirmDialog/Accessor/Cost_Message: 30개의 루비가 소모됩니다.", screen);
            Assert.Contains("CharacterInfo/NameLabel: Veteran Aqua Marina", screen);
            Assert.Contains("StatBar_Ruby_Label: 0", screen);
        }

        [Fact]
        public void ShopProductAddsItsGoodsForItsPriceThenRefusesWithoutRubies()
        {
            // Opens the product, presses its buy button and waits for the answer. Each use is
            // followed by a show and a Button1 that record and close the message box it brings.
            const string BuyGoldPouch = "click Gold Pouch\nwait 1\nclick BuyButton\nwait 2\n";
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click ShopButton\nwait 2\nclick FunctionalTabButton\nwait 1\n" + BuyGoldPouch
                + "show\nclick Button1\nwait 1\n" + BuyGoldPouch + "show\nclick Button1\nwait 2\n");

            Assert.Contains("UiMessageBox/MessageLabel: 골드가 충전되었습니다.", screen);
            // The gold label is printed with a thousands separator, while User.Gold holds the
            // plain 11000. The first buy leaves 10 rubies, and the second buy then gets the
            // shortage message.
            Assert.Contains("StatBar_Gold_Label: 11,000", screen);
            Assert.Contains("StatBar_Ruby_Label: 10", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 루비가 부족합니다.", screen);
            Assert.Equal(11000, G.Uc.User.Gold);
            // The list rebuilt after the buy reuses its rows: the empty sixth slot shows nothing, the notice only Refill Stamina's.
            var bought = screen.Split("scene MainScene")[1].Split('\n');
            Assert.Equal(5, bought.Count(l => l.Contains("Functional/ShopProductView/Slots/Page/SlotTemplate(Clone)/Accessor/Contents/Default/Default_Name: ")));
            Assert.Single(bought, l => l.EndsWith("Default_Notice/Default_Notice_Label: 최초 1회 무료"));
            // The question's ruby button goes to the Ruby tab.
            Assert.Contains("Shop/TabController/Ruby/RubyProducts/RubyProductTemplate(Clone)/Count: 60", screen);
        }

        [Fact]
        public void RubyShopPurchaseTheStoreDidNotPayIsRefused()
        {
            // No rubies for the gacha: its question leads to the ruby shop; the first ruby product, yes to the guest warning.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + RubyGacha + "click CharacterInfoButtonOk\nwait 2\nclick SingleGachaButton\nwait 2\n"
                + "click Button1\nwait 2\nclick RubyButtonTemplate(Clone)\nwait 2\nclick MultiAuthDialog/DialogCloseButton\nwait 1\nclick Button1\nwait 3\n");

            Assert.Contains("DialogRoot/RubyShopDialog/RubyButtons/RubyButtonTemplate(Clone)/CountLabel: 60", screen);
            // PaymentSucceeds is still false, so the store's refusal appears with its text and
            // code. RubyCash stays 0 after the earlier draw spent the rubies.
            Assert.Contains("UiMessageBox/MessageLabel: 결제에 실패하였습니다.\nnot paid(-1)", screen);
            Assert.Equal(0, G.Uc.User.RubyCash);
        }

        [Fact]
        public void OfflineCashPurchaseEndsWithoutALogin() // offline: the guest warning, then no server to prepare it
        {
            // The shop's Ruby tab is reached by its tab button. The two shows record the
            // account-link dialog, then the payment warning, before Button1 answers it.
            var screen = StartTests.Play("MainScene", "click ShopButton\nwait 2\nclick RubyTabButton\nwait 1\nclick RubyProductTemplate(Clone)\nwait 2\nshow\nclick MultiAuthDialog/DialogCloseButton\nwait 1\nshow\nclick Button1\nwait 3\n");

            Assert.Contains("MultiAuthDialog/Places/AuthButtonTemplate(Clone)/Button_Label: Sign in with Facebook", screen); // a guest is asked to link an account first
            Assert.Contains("UiMessageBox/CaptionLabel: 결제 경고", screen);
            // Only the text from the last MainScene header on is checked, so the earlier warning
            // box does not count. By then no message box is left and the offline user's ruby label
            // is unchanged.
            screen = screen.Substring(screen.LastIndexOf("scene MainScene"));
            Assert.DoesNotContain("UiMessageBox", screen);
            Assert.Contains("TopBar/StatBar_Ruby_Label: 10", screen);
        }

        [Fact]
        public void RubiesTheStoreReportsPaidRaiseTheVipLevel()
        {
            // Set before Play so the store reports the payment as made; Dispose turns it off
            // again.
            IapStoreGooglePlay.PaymentSucceeds = true;

            // The top bar's RubyButton leads to the ruby products. After the guest warning is
            // accepted, a second Button1 answers the box that follows the payment. The VIP dialog
            // is then shown and closed.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click RubyButton\nwait 2\nclick RubyProductTemplate(Clone)\nwait 1\nclick MultiAuthDialog/DialogCloseButton\nwait 1\nclick Button1\nwait 3\n"
                + "click Button1\nwait 3\nshow\nclick VipLevelUpDialog/DialogCloseButton\nwait 1\n");

            Assert.Contains("VipLevelUpDialog/Title: VIP1 특별 혜택", screen);
            // Buying the 60-ruby product alone raises VipLevel from 0 to 1.
            Assert.Equal(1, G.Uc.User.VipLevel);
            Assert.Equal(60, G.Uc.User.RubyCash);
        }

        [Fact]
        public void PackageTheStoreReportsPaidGivesItsGoods()
        {
            IapStoreGooglePlay.PaymentSucceeds = true;

            // The show after clicking Starter Package captures its buy dialog, listing the
            // package's goods. The show after the payment captures the result dialog before it is
            // closed.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click ShopButton\nwait 2\nclick Starter Package\nwait 1\nshow\nclick BuyButton\nwait 2\n"
                + "click MultiAuthDialog/DialogCloseButton\nwait 1\nclick Button1\nwait 3\nshow\nclick PackageBuyResultDialog/DialogCloseButton\nwait 1\n");

            Assert.Contains("BuyShopProductDialog/Accessor/Slots/SlotTemplate(Clone)/Label: Gold 5000", screen);
            Assert.Contains("PackageBuyResultDialog/TitleLabel: Starter Package 구매 완료!", screen);
            Assert.Contains("PackageBuyResultDialog/Items/ProductSlotTemplate(Clone)/CountLabel: 5,000", screen);
            Assert.Contains("StatBar_Ruby_Label: 80", screen);
            // User.Gold of 6000 includes the package's 5,000 gold, and VipPoint has risen to 5.
            Assert.Equal(6000, G.Uc.User.Gold);
            Assert.Equal(5, G.Uc.User.VipPoint);
        }
    }
}
