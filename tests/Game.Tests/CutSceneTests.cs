/*
 * Plays two cut scenes end to end with scripted clicks through StartTests.Play, which returns the
 * screen text the script captured. The first test needs a started server whose new-user setup
 * mails a character. The second runs from MainScene with no server. Each test checks a label while
 * its cut scene shows, then checks that the cut scene is gone from the text after the last scene
 * marker.
 */
using GameCommon.Model;
using GameCommon.Data;
using Xunit;

namespace Game.Tests
{
    // The cut scenes that TutorialTests, ShopGachaTests and CharacterEvolveTests don't play, run by clicks through the Player.
    public class CutSceneTests
    {
        [Fact]
        public void NewCharacterTakenFromThePostPlaysTheAcquiredCutSceneUntilItsOk()
        {
            var server = StartTests.StartServer();
            // Added with +=, so it runs on top of any setup StartServer already installed, and
            // only for users made after this line.
            server.NewUserSetup += uc => uc.GainPost(new UserPost(0, PostSendReason.Etc, default(System.DateTime), default(System.DateTime), Goods.Character(10004341, 0)));
            try
            {
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click PostButton\nwait 2\nclick TakeButton\nwait 3\nshow\nclick ButtonOk\nwait 1\n");

                Assert.Contains("CutScene_CharacterAcquired(Clone)/CharacterInfo/NameLabel: Leaf Gus", screen);
                // The text after the last "scene MainScene" marker is the screen after ButtonOk;
                // if the marker were missing, LastIndexOf gives -1 and Substring throws.
                Assert.DoesNotContain("CutScene_CharacterAcquired", screen.Substring(screen.LastIndexOf("scene MainScene")));
                Assert.False(G.CutSceneManager.IsPlayingCutScene);
            }
            finally
            {
                // Runs even when an assertion fails.
                server.Stop();
            }
        }

        [Fact]
        public void BossOfTheLastWaveAppearsInItsCutSceneThatEndsByItself()
        {
            var screen = StartTests.Play("MainScene", "click AdventureButton\nwait 2\nclick RegionButton#2\nwait 2\nclick StartButton #5\nwait 2\n"
                + "click StartButton\nwait 1\nclick Button1\nwait 3\nshow\nwait 3\n");

            Assert.Contains("UI Root/GameScene/BossCutScene/Name2Label: Slime", screen);
            // Captured three seconds after the show with no click, so this tail proves the cut
            // scene ended by itself.
            var last = screen.Substring(screen.LastIndexOf("scene GameScene"));
            Assert.DoesNotContain("BossCutScene", last);
            Assert.Contains("UI Root/GameScene/BossInfo/Name: Wild Slime", last);
        }
    }
}
