using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Issue 12: the Character page's detail dialog and card book (J21), sell tab (J19), dev tab (J22), as a user runs them.
    public class CharacterSellDetailTests
    {
        // Runs the Player on the commands (from scene, or the scene running when null); the screen and the exceptions logged.
        static string Play(string scene, string commands, List<string> exceptions)
        {
            if (scene != null)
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
                Player.Program.Run(scene, new StringReader(commands + "show\nquit\n"), output);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            return output.ToString();
        }

        [Fact]
        public void DetailDialogShowsEvolveAndMaterialInfoAndTheCardBookItsElements() // J21
        {
            var exceptions = new List<string>();
            var screen = Play("MainScene", "click CharacterStandeeTemplate(Clone)\nshow\nclick EvolveInfo\nshow\nclick EvolveInfoDialog/DialogCloseButton\n"
                + "click RewardStage\nshow\nclick MaterialInfoDialog/DialogCloseButton\nclick CharacterDetailDialog/DialogCloseButton\n"
                + "click CharacterButton\nwait 2\nclick CardBookButton\nshow\nclick Water\n", exceptions);

            Assert.Empty(exceptions);
            Assert.Contains("CharacterDetailDialog/Accessor/Base_Name: Legendary Flame Pyra", screen);
            Assert.Contains("CharacterDetailDialog/Accessor/Item_Level_Label: Lv. 70", screen);
            Assert.Contains("EvolveInfoSlotTemplate(Clone)/CharacterStandee/CharacterStandeeTemplate(Clone)/Accessor/NameLabel: Veteran Flame Pyra", screen);
            Assert.Contains("MaterialInfoDialog/Grid/SlotTemplate(Clone)/Accessor/Label: Veteran Flame Pyra 진화", screen);
            Assert.Contains("CardBookDialog/CountLabel: 전체 캐릭터  15/ 47", screen);
            Assert.Contains("CardBookDialog/CountLabel: Water 캐릭터  5/ 14", screen);
        }
    }
}
