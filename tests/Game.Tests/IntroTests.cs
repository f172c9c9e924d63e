using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // LoginScene's start as a new user runs it: the Player's frame loop and clicks by name.
    public class IntroTests
    {
        // A first start on this device: no connection left from an earlier run, and the answers it kept are gone but the
        // agreements (no terms service without the server stand-in; LoginTests signs them).
        static void FirstStart()
        {
            StartTests.FreshStart();
            PlayerPrefs.SetInt("AgreementSigned", 1);
            PlayerPrefs.SetInt("PushSignedExt", 1);
            foreach (var key in new[] { "PermissionDialog", "LastSelectedServer", "Locale", "DownloadLocalization" })
                PlayerPrefs.DeleteKey(key);
            foreach (var permission in new[] { PermissionGranter.GET_ACCOUNTS, PermissionGranter.READ_PHONE_STATE, PermissionGranter.WRITE_EXTERNAL_STORAGE })
                PlayerPrefs.DeleteKey("PermissionGranter." + permission);
            AssetBundleLoader.IsAssetBundleUpToDated = false;
        }

        static string Play(string commands)
        {
            FirstStart();
            var output = new StringWriter();
            Player.Program.Run("LoginScene", new StringReader(commands), output);
            return output.ToString();
        }

        static LoginSceneAccessor Login
        {
            get { return Object.FindObjectOfType<LoginScene>().Accessor; }
        }

        [Fact]
        public void PatchStepGoesOnToTheLoginButtons()
        {
            Play("click DialogCloseButton\nwait 8\nquit\n");

            Assert.True(AssetBundleLoader.IsAssetBundleUpToDated);
            Assert.True(Login.Widgets.activeSelf);
            Assert.True(Login.LoginButton.activeSelf);
        }

        [Fact]
        public void AgreementWhoseTermsCannotBeFetchedStepsAsideForTheLogin() // no terms service without the server stand-in
        {
            FirstStart();
            PlayerPrefs.DeleteKey("AgreementSigned");
            Player.Program.Run("LoginScene", new StringReader("click DialogCloseButton\nwait 8\nquit\n"), new StringWriter());

            Assert.Null(Object.FindObjectOfType<AgreementDialog>());
            Assert.True(Login.LoginButton.activeSelf);
        }

        [Fact]
        public void PermissionDialogAndServerChoice()
        {
            // The login buttons stand hidden under their parents while the dialog is up.
            var screen = Play("show\nclick LoginButton_Guest\nclick DialogCloseButton\nwait 8\nclick ServerPanelWidget\nshow\nclick ServerItem(Clone)\nquit\n");

            Assert.Contains("DialogRoot/PermissionDialog/DialogCloseButton [button]", screen);
            Assert.Contains("no active object LoginButton_Guest", screen);
            Assert.True(PermissionGranter.IsGranted(PermissionGranter.GET_ACCOUNTS));
            Assert.Equal(1, PlayerPrefs.GetInt("PermissionDialog"));
            Assert.Contains("ServerDialog/Accessor/ServerList/ServerItem(Clone): Hot", screen);
            Assert.Equal("Localhost", PlayerPrefs.GetString("LastSelectedServer"));
            Assert.Null(Object.FindObjectOfType<ServerDialog>());

            // Each server the dialog lists is one the client knows (its address is not called here).
            try
            {
                screen = StartTests.Play(null, "click ServerPanelWidget\nclick Alpha\n");
                Assert.Contains("Widgets/ServerPanelLabel: Alpha", screen);
                Assert.Equal("Alpha", PlayerPrefs.GetString("LastSelectedServer"));
            }
            finally
            {
                PlayerPrefs.DeleteKey("LastSelectedServer");
            }
        }

        [Fact]
        public void LocaleDialogSetsTheLocale()
        {
            try
            {
                // The texts change to the chosen language: the guest login's question in Korean.
                var screen = Play("click DialogCloseButton\nwait 8\nclick LocalePanelWidget\nclick OkButton\nclick LocalePanelWidget\nshow\nclick ko-KR\nclick OkButton\nclick LoginButton_Guest\nshow\nquit\n");

                Assert.Equal("ko-KR", PlayerPrefs.GetString("Locale"));
                Assert.Equal("ko-KR", LocalizationManager.GetLangKey());
                Assert.Null(Object.FindObjectOfType<LocaleDialog>());
                Assert.Contains("UiMessageBox/CaptionLabel: 게스트 로그인", screen);
                Assert.Single(screen.Split('\n'), l => l.EndsWith("LocaleItem(Clone): ko-KR")); // the dialog shown again lists each language once
            }
            finally
            {
                PlayerPrefs.DeleteKey("Locale");
                LocalizationManager.Initialize();
            }
        }

        [Fact]
        public void DevPanelStartsTheOfflineLobby()
        {
            var screen = Play("click DialogCloseButton\nwait 8\nclick DevPanelWidget\nshow\nclick OfflineLobbyButton\nwait 3\nshow\nquit\n");

            Assert.Contains("StartDevPanel/OfflineLobbyButton [button]", screen);
            Assert.Contains("scene MainScene", screen);
            Assert.Contains("ProfileBar_Name: Offline", screen);
        }

        [Fact]
        public void OfflineGameDialogStartsTheTestStageWithAPartyOfEachClass()
        {
            Play("click DialogCloseButton\nwait 8\nclick DevPanelWidget\nclick OfflineGameButton\nwait 1\nclick StartButton\nwait 0.1\nquit\n");

            Assert.Equal("GameScene", Application.loadedLevelName);
            Assert.True(G.GameContext.OfflineGameMode);
            Assert.Equal(209901, G.GameContext.StageId);
            Assert.Equal(new[] { 10000321, 10000221, 10000521, 10000621, 10000122 }, G.GameContext.Members.Select(m => m.CharacterId));
            Assert.Equal("UI Root", Object.FindObjectOfType<LoadingScreen>().transform.parent.name);
        }
    }
}
