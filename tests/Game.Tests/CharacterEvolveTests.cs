using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J16-J18: the Character page's Evolve, Transcend and Awaken tabs as a user runs them: the Player's frame loop and
    // clicks from MainScene's offline start.
    public class CharacterEvolveTests
    {
        // The offline user's inventory as the Evolve tab lists it: the 10th slot is item 9, Veteran Flame Pyra Mage.
        const string Evolve = "click CharacterButton\nwait 2\nclick EvolveTabButton\nwait 1\nclick SlotTemplate(Clone)/CharacterSlot#10\nwait 1\n";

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
                Player.Program.Run("MainScene", new StringReader(commands + "show\nquit\n"), output);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return output.ToString();
        }

        [Fact]
        public void OfflineEvolvePlaysTheCutSceneOfTheEvolvedCharacter() // J16
        {
            var exceptions = new List<string>();
            var screen = Play(Evolve + "show\nclick EvolveButton\nwait 5\nshow\nclick ButtonOk\nwait 3\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Contains("Evolve/EvolveButtonPriceLabel: 5,000", screen);
            Assert.Contains("CutScene_Evolve(Clone)/CharacterInfo/NameLabel: Legendary Flame Pyra", screen);
            var last = screen.Substring(screen.LastIndexOf("scene MainScene"));
            Assert.DoesNotContain("CutScene_Evolve", last);
            Assert.DoesNotContain("EvolveButtonPriceLabel", last);
        }
    }
}
