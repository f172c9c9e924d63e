using System;
using System.IO;
using System.Linq;
using GameCommon.Data;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // LoginScene's jobs as a user runs them: the Player's frame loop and clicks by name, against the game-server
    // stand-in that each test starts (a fresh server, so a fresh guest account).
    public class LoginTests : IDisposable
    {
        // Guest login from the start: intro, "log in as a guest?" Yes, the guest warning OK, touch to start.
        const string GuestLogin = "wait 10\nclick LoginButton_Guest\nclick Button1\nwait 2\nclick Button1\nwait 2\nclick TouchHere_Accessor\nwait 5\n";
        // A new guest meets the tutorial's intro game first, whose skip goes on to CreateScene.
        const string NewGuestLogin = GuestLogin + "wait 4\nclick TutorialSkipButton\nwait 5\n";
        // CreateScene: the second starter character, the create dialog with the proposed name, OK and Yes.
        const string CreatePlayer = "click RightButton\nclick CreateButton\nclick ButtonOk\nclick Button1\nwait 5\n";
        // The game's logout from MainScene: TopBar's config button opens MyPageDialog, whose locale tab logs out
        // after the language changes: the other language, Yes.
        const string Logout = "click ConfigButton\nclick LocaleTabButton\nclick ko_KR\nclick Button1\nwait 5\n";

        readonly GameServer.Server _server;

        public LoginTests()
        {
            _server = Player.Program.StartServer();
            // The user answered the permission and agreement dialogs before; no account on this device yet.
            PlayerPrefs.SetInt("PermissionDialog", 1);
            PlayerPrefs.SetInt("AgreementSigned", 1);
            PlayerPrefs.SetInt("PushSignedExt", 1);
            foreach (var key in new[] { "AuthToken", "LastSelectedServer", "Locale", "GuestAuthToken:Localhost", "GuestAuthToken:" + BuildSetting.ServerName })
                PlayerPrefs.DeleteKey(key);
        }

        public void Dispose()
        {
            StartTests.FreshStart();
            _server.Stop();
            PlayerPrefs.DeleteKey("Locale");
            LocalizationManager.Initialize();
        }

        static string Play(string scene, string commands)
        {
            var output = new StringWriter();
            Player.Program.Run(scene, new StringReader(commands + "show\nquit\n"), output);
            return output.ToString();
        }

        [Fact]
        public void NewGuestLogsInToCreateScene()
        {
            var screen = Play("LoginScene", NewGuestLogin);

            Assert.Contains("scene CreateScene", screen);
            Assert.NotEqual(0, G.Uid);
        }

        [Fact]
        public void FirstStartAsksForTheAgreementsAndGoesOnToLogin()
        {
            PlayerPrefs.DeleteKey("AgreementSigned");
            PlayerPrefs.DeleteKey("PushSignedExt");

            var screen = Play("LoginScene", "wait 5\nshow\nclick TermsAgreementButton\nclick PrivacyAgreementButton\nwait 1\n"
                + "click PushAgreementButton\nclick Button1\nclick NightPushDisagreementButton\nclick Button1\n" + NewGuestLogin);

            Assert.Contains("AgreementDialog/TermsTitle: Terms of Service", screen);
            Assert.Equal(1, PlayerPrefs.GetInt("AgreementSigned"));
            Assert.Equal(1, PlayerPrefs.GetInt("PushSignedExt"));
            Assert.Equal(1, PlayerPrefs.GetInt("PushSigned_Receive"));
            Assert.Equal(0, PlayerPrefs.GetInt("PushSigned_ReceiveNight"));
            Assert.Contains("scene CreateScene", screen);
        }

        [Fact]
        public void NewPlayerGetsTheNameAndTheChosenStarterCharacter()
        {
            var screen = Play("LoginScene", NewGuestLogin + CreatePlayer);

            Assert.Contains("scene MainScene", screen);
            Assert.Contains("TopBar/ProfileBar_Name: Guest1", screen);
            Assert.Equal("Guest1", G.Uc.User.Name);
            Assert.Equal(GameRule.Data.CharacterInitials[1][0], G.Uc.Items[G.Uc.User.MainItemId].CharacterId);
        }

        [Fact]
        public void LogoutGoesBackToLoginSceneAndTheUserLogsInAgainToMainScene()
        {
            // Push turned off in the options first.
            var screen = Play("LoginScene", NewGuestLogin + CreatePlayer + "click ConfigButton\nclick ReceiveNotification/ToggleButton\nclick Button1\n"
                + "click MyPageDialog/DialogCloseButton\n" + Logout);

            Assert.Contains("scene LoginScene", screen);
            Assert.Null(G.Uc);
            Assert.Equal("ko-KR", PlayerPrefs.GetString("Locale"));

            // The user keeps the locale and the options chosen: the locale isn't asked for again, push reads back OFF.
            screen = Play(null, GuestLogin + "click ConfigButton\nshow\nclick LocaleTabButton\nclick ko_KR\nwait 1\n");
            Assert.Contains("scene MainScene", screen);
            Assert.Equal("Guest1", G.Uc.User.Name);
            Assert.Contains("Option/ReceiveNotification/Label: OFF", screen);
            Assert.DoesNotContain("언어 설정을 진행하시겠습니까?", screen);
            Assert.Equal(Core.Utility.LocaleCode.ko_KR, G.Uc.User.Locale);
        }

        [Fact]
        public void CreateNameDialogRefusesAnEmptyName()
        {
            var screen = Play("LoginScene", NewGuestLogin + "click CreateButton\ntype NameInput\nclick ButtonOk\n");

            Assert.Contains("MessageLabel: Enter at least 2 characters", screen);
            Assert.DoesNotContain("Use the nickname", screen);
            Assert.Equal("CreateScene", Application.loadedLevelName);
        }
    }
}
