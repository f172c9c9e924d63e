/*
 * Each test plays a script from MainScene through StartTests.Play, then checks the printed screen,
 * the user's flags, PlayerPrefs or the scheduled notifications. The constructor and Dispose run
 * the same reset: they delete the music pref, reload the config from PlayerPrefs and clear the
 * notification schedule. Every test therefore starts and ends in that state.
 */
using System;
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // MyPageDialog's jobs from the offline MainScene as a user runs them: TopBar's profile and config buttons, the
    // dialog's tabs and buttons, by the Player's clicks.
    public class MyPageTests : IDisposable
    {
        /// <summary>
        /// Closes MyPageDialog by its path; the tests that reopen the options close it this way
        /// first.
        /// </summary>
        const string Close = "click MyPageDialog/DialogCloseButton\n";

        public MyPageTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            PlayerPrefs.DeleteKey("Config_Music");
            // Reloads after the key is deleted, so the loaded config matches PlayerPrefs again.
            G.Config.Load();
            AndroidNotificationManager.instance.Scheduled.Clear();
        }

        [Fact]
        public void ProfileShowsTheUserLevelAndTheVipTabOpensTheVipGuide()
        {
            var screen = StartTests.Play("MainScene", "click ProfileButton\nshow\nclick VipTabButton\nclick VipAdvantageInformationButton\n");

            Assert.Contains("MyPageDialog/TabController/UserLevel/UserLevelLabel: 7", screen);
            Assert.Contains("MyPageDialog/TabController/UserLevel/UserExpLabel: 12/755", screen);
            Assert.Contains("MyPageDialog/TabController/Vip/VipPointSliderLabel: 0/10", screen);
            Assert.Contains("VipAdvantageGuideDialog/Slots/SlotTemplate(Clone)/VipLevel: 10", screen);
            Assert.Contains("VipAdvantageGuideDialog/Slots/SlotTemplate(Clone)/TotalPoint: 20,000", screen);
        }

        [Fact]
        public void PushOptionTurnedOnIsReadBackWhenTheOptionsOpenAgain()
        {
            var screen = StartTests.Play("MainScene", "click ConfigButton\nclick ReceiveNotification/ToggleButton\nshow\nclick Button1\n" + Close + "click ConfigButton\n");

            Assert.Contains("UiMessageBox/MessageLabel: Push notifications and SMS are allowed.", screen);
            // Only the text after the last MainScene marker is searched, which is the dump after
            // the options reopen. ON is therefore the value read back, not the earlier show taken
            // right after the toggle.
            Assert.Contains("Option/ReceiveNotification/Label: ON", screen.Substring(screen.LastIndexOf("scene MainScene")));
            Assert.True(G.Uc.GetUserConfigFlag(UserConfigFlag.ReceiveNotification));
        }

        [Fact]
        public void MusicTurnedOffIsStillOffAfterTheSceneStartsAgain()
        {
            StartTests.Play("MainScene", "click ConfigButton\nclick Music/ToggleButton\n" + Close);
            G.Config.Load(); // a new start reads its config from PlayerPrefs

            var screen = StartTests.Play("MainScene", "click ConfigButton\n");

            // The pref holds 0 after the toggle, and of the two options only Music reads OFF.
            Assert.Equal(0, PlayerPrefs.GetInt("Config_Music"));
            Assert.Contains("Option/Music/Label: OFF", screen);
            Assert.Contains("Option/Sound/Label: ON", screen);
        }

        [Fact]
        public void LinkingGoogleEndsInTheSignInFailedMessage()
        {
            var screen = StartTests.Play("MainScene", "click ProfileButton\nclick InformationTabButton\nclick GooglePlusLoginButton\nwait 5\n");

            Assert.Contains("UiMessageBox/MessageLabel: Google 계정 로그인에 실패하였습니다.", screen);
            // The failed sign-in leaves the link button shown and Google Plus unauthenticated.
            Assert.Contains("Information/GooglePlusLoginButton [button]", screen);
            Assert.False(G.SocialPlatformManager.IsAuthenticated(AuthType.GooglePlus));
        }

        [Fact]
        public void StaminaRefillPushOnSchedulesItsNotification()
        {
            // Each toggle that asks for a confirmation is answered with Button1 before the next
            // one, and the stamina refill toggle comes last.
            StartTests.Play("MainScene", "click ConfigButton\nclick ReceiveNotification/ToggleButton\nclick Button1\nclick ReceiveNightNotification/ToggleButton\n"
                + "click Button1\nclick ReceiveNotificationStaminaRefill/ToggleButton\n" + Close);

            // Single throws unless exactly one notification is scheduled. Its first item must end
            // with the given text and its third must be positive.
            var scheduled = AndroidNotificationManager.instance.Scheduled.Values.Single();
            Assert.EndsWith("행동력 충전 완료", scheduled.Item1);
            Assert.True(scheduled.Item3 > 0);
        }
    }
}
