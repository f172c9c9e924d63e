using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J9: from the offline start the Lobby's buttons open their pages and dialogs, the TopBar's back button returns to the
    // page before, and the device's back key on the Lobby asks to quit.
    public class LobbyNavigationTests
    {
        // The Player's commands from the offline start: the screens shown, and the exceptions logged.
        static string Play(string commands, List<string> exceptions)
        {
            StartTests.FreshStart();
            Application.LogCallback log = (message, stack, type) =>
            {
                if (type == LogType.Exception)
                    exceptions.Add(message + "\n" + stack);
            };
            var output = new StringWriter();
            Application.logMessageReceived += log;
            try
            {
                Player.Program.Run("MainScene", new StringReader(commands), output);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return output.ToString();
        }

        [Theory]
        [InlineData("PlazaButton", "Plaza", "Plaza/Plaza/Friends/FriendTemplate(Clone)/Name: User")]
        [InlineData("AdventureButton", "Adventure_World", "Atlas_Regions/Atlas_RegionTemplate(Clone)/Accessor/NameLabel: Green Meadow")]
        [InlineData("CommunityButton", "Lobby", "DialogRoot/CommunityDialog/FriendButtonNotice/Label: 4")]
        [InlineData("MissionButton", "Lobby", "MissionDialog/TabController/Daily/MissionCountLabel")]
        [InlineData("HallOfFameButton", "Lobby", "HallOfFameDialog/HallOfFameTabController/EventTabButton")]
        [InlineData("ChallengingRegionButton", "Lobby", "SelectChallengingRegionDialog/Buttons/ButtonTemplate(Clone)/NameLabel: Horde Battle")]
        public void LobbyButtonOpensItsPageOrDialog(string button, string page, string shown)
        {
            var exceptions = new List<string>();
            var screen = Play("click " + button + "\nwait 2\nshow\nquit\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Equal(page, G.ActivePageNavigator.CurrentPageName);
            Assert.Contains(shown, screen);
            // A page hides the Lobby; a dialog shows over it.
            Assert.Equal(page == "Lobby", screen.Contains("Pages/Lobby/Lobby/PlazaButton [button]"));
        }

        [Fact]
        public void BackReturnsToThePageBefore()
        {
            var exceptions = new List<string>();
            var screen = Play("click PlazaButton\nwait 1\nclick TopBar/BackButton\nwait 1\nshow\nquit\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Equal("Lobby", G.ActivePageNavigator.CurrentPageName);
            Assert.Contains("Pages/Lobby/Lobby/PlazaButton [button]", screen);
            Assert.DoesNotContain("Pages/Plaza/", screen);
        }

        [Fact]
        public void BackKeyOnTheLobbyAsksToQuit()
        {
            var exceptions = new List<string>();
            var screens = Play("key Escape\nshow\nclick AppQuitDialog/DialogCloseButton\nshow\nkey Escape\nclick QuitButton\n", exceptions)
                .Split("scene MainScene");

            Assert.Empty(exceptions);
            Assert.Contains("DialogRoot/AppQuitDialog/QuitButton [button]", screens[1]);
            Assert.DoesNotContain("AppQuitDialog", screens[2]);
            Assert.True(Engine.QuitRequested);
        }
    }
}
