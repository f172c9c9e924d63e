/*
 * Drives the Player's command loop directly with a StringReader script and reads its text output,
 * checking what a freshly reset MainScene shows for the offline user.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    // The start as a user runs it: the Player's commands against a scene.
    public class PlayerTests
    {
        [Fact]
        public void MainSceneShowsTheOfflineUser()
        {
            var output = new StringWriter();
            // Clears any connection and user left by an earlier test, so MainScene sets up its
            // offline user.
            StartTests.FreshStart();

            Player.Program.Run("MainScene", new StringReader("show\nquit\n"), output);

            var screen = output.ToString();
            Assert.Contains("scene MainScene", screen);
            Assert.Contains("ProfileBar_Name: Offline", screen);
            Assert.Contains("StatBar_Gold_Label: 1,000", screen);
            Assert.Contains("Pages/Lobby/Lobby/CharacterButton [button]", screen);
        }
    }
}
