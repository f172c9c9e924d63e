using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // J14 team setup and J15 raise on the Character page, by clicks from the offline start.
    public class CharacterTeamRaiseTests
    {
        const string Member = "Members/MemberTemplate(Clone)/CharacterSlot #";
        const string Item = "Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #";

        // Runs the Player from MainScene with these commands; returns what it printed, asserting no exception.
        static string Play(params string[] commands)
        {
            StartTests.FreshStart();
            var exceptions = new List<string>();
            Application.LogCallback log = (message, stack, type) =>
            {
                if (type == LogType.Exception)
                    exceptions.Add(message + "\n" + stack);
            };
            var output = new StringWriter();
            Application.logMessageReceived += log;
            try
            {
                Player.Program.Run("MainScene", new StringReader(string.Join("\n", commands) + "\nquit\n"), output);
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            Assert.Empty(exceptions);
            return output.ToString();
        }

        [Fact]
        public void TeamMembersAndLeaderChosenByClicksShowOnTheLobby()
        {
            var shown = Play("click CharacterButton", "wait 2", "click " + Member + "1", "click " + Item + "7", "wait 1",
                "click " + Member + "4", "click " + Item + "6", "wait 1", "key Escape", "wait 1", "show");

            var team = G.Uc.Teams[1];
            Assert.Equal(10007532, G.Uc.Items[team.Member0].CharacterId);
            Assert.Equal(10007532, G.Uc.Items[team.Member3].CharacterId);
            Assert.NotEqual(team.Member0, team.Member3);
            Assert.Equal(2, shown.Split('\n').Count(l => l.EndsWith("CharacterStandeeTemplate(Clone)/Accessor/NameLabel: Coral")));
        }
    }
}
