using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The stand-in engine is one process-wide player: tests that drive it run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // The program's start through the stand-in frame loop: the scene roots and what their Awake/Start reach.
    public class StartTests
    {
        // A program started anew: no connection and no user left from an earlier test in this process.
        internal static void FreshStart()
        {
            // The scene of an earlier test ends first, while its user is still there, as when a program quits.
            Engine.Start("Empty");
            if (G.Comm != null)
            {
                G.Comm.Stop(Communicator.StopReasonType.Explicit);
                G.Comm = null;
            }
            G.Uc = null;
            G.Uid = 0;
            GameCommon.Data.FestivalManager.Instance.SetData(new GameCommon.Data.Festival[0]);
            // The statics of a new program: the Character page opens on its first tab, no item is marked new, no character or
            // card waits to be shown as acquired (else the next ResultScene plays an earlier test's cut scene).
            typeof(MainScene_Character).GetField("_lastTabIndex", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
            typeof(G).GetField("_itemUpdateTimeMap", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            G.ClearNewlyAddedItemList();
            G.ClearNewlyCollectedCardList();
        }

        // A new guest's login, the intro game's skip and new player, as LoginTests runs them, to MainScene.
        internal const string ToMainScene = "wait 10\nclick LoginButton_Guest\nclick Button1\nwait 2\nclick Button1\nwait 2\nclick TouchHere_Accessor\nwait 9\n"
            + "click TutorialSkipButton\nwait 5\nclick RightButton\nclick CreateButton\nclick ButtonOk\nclick Button1\nwait 5\n";

        // The game-server stand-in for a new guest on this device, who answered the intro's dialogs before and whose user
        // has done the tutorial.
        internal static GameServer.Server StartServer()
        {
            PlayerPrefs.SetInt("PermissionDialog", 1);
            PlayerPrefs.SetInt("AgreementSigned", 1);
            PlayerPrefs.SetInt("PushSignedExt", 1);
            foreach (var key in new[] { "AuthToken", "LastSelectedServer", "GuestAuthToken:Localhost", "GuestAuthToken:" + BuildSetting.ServerName })
                PlayerPrefs.DeleteKey(key);
            var server = Player.Program.StartServer();
            server.NewUserTutorialPending = false;
            return server;
        }

        // The Player's commands from a new start of the scene (null: go on with the scene that runs), with a last show: the
        // screens shown. The frame loop logs no exception.
        internal static string Play(string scene, string commands)
        {
            if (scene != null)
                FreshStart();
            var exceptions = new List<string>();
            Application.LogCallback log = (message, stack, type) =>
            {
                if (type == LogType.Exception)
                    exceptions.Add(message + "\n" + stack);
            };
            var output = new System.IO.StringWriter();
            Application.logMessageReceived += log;
            try
            {
                Player.Program.Run(scene, new System.IO.StringReader(commands + "show\nquit\n"), output);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
            return output.ToString();
        }

        // Runs a scene for a while and returns the exceptions the frame loop logged.
        internal static List<string> Run(string scene, float seconds)
        {
            FreshStart();
            var exceptions = new List<string>();
            Application.LogCallback log = (message, stack, type) =>
            {
                if (type == LogType.Exception)
                    exceptions.Add(message + "\n" + stack);
            };
            Application.logMessageReceived += log;
            try
            {
                Engine.Start(scene);
                Engine.Run(seconds);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return exceptions;
        }

        [Fact]
        public void MainSceneStartsOnTheOfflinePath()
        {
            var exceptions = Run("MainScene", 2f);

            Assert.Empty(exceptions);
            Assert.Equal("MainScene", Application.loadedLevelName);
            Assert.NotNull(G.Uc);
            Assert.Equal(1000, G.Uc.User.Gold);
            Assert.NotNull(G.ActivePageNavigator);
        }

        [Fact]
        public void LoginSceneStartsItsFirstSteps()
        {
            var exceptions = Run("LoginScene", 2f);

            Assert.Empty(exceptions);
            Assert.Equal("LoginScene", Application.loadedLevelName);
            Assert.NotNull(Object.FindObjectOfType<LoginScene>());
        }
    }
}
