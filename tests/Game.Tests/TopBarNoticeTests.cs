/*
 * Clicks the top bar's stamina, gold and ruby buttons, the refill product, the profile comment and
 * the Lobby's notice buttons through the Player, then checks the printed screens and the client's
 * G state. Online tests shape the new guest through the server's NewUserSetup before Play logs in,
 * so the top bar starts from known stamina, ruby and timer values. Dispose resets the process-wide
 * state and stops the per-test server.
 */
using System;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The top bar's resource bar and the Lobby's notices as a user runs them: the Player's frame loop and
    // clicks, offline from MainScene or against the game-server stand-in after a guest login.
    public class TopBarNoticeTests : IDisposable
    {
        // The top bar's stamina button opens the shop at the refill; its buy dialog's buy button.
        const string Refill = "click StaminaButton\nwait 2\nclick Refill Stamina\nclick BuyButton\nwait 2\n";

        readonly GameServer.Server _server;

        public TopBarNoticeTests()
        {
            _server = StartTests.StartServer();
        }

        public void Dispose()
        {
            StartTests.FreshStart();
            _server.Stop();
        }

        /// <summary>
        /// Runs once per InlineData row, each time with a new instance and so a new server. Each
        /// case checks that the button opens the Shop page with the listed product in its
        /// functional list.
        /// </summary>
        [Theory]
        [InlineData("StaminaButton", "Refill Stamina")]
        [InlineData("StatBar_Gold_ShopButton", "Gold Pouch")]
        public void StaminaAndGoldButtonsOpenTheShopAtTheirProducts(string button, string product)
        {
            StartTests.FreshStart();
            var screen = StartTests.Play("MainScene", "click " + button + "\nwait 2\n");

            Assert.Contains("Functional/ShopProductView/Slots/Page/SlotTemplate(Clone)/Accessor/Contents/Default/Default_Name: " + product, screen);
            Assert.Equal("Shop", G.ActivePageNavigator.CurrentPageName);
        }

        [Fact]
        public void RubyButtonOpensTheShopAtItsProduct()
        {
            StartTests.FreshStart();
            var screen = StartTests.Play("MainScene", "click RubyButton\nwait 2\n");

            // The Shop component is read from the navigator's current page. Its tab controller's
            // active index must equal the Ruby tab's index, so the button opened the Ruby tab and
            // not only the shop.
            var shop = G.ActivePageNavigator.CurrentPageItem.GetComponent<MainScene_Shop>();
            Assert.Equal(shop.TabController.GetTabIndex<MainScene_Shop_Ruby>(), shop.TabController.CurrentTabIndex);
            Assert.Contains("Ruby/RubyProducts/RubyProductTemplate(Clone)/BonusCount: +200", screen);
        }

        [Fact]
        public void RefillFillsTheStaminaAndRefusesWhenItIsFull()
        {
            // The first refill, free for a new user, is used.
            _server.NewUserSetup = uc =>
            {
                // Stamina 5 is well below the cap, so the refill is not refused as full.
                uc.User.Stamina = 5;
                uc.User.UserFlag |= UserFlag.FirstFreeStaminaRefill;
            };

            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click StaminaButton\nwait 2\nclick Refill Stamina\nshow\nclick BuyButton\nwait 2\n");

            // The dialog asks 10 rubies. Stamina goes from 5 to 35, shown as 35/30 because a
            // refill may go over the cap, and 20 rubies are left.
            Assert.Contains("BuyShopProductDialog/Accessor/BuyButton_PriceLabel: 10", screen);
            Assert.Equal(35, G.Uc.User.Stamina);
            Assert.Contains("StatBar_Stamina_Label: 35/30", screen);
            Assert.Contains("StatBar_Ruby_Label: 20", screen);

            // Goes on in the same scene: Button1 closes the success box, then the same refill is
            // tried again at 35 stamina.
            screen = StartTests.Play(null, "click Button1\nwait 1\nclick Refill Stamina\nclick BuyButton\nwait 2\n");
            Assert.Contains("MessageLabel: Your stamina is already full.", screen);
            // Stamina and rubies are as before the second try, so the refusal charged nothing.
            Assert.Equal(35, G.Uc.User.Stamina);
            Assert.Equal(20, G.Uc.User.GetRuby());
        }

        [Fact]
        public void TopBarAsksForTheDueRefillsAndTheDayChange()
        {
            _server.NewUserSetup = uc =>
            {
                // The refill times are moved back 11 and 61 minutes and the day change one day
                // back, so refills and a day change are already due when MainScene opens.
                uc.User.Stamina = 5;
                uc.User.StaminaRefillTime = uc.User.StaminaRefillTime.AddMinutes(-11);
                uc.User.RaidStamina = 5;
                uc.User.RaidStaminaRefillTime = uc.User.RaidStaminaRefillTime.AddMinutes(-61);
                uc.User.DayChangeTime = uc.User.DayChangeTime.AddDays(-1);
            };

            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "wait 2\n");

            // Both counters rose from 5 to 7, two points each, without any command beyond the
            // waits, so the top bar asked for the due refills itself.
            Assert.Contains("StatBar_Stamina_Label: 7/30", screen);
            Assert.Contains("StatBar_RaidStamina_Label: 7/10", screen);
            // Only the date part is compared, with the service clock's current date.
            Assert.Equal(Clock.ServiceNow.Date, G.Uc.User.DayChangeTime.Date);
        }

        [Fact]
        public void RefillRefusesWithoutEnoughRuby()
        {
            _server.NewUserSetup = uc =>
            {
                // RubyEvent is 0 and the free first refill is used, so the refill has to be paid
                // and is refused.
                uc.User.Stamina = 5;
                uc.User.RubyEvent = 0;
                uc.User.UserFlag |= UserFlag.FirstFreeStaminaRefill;
            };

            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + Refill);

            Assert.Contains("MessageLabel: " + Nls.Str("루비가 부족합니다."), screen);
            // Stamina is still 5, so nothing was applied.
            Assert.Equal(5, G.Uc.User.Stamina);
        }

        [Fact]
        public void CommentEditIsSentAndAStaffWordIsRefused()
        {
            // The type command sets the input's text. The comment reaches both User.Comment and
            // the input's label.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "type ProfileBar_CommentInput Hello\nwait 2\n");
            Assert.Equal("Hello", G.Uc.User.Comment);
            Assert.Contains("ProfileBar_CommentInput/label: Hello", screen);

            screen = StartTests.Play(null, "type ProfileBar_CommentInput I am an admin\nwait 1\n");
            Assert.Contains("MessageLabel: The text contains a word that cannot be used.", screen);
            // The trailing newline in the expectation makes the input's line end right after
            // Hello, so the refused text was not kept.
            Assert.Contains("ProfileBar_CommentInput [input]: Hello\n", screen);
        }

        [Fact]
        public void LobbyNoticeButtonsShowTheEventNoticeAndTheFestivals()
        {
            // The event notice dialog is shown without its "don't show" button.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click EventNoticeButton\nwait 3\n");

            Assert.Contains("DialogRoot/NoticeDialog/CloseButton [button]", screen);
            Assert.DoesNotContain("NoticeDialog/DontShowDialogButton", screen);

            screen = StartTests.Play(null, "click CloseButton\nclick EventButton\nwait 2\n");
            // GameObject.Find returns the first active SlotTemplate(Clone). The festival banner's
            // URL carries the current language key from LocalizationManager.
            var slot = GameObject.Find("SlotTemplate(Clone)");
            Assert.Equal("festival/refill_banner_" + LocalizationManager.GetLangKey() + ".png", slot.GetComponent<WebTexture>().Url);
            Assert.DoesNotContain("DialogRoot/NoticeDialog/", screen);

            screen = StartTests.Play(null, "click SlotTemplate(Clone)\nwait 1\n");
            // Clicking the slot opens the festival popup, whose image URL also carries the
            // language key, along with a button that leads to the shop.
            Assert.Equal("festival/refill_popup_" + LocalizationManager.GetLangKey() + ".png", UnityEngine.Object.FindObjectOfType<FestivalNoticePopupDialog>().Image.Url);
            Assert.Contains("FestivalNoticePopupDialog/GoShopButton [button]", screen);
        }
    }
}
