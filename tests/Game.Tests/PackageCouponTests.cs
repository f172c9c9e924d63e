/*
 * Each test gets its own server, started in the constructor and stopped in Dispose after
 * StartTests.FreshStart. Several tests set _server.NewUserSetup before logging in, so the new
 * account starts with a post, a level or a changed day. A test first plays from LoginScene through
 * StartTests.ToMainScene and opens a dialog. Later Play calls pass null and go on in the scene
 * left open, so a dialog and its fields survive between calls, as the coupon test's input shows.
 * Assertions read the printed screen, compare messages built with Nls, and check the user's posts,
 * items and progress.
 */
using System;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The Lobby's package and gift dialogs as a user runs them: the Player's frame loop and clicks, offline from
    // MainScene or against the game-server stand-in after a guest login.
    public class PackageCouponTests : IDisposable
    {

        readonly GameServer.Server _server;

        public PackageCouponTests()
        {
            _server = StartTests.StartServer();
        }

        public void Dispose()
        {
            StartTests.FreshStart();
            _server.Stop();
        }

        [Fact]
        public void CouponDialogRefusesAnEmptyCode()
        {
            // This runs offline from MainScene, and OK pressed on the empty field must bring up
            // the message built from this text.
            var screen = StartTests.Play("MainScene", "click CouponButton\nwait 1\nclick ButtonOk\n");

            Assert.Contains("MessageLabel: " + Nls.Str("쿠폰 번호를 입력해 주세요."), screen);
        }

        // An unknown code is refused with the game's coupon error; a coupon the server holds sends its goods as posts, once.
        [Fact]
        public void CouponIsUsedThroughTheServer()
        {
            StartTests.Play("LoginScene", StartTests.ToMainScene + "click CouponButton\nwait 1\n");
            // The input field is set directly between Play calls rather than typed. It stays in
            // place because the next call goes on in the same scene.
            var input = UnityEngine.Object.FindObjectOfType<CouponDialog>().CouponTextInput;
            input.value = "NOSUCHCODE";
            var screen = StartTests.Play(null, "click ButtonOk\nwait 2\n");
            Assert.Contains("MessageLabel: This coupon code does not exist.", screen);
            Assert.Empty(G.Uc.Posts);

            // The spaces around the code must not stop it from being accepted; Button1 first
            // dismisses the earlier error box.
            input.value = " GIFT2026 ";
            screen = StartTests.Play(null, "click Button1\nclick ButtonOk\nwait 2\n");

            Assert.Contains("MessageLabel: " + Nls.Str("쿠폰이 정상적으로 등록되었습니다.") + "\n" + Nls.Str("우편함을 확인해 주세요."), screen);
            // There must be exactly two posts, in this order: 10 rubies and 1000 gold.
            Assert.Equal(new[] { Goods.Ruby(10), Goods.Gold(1000) }, G.Uc.Posts.Values.Select(p => p.Goods));

            // Taken once by a user: used again, the game's coupon error and no more posts.
            screen = StartTests.Play(null, "click Button1\nclick ButtonOk\nwait 2\n");
            // The repeat must give the CouponC102 message and leave the post count at 2.
            Assert.Contains("MessageLabel: " + Nls.Str(ResultCode.CouponC102), screen);
            Assert.Equal(2, G.Uc.Posts.Count);
        }

        [Fact]
        public void NameTicketRefusesAnEmptyNameAndRenames()
        {
            // The new account starts with one post holding a name ticket, with zero id and default
            // dates.
            _server.NewUserSetup = uc => uc.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), Goods.NameTicket()));
            StartTests.Play("LoginScene", StartTests.ToMainScene + "click PostButton\nwait 2\nclick TakeButton\nwait 1\n");
            // type NameInput with no text leaves the name empty before OK.
            var screen = StartTests.Play(null, "type NameInput\nclick ButtonOk\n");
            Assert.Contains("MessageLabel: " + Nls.Format("최소 {0}글자 이상 입력해야 하며, 입력창 크기 이상 입력 할 수 없습니다.", GameRule.Data.UserNameMinLength), screen);

            // Button1 closes the error, the name is typed, OK is pressed and Button1 confirms. The
            // five-second wait covers the rename reaching the top bar.
            screen = StartTests.Play(null, "click Button1\ntype NameInput Renamed\nclick ButtonOk\nclick Button1\nwait 5\n");
            Assert.Contains("ProfileBar_Name: Renamed", screen);
            Assert.Empty(G.Uc.Posts);
        }

        [Fact]
        public void CharacterPickTicketRefusesNoChoiceAndGivesTheChosen()
        {
            _server.NewUserSetup = uc => uc.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), Goods.CharacterPickTicket(EidTable.CharacterPickTicket.FirstPickTicket)));
            // PickButton is pressed with no slot chosen.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click PostButton\nwait 2\nclick TakeButton\nwait 1\nclick PickButton\n");
            Assert.Contains("MessageLabel: " + Nls.Str("캐릭터를 선택해 주세요."), screen);

            var count = G.Uc.Items.Count;
            screen = StartTests.Play(null, "click Button1\nclick CharacterPickSlotTemplate(Clone)/Accessor/CharacterSlot\nclick PickButton\nwait 1\nclick ConfirmButton\nwait 3\nclick ButtonOk\nwait 1\n");
            Assert.Equal(count + 1, G.Uc.Items.Count);
            // The clicked slot's character, 10000321, must be among the items, which grew by
            // exactly one from the count taken before the pick, and the ticket's post must be used
            // up.
            Assert.Contains(G.Uc.Items.Values, i => i.CharacterId == 10000321);
            Assert.Empty(G.Uc.Posts);
            Assert.DoesNotContain("CharacterPickTicketDialog", screen);
        }

        [Fact]
        public void FreeRubyDialogTakesTheStoredRubiesToThePostBox()
        {
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click FreeRubyButton\nwait 1\nclick TakeButton\nwait 2\n");

            // Five rubies go to the post box, the stored count drops to 0 and the button's badge
            // is gone.
            Assert.Contains("MessageLabel: " + Nls.Format("루비 {0}개가 우편함으로 지급 되었습니다.", 5), screen);
            Assert.Contains("Frame_RubyCountLabel: " + Nls.Format("생산된 루비: {0}개", 0), screen);
            Assert.DoesNotContain("FreeRubyButton_Badge", screen);
            Assert.Contains(G.Uc.Posts.Values, p => p.Goods.Type == GoodsType.Ruby && p.Goods.Value == 5);
        }

        [Fact]
        public void GrowPackageBuyIsNotPaidByTheStore()
        {
            // The guest's purchase warning: Yes.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click GrowPackageButton\nwait 1\nclick Accessor/BuyButton\nwait 1\nclick MultiAuthDialog/DialogCloseButton\nwait 1\nclick Button1\nwait 2\n");

            // The store's not paid(-1) is appended on its own line to the failure message, and the
            // reward progress stays 0.
            Assert.Contains("MessageLabel: " + Nls.Str("결제에 실패하였습니다.") + "\nnot paid(-1)", screen);
            Assert.Equal(0, G.Uc.User.GrowPackageRewardProgress);
        }

        [Fact]
        public void GrowPackageRewardOfAReachedLevelIsTaken()
        {
            // A buyer at level 5: the purchase reward and the level 5 reward can be taken.
            _server.NewUserSetup = uc =>
            {
                // Progress is a bit set, and 1 has only bit 0.
                uc.User.GrowPackageRewardProgress = 1;
                uc.User.Level = 5;
            };

            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click GrowPackageButton\nwait 1\nclick SlotTemplate(Clone)/TakeButton#2\nwait 2\n");

            Assert.Contains("ProductMessageBox/MessageLabel: " + Nls.Str("성장 패키지 보상이 우편함으로 지급되었습니다."), screen);
            // Taking the slot named TakeButton#2 must add bit 2 and keep bit 0: 1 | 1 << 2 = 5.
            Assert.Equal(1 | 1 << 2, G.Uc.User.GrowPackageRewardProgress);
            Assert.Contains(G.Uc.Posts.Values, p => p.Goods.Type == GoodsType.Ruby && p.Goods.Value == 50);
        }

        [Fact]
        public void JackpotBoxIsOpenedWithAKeyAndRefusedWithoutOne()
        {
            const string OpenBox = "click JackpotBoxButton\nwait 1\nshow\nclick JackpotBox_BoxTemplate(Clone)/BuyButton\nwait 5\n";
            // A user without keys whose day changes: the day's key arrives as a post, taken.
            _server.NewUserSetup = uc => (uc.User.JackpotKey, uc.User.DayChangeTime) = (0, uc.User.DayChangeTime.AddDays(-1));

            // The post with the day's key is taken and the inbox closed before the box is opened.
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "wait 2\nclick PostButton\nwait 2\nclick TakeButton\nwait 2\nclick PostInboxDialog/DialogCloseButton\nwait 1\n" + OpenBox);

            // One of the box's items by their weights (Festival.json): the ruby it gives; one item fewer in the box.
            Assert.Contains("JackpotBox_BoxTemplate(Clone)/RemainingCountLabel: 100/100", screen);
            // The ruby gained is the balance less GameRule.Data.RubyInitial, and the draw must
            // account for it as either 10 or 100.
            var ruby = G.Uc.User.GetRuby() - GameRule.Data.RubyInitial;
            Assert.Contains(ruby, new[] { 10, 100 });
            Assert.Contains("JackpotResultDialog/Accessor/LastUI_Label: " + ruby + " " + GoodsType.Ruby.ToLocaleString(), screen);
            Assert.Equal(0, G.Uc.User.JackpotKey);

            // After both dialogs close, the box is opened again and bought with no key left.
            screen = StartTests.Play(null, "click JackpotResultDialog/DialogCloseButton\nwait 1\nclick JackpotBoxDialog/DialogCloseButton\nwait 1\nclick JackpotBoxButton\nwait 1\nclick JackpotBox_BoxTemplate(Clone)/BuyButton\n");
            // A 10-ruby draw lowers the remaining count from 100 to 99, while a 100-ruby draw
            // leaves it at 100.
            Assert.Contains("JackpotBox_BoxTemplate(Clone)/RemainingCountLabel: " + (ruby == 10 ? 99 : 100) + "/100", screen);
            Assert.Contains("JackpotKeyInfo_Label: " + Nls.Format("{0}개", 0), screen);
            Assert.Contains("MessageLabel: " + Nls.Str("열쇠가 필요합니다."), screen);
        }
    }
}
