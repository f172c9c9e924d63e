using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Team setup and raise on the Character page, by clicks from the offline start or after a guest login against
    // the game-server stand-in. "NAME #N" clicks a list's Nth item on the screen.
    public class CharacterTeamRaiseTests
    {
        const string Member = "Members/MemberTemplate(Clone)/CharacterSlot #";
        const string Item = "Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #";
        // The Raise tab with a base chosen (#33: an in-team level-1 Legendary Flame Pyra); the shared inventory keeps the Team tab's
        // order: #1 is in a team, #11 and #12 are free Aqua Lumi.
        static readonly string[] RaiseBase = { "click CharacterButton", "wait 2", "click RaiseTabButton", "wait 1", "click " + Item + "33" };

        static string Play(string[] commands, string scene = "MainScene")
        {
            return StartTests.Play(scene, string.Join("\n", commands) + "\n");
        }

        [Fact]
        public void TeamMembersAndLeaderChosenByClicksShowOnTheLobby()
        {
            var shown = Play(new[] { "click CharacterButton", "wait 2", "click " + Member + "1", "click " + Item + "5", "wait 1",
                "click " + Member + "4", "click " + Item + "6", "wait 1", "key Escape", "wait 1" });

            var team = G.Uc.Teams[1];
            Assert.Equal(10007532, G.Uc.Items[team.Member0].CharacterId);
            Assert.Equal(10007532, G.Uc.Items[team.Member3].CharacterId);
            Assert.NotEqual(team.Member0, team.Member3);
            Assert.Equal(2, shown.Split('\n').Count(l => l.EndsWith("CharacterStandeeTemplate(Clone)/Accessor/NameLabel: Coral")));
        }

        // A member chosen again for its own slot leaves the team: the third slot's member is the 9th in the list then.
        [Fact]
        public void MemberChosenAgainForItsOwnSlotLeavesTheTeam()
        {
            Play(new[] { "click CharacterButton", "wait 2", "click " + Member + "3", "click " + Item + "9", "wait 1" });

            Assert.Equal(new[] { 1, 2, 0, 4 }, G.Uc.Teams[1].Members);
        }

        // Against the game-server stand-in: team 2 with a leader made the main team; a new login reads it back, its leader the
        // main character, alone on the Lobby.
        [Fact]
        public void MainTeamSetOnTheServerIsKeptAfterANewLogin()
        {
            var server = StartTests.StartServer();
            try
            {
                Play(new[] { StartTests.ToMainScene + "click CharacterButton", "wait 2", "click Team2", "wait 1", "click " + Member + "1",
                    "click " + Item + "2", "wait 1", "click SetMainTeamButton", "wait 2" }, "LoginScene");
                var shown = Play(new[] { "wait 10", "click LoginButton_Guest", "click Button1", "wait 2", "click Button1", "wait 2",
                    "click TouchHere_Accessor", "wait 5", "show", "click CharacterButton", "wait 2", "click Team2", "wait 1" }, "LoginScene");

                Assert.Equal(2, G.Uc.User.MainTeamId);
                Assert.Equal(G.Uc.Teams[2].Member0, G.Uc.User.MainItemId);
                Assert.Single(shown.Split('\n'), l => l.EndsWith("CharacterStandeeTemplate(Clone) [button]"));
                Assert.DoesNotContain("SetMainTeamButton", shown);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void RaiseWithTwoMaterialsShowsTheComputedResult()
        {
            var shown = Play(RaiseBase.Concat(new[] { "click " + Item + "11", "click " + Item + "12", "click RaiseButton",
                "click ButtonOk", "wait 12", "show", "click CloseButton", "wait 1" }).ToArray());

            Assert.Contains("Raise/RaiseButtonPriceLabel: 6,400", shown);
            Assert.Contains("Raise/ResultDialog/Accessor/Character_NameLabel: Legendary Flame Pyra", shown);
            Assert.Contains("Raise/ResultDialog/Accessor/StatsBefore/AttackPowerValue: 600", shown);
            Assert.Contains("Raise/ResultDialog/Accessor/StatsBefore/LevelLabel: Lv.1", shown);
            Assert.Contains("Raise/ResultDialog/Accessor/StatsAfter/AttackPowerValue: 616", shown);
            Assert.Contains("Raise/ResultDialog/Accessor/StatsAfter/LevelLabel: Lv.2", shown);
        }

        [Fact]
        public void InTeamCharacterIsRefusedAsMaterial()
        {
            var shown = Play(RaiseBase.Concat(new[] { "click " + Item + "1", "show" }).ToArray());

            Assert.Contains("Raise/BaseSlot/LevelLabel: 1", shown);
            Assert.DoesNotContain("Raise/MaterialSlots/MaterialSlotTemplate(Clone)/CharacterSlot/LevelLabel", shown);
        }

        [Fact]
        public void RaiseWithoutMaterialDoesNothing()
        {
            var shown = Play(RaiseBase.Concat(new[] { "click RaiseButton", "wait 1", "show" }).ToArray());

            Assert.DoesNotContain("CharacterMessageDialog", shown);
            Assert.DoesNotContain("ResultDialog/Accessor", shown);
        }

        // Against the game-server stand-in: a guest's new player who may raise, with the starter in team 1 (#2 on the Raise
        // tab) and an Aqua Lumi (#1, free or locked), raises #2 with #1 (the client checks the gold when it has a server).
        static string RaiseOnServer(int gold, bool locked, params string[] commands)
        {
            var server = StartTests.StartServer();
            server.NewUserSetup = uc =>
            {
                uc.User.Gold = gold;
                uc.User.MaxStage = GameRule.Data.RaiseRequiredStageId;
                var item = uc.GainItem(10003231);
                uc.Items[item.Key] = item.Value.SetProtected(locked);
            };
            try
            {
                return Play(new[] { "wait 10", "click LoginButton_Guest", "click Button1", "wait 2", "click Button1", "wait 2",
                    "click TouchHere_Accessor", "wait 9", "click TutorialSkipButton", "wait 5", "click RightButton", "click CreateButton", "click ButtonOk", "click Button1", "wait 5",
                    "click CharacterButton", "wait 2", "click RaiseTabButton", "wait 1", "click " + Item + "2", "click " + Item + "1",
                    "click RaiseButton", "wait 1" }.Concat(commands).ToArray(), "LoginScene");
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void RaiseOnTheServerSpendsGoldAndMaterials()
        {
            var shown = RaiseOnServer(1000, false, "click ButtonOk", "wait 12", "show");

            Assert.Contains("Raise/ResultDialog/Accessor/StatsAfter/LevelLabel: Lv.3", shown);
            Assert.Contains("StatBar_Gold_Label: 900", shown);
            Assert.Equal(900, G.Uc.User.Gold);
            Assert.Equal(3, G.Uc.Items.Values.Single().Level);
        }

        [Fact]
        public void RaiseIsRefusedWithoutEnoughGold()
        {
            var shown = RaiseOnServer(50, false, "show");

            Assert.Contains("MessageLabel: 골드가 부족합니다.\n지금 바로 충전 하시겠습니까?", shown);
            Assert.Equal(50, G.Uc.User.Gold);
        }

        [Fact]
        public void LockedCharacterIsRefusedAsMaterial()
        {
            var shown = RaiseOnServer(1000, true, "show");

            Assert.Contains("Raise/BaseSlot/LevelLabel: 1", shown);
            Assert.DoesNotContain("Raise/MaterialSlots/MaterialSlotTemplate(Clone)/CharacterSlot/LevelLabel", shown);
            Assert.DoesNotContain("CharacterMessageDialog", shown);
        }
    }
}
