/*
 * Plays tutorial steps end to end through scripted Player clicks, then checks three things: the
 * talk and dialog lines printed along the way, the sequence the client ends in
 * (G.MainContext.TutorialSequenceId), and the UserTutorial flags stored for the user. Most tests
 * start a server, then use NewUserSetup to clear one step's flag and set MaxStage to that step's
 * stage from TutorialSequenceManager.TutorialStages before a new guest logs in.
 * NewUserTutorialPending = true instead gives the full new-account path. The class has no Dispose,
 * so each test stops its own server in a finally block. The scripts depend on exact object paths,
 * waits and dialog order.
 */
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;
using Xunit;

namespace Game.Tests
{
    // The tutorial and the cut scenes and movies, run by clicks through the Player.
    public class TutorialTests
    {
        // A new guest's login and creation, then the commands.
        static string CreateWithTutorial(string commands)
        {
            // The caller must already have started a server; Play's LoginScene start resets the
            // client state through FreshStart before the login.
            return StartTests.Play("LoginScene", StartTests.ToMainScene + commands);
        }

        [Fact]
        public void TeamStepIsAnsweredByClicksAndRecordedInTheUsersFlags()
        {
            // Started inside the test so its NewUserSetup can be set before the login; the finally
            // block stops it even when an assert fails.
            var server = StartTests.StartServer();
            // The user cleared the first stage and got its reward character; the team step is still to come.
            server.NewUserSetup = uc =>
            {
                uc.User.Tutorial &= ~UserTutorial.Team;
                uc.User.MaxStage = TutorialSequenceManager.TutorialStages[TutorialSequenceId.Team];
                // GainItem with the first entry of the first stage's rewards gives the character
                // the step then places in the team.
                uc.GainItem(GameRule.Data.TutorialStage1Rewards[0][0]);
            };
            try
            {
                // Answers the guide's message, then confirms the team dialog twice. The shows
                // record the message and the dialog text before each answer.
                var screen = CreateWithTutorial("wait 5\nshow\nclick Message/Button\nwait 1\nshow\nclick ButtonOk\nwait 2\nclick ButtonOk\nwait 2\n");

                Assert.Contains("Toolkit/Message/TextLabel: 실력이 대단한걸요!", screen);
                Assert.Contains("CharacterMessageDialog/WarningMessageLabel: 캐릭터를 팀에 배치합니다.", screen);
                Assert.Contains("CharacterStandeeTemplate(Clone)/Accessor/NameLabel: Rosa", screen);
                // None as the sequence and the Team bit set together mean the step ended and was
                // stored for the user.
                Assert.Equal(TutorialSequenceId.None, G.MainContext.TutorialSequenceId);
                Assert.True((G.Uc.User.Tutorial & UserTutorial.Team) != 0);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void NewAccountsStartStepLeadsByClicksThroughTheFirstStagesBattleWithTheGuideAndBack()
        {
            var server = StartTests.StartServer();
            // StartServer sets this to false; turning it back on gives the new guest the tutorial
            // from the Start step.
            server.NewUserTutorialPending = true;
            try
            {
                // Follows the guide from the Lobby to the Adventure map, the first region and its
                // first stage. It picks the guide's team slot, fights with the skill button, takes
                // the reward box, declines the group request and returns to MainScene.
                var screen = CreateWithTutorial("wait 5\nclick Message/Button\nwait 3\nshow\nclick AdventureButton\nwait 6\nclick Message/Button\nwait 5\n"
                    + "click Atlas_RegionTemplate(Clone)/Accessor/RegionButton\nwait 3\nclick Message/Button\nwait 5\nshow\nclick StartButton\nwait 5\n"
                    + "click Message/Button\nwait 3\nclick Slots/SlotTemplate(Clone)/SelectButton\nwait 3\nshow\nclick StartButton\nwait 8\nclick Message/Button\nwait 3\n"
                    + "click Message/Button\nwait 2\nclick UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 10\n"
                    + "click RewardBoxTemplate(Clone)\nwait 2\nshow\nclick DoneButton\nwait 6\nclick GroupRequest_ButtonCancel\nwait 3\nshow\nclick Button1\nwait 3\n"
                    + "show\nclick ButtonOk\nwait 3\nclick ReturnButtons_OkButton\nwait 6\n");

                Assert.Contains("Toolkit/Message/TextLabel: 먼저 [+tk]모험 준비[-] 버튼을 터치해 볼까요?", screen);
                Assert.Contains("Toolkit/Message/TextLabel: 그럼 첫 번째 스테이지부터 시작해 볼까요?", screen);
                Assert.Contains("NormalRegionDialog/TitleLabel: Green Meadow", screen);
                // The text before the first GameScene header covers only the team-selection part,
                // so the guide's slot is checked before the battle starts.
                var team = screen.Substring(0, screen.IndexOf("scene GameScene"));
                Assert.Contains("Toolkit/Message/TextLabel: 이제 모험을 떠날 준비가 끝났네요.", team);
                Assert.Contains("TeamCoplayFrame/Slots/SlotTemplate(Clone)/Name: Guide Rosa", team);
                Assert.Contains("GameSelectRewardDialog/DoneButtonLabel: 결과창으로 가기", screen);
                // The first clear's reward: GameRule's TutorialStage1Rewards character, which the team step puts in the team.
                Assert.Contains("ProductMessageBox/CaptionLabel: 스테이지 클리어 보상", screen);
                // The tuple compares both values at once. There are two items, and the item at
                // User.LastItemId, the newest gained, is the first-stage reward character.
                Assert.Equal((2, GameRule.Data.TutorialStage1Rewards[0][0]), (G.Uc.Items.Count, G.Uc.Items[G.Uc.User.LastItemId].CharacterId));
                Assert.Contains("CutScene_CharacterAcquired(Clone)/CharacterInfo/NameLabel: Flame Rosa", screen);
                // Only the part after the last MainScene header is searched, so the team step's
                // talk must have started after the return from the battle.
                Assert.Contains("Toolkit/Message/TextLabel: 실력이 대단한걸요!", screen.Substring(screen.LastIndexOf("scene MainScene")));
                Assert.True((G.Uc.User.Tutorial & UserTutorial.AutoPlaySkillGuide) != 0);
                // The sequence is now Team, the next step, rather than None, since the team step
                // was not answered in this script.
                Assert.Equal(TutorialSequenceId.Team, G.MainContext.TutorialSequenceId);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void RubyGachaStepGivesTheTutorialsRubiesAndLeadsByClicksThroughTheGachaAndTeamSettingToTheLobby()
        {
            var server = StartTests.StartServer();
            // The user cleared the ruby gacha's stage; the ruby gacha step is still to come.
            server.NewUserSetup = uc =>
            {
                uc.User.Tutorial &= ~UserTutorial.RubyGacha;
                // MaxStage is set to the ruby gacha step's stage, so that step is the one the
                // login meets.
                uc.User.MaxStage = TutorialSequenceManager.TutorialStages[TutorialSequenceId.RubyGacha];
            };
            try
            {
                // Answers the guide twice, leaves with the back button, then runs one single draw
                // from the gacha page and closes its result. It confirms the team placement twice,
                // answers the last message and goes back to the Lobby.
                var screen = CreateWithTutorial("wait 5\nshow\nclick Message/Button\nwait 3\nclick Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\n"
                    + "click GachaButton\nwait 3\nshow\nclick PageTemplate(Clone)/SingleGachaButton\nshow\nclick GachaConfirmButton\nwait 5\nshow\nclick CharacterInfoButtonOk\nwait 3\n"
                    + "click Message/Button\nwait 3\nshow\nclick ButtonOk\nwait 2\nclick ButtonOk\nwait 3\nclick Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\n");

                Assert.Contains("Toolkit/Message/TextLabel: 이제 슬슬 모험을 시작한 기분이 나죠?", screen);
                // The expected label is GameRule's initial rubies plus the tutorial gacha rubies,
                // so the step granted its rubies before the draw.
                Assert.Contains("TopBar/StatBar_Ruby_Label: " + (GameRule.Data.RubyInitial + GameRule.Data.TutorialGachaRuby), screen);
                Assert.Contains("Toolkit/Message/TextLabel: 아 두근두근하다~", screen);
                Assert.Contains("BuyShopProductConfirmDialog/Frame_Label: 루비뽑기를 하시겠습니까?", screen);
                Assert.Contains("CutScene_Gacha(Clone)/Accessor/PullDownLeverLabel: 레버를 당겨주세요!", screen);
                Assert.Contains("CharacterMessageDialog/WarningMessageLabel: 캐릭터를 팀에 배치합니다.", screen);
                // In the Lobby's last screen no guide message is left, so the step has ended.
                var lobby = screen.Substring(screen.LastIndexOf("scene MainScene"));
                Assert.Contains("Lobby/Lobby/GachaButton", lobby);
                Assert.DoesNotContain("Toolkit/Message", lobby);
                Assert.Equal(TutorialSequenceId.None, G.MainContext.TutorialSequenceId);
                Assert.True((G.Uc.User.Tutorial & UserTutorial.RubyGacha) != 0);
                // The highest item id is the drawn character. Its character id must be one of
                // TutorialGachaCharacterIds, flattened by SelectMany, and the item must be in the
                // primary team.
                var gained = G.Uc.Items.Keys.Max();
                Assert.Contains(G.Uc.Items[gained].CharacterId, GameRule.Data.TutorialGachaCharacterIds.SelectMany(ids => ids));
                Assert.Contains(gained, G.Uc.Teams[(byte)TeamType.Primary].Members);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void EvolveStepGivesTheMaterialsAndLeadsByClicksThroughTheEvolutionToTheLobby()
        {
            var server = StartTests.StartServer();
            // The user (Flame Rosa) cleared the evolve step's stage; the evolve step is still to come.
            server.NewUserSetup = uc =>
            {
                // Both the Evolve and the Inventory bits are cleared, so both are expected back
                // afterwards.
                uc.User.Tutorial &= ~(UserTutorial.Evolve | UserTutorial.Inventory);
                uc.User.MaxStage = TutorialSequenceManager.TutorialStages[TutorialSequenceId.Evolve];
            };
            try
            {
                // ToMainScene is used without its RightButton click, as in the full-path test
                // below whose guest is Flame Rosa. Inventory slot #1 is selected and evolved, and
                // the result is confirmed before the return to the Lobby.
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene.Replace("click RightButton\n", "") + "wait 5\nshow\nclick Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\n"
                    + "click CharacterButton\nwait 3\nshow\nclick Message/Button\nwait 3\nclick Character/Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #1\nwait 2\nshow\n"
                    + "click Message/Button\nwait 2\nclick Message/Button\nwait 3\nshow\nclick EvolveButton\nwait 5\nshow\nclick ButtonOk\nwait 3\nshow\nclick Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\n");

                Assert.Contains("Toolkit/Message/TextLabel: 모험은 즐겁게 하고 있나요?", screen);
                Assert.Contains("Toolkit/Message/TextLabel: 이녀석을 진화시키려면 [+tk]재료[-]가 필요합니다만...", screen);
                Assert.Contains("CutScene_Evolve(Clone)/CharacterInfo/NameLabel: Veteran Flame Rosa", screen);
                var lobby = screen.Substring(screen.LastIndexOf("scene MainScene"));
                Assert.Contains("Lobby/Lobby/CharacterButton", lobby);
                Assert.DoesNotContain("Toolkit/Message", lobby);
                Assert.Equal(TutorialSequenceId.None, G.MainContext.TutorialSequenceId);
                // Masking with the pair and comparing it to the pair requires both bits set, not
                // just one.
                Assert.Equal(UserTutorial.Evolve | UserTutorial.Inventory, G.Uc.User.Tutorial & (UserTutorial.Evolve | UserTutorial.Inventory));
                // Item 1 is the guest's character, which now carries the evolved character id.
                Assert.Equal(10000322, G.Uc.GetItem(1).CharacterId);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void RaiseStepGivesTheMaterialsAndLeadsByClicksThroughTheRaiseToTheLobby()
        {
            var server = StartTests.StartServer();
            // The user cleared the raise step's stage; the raise step is still to come.
            server.NewUserSetup = uc =>
            {
                uc.User.Tutorial &= ~(UserTutorial.RaiseAndSell | UserTutorial.Item);
                uc.User.MaxStage = TutorialSequenceManager.TutorialStages[TutorialSequenceId.RaiseAndSell];
            };
            try
            {
                // The slot path is completed with the slot's number by each command that uses it.
                const string Slot = "click Character/Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #";
                // Selects inventory slot #1, then slots #3 and #2 after the guide's message, and
                // raises with them. The wait of 12 covers the raise before the result dialog is
                // shown and closed.
                var screen = CreateWithTutorial("wait 5\nshow\nclick Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\nclick CharacterButton\nwait 3\n"
                    + "click Message/Button\nwait 2\n" + Slot + "1\nwait 2\nclick Message/Button\nwait 3\nshow\n" + Slot + "3\nwait 1\n" + Slot + "2\nwait 2\n"
                    + "click RaiseButton\nwait 1\nshow\nclick ButtonOk\nwait 12\nshow\nclick CloseButton\nwait 3\nclick Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\n");

                Assert.Contains("Toolkit/Message/TextLabel: 배우는 속도가 빠른걸요.", screen);
                Assert.Contains("Toolkit/Message/TextLabel: 마침 건강에 좋은[+tk]Leaf Robin[-]이 있네요~", screen);
                Assert.Contains("CharacterMessageDialog/MessageLabel: 정말 강화하시겠습니까?", screen);
                // The result dialog shows level 6 after the raise.
                Assert.Contains("Raise/ResultDialog/Accessor/StatsAfter/LevelLabel: Lv.6", screen);
                var lobby = screen.Substring(screen.LastIndexOf("scene MainScene"));
                Assert.Contains("Lobby/Lobby/CharacterButton", lobby);
                Assert.DoesNotContain("Toolkit/Message", lobby);
                Assert.Equal(TutorialSequenceId.None, G.MainContext.TutorialSequenceId);
                // Single also requires exactly one item left, so both materials were used up by
                // the raise.
                Assert.Equal(6, G.Uc.Items.Values.Single().Level);
                Assert.Equal(UserTutorial.Raise | UserTutorial.Item, G.Uc.User.Tutorial & (UserTutorial.Raise | UserTutorial.Item));
            }
            finally
            {
                server.Stop();
            }
        }

        // A normal stage won by the skill buttons, its result and rank-up dialogs closed (those it has).
        static string Stage(int region, int number)
        {
            // Opens the region and stage chosen by the two numbers and confirms the start. It
            // presses both skill buttons eight times with 5-second waits, about 40 seconds of
            // battle. It then takes the reward box and closes the result screens and message boxes
            // in their order. The closing show records each stage's return.
            return "click AdventureButton\nwait 2\nclick RegionButton#" + region + "\nwait 2\nclick SlotTemplate(Clone)/StartButton#" + number + "\nwait 2\n"
                + "click StartButton\nwait 1\nclick Button1\nwait 4\n"
                + string.Concat(Enumerable.Repeat("click SkillButtonAnchor0/SkillButtonTemplate(Clone)\nclick SkillButtonAnchor1/SkillButtonTemplate(Clone)\nwait 5\n", 8))
                + "click RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 6\nclick Button1\nwait 3\nclick DialogCloseButton\nwait 3\nclick Button1\nwait 3\n"
                + "click ReturnButtons_OkButton\nwait 6\nclick RankUpDialog/DialogCloseButton\nwait 3\nshow\n";
        }

        // A new guest (Flame Rosa) meets the steps in TutorialSequenceManager's order by winning 1-1 to 2-3: the raise step finds the
        // hero fourth in the Raise tab (the team first, by character id) and the two materials after it.
        [Fact]
        public void NewGuestMeetsTheStepsInOrderByPlayingTheStagesToTheRaiseStep()
        {
            // The tutorial starts from the Start step for this guest.
            var server = StartTests.StartServer();
            server.NewUserTutorialPending = true;
            const string Slot = "click Character/Inventory/Slots/New Game Object/SlotTemplate(Clone)/CharacterSlot #";
            try
            {
                // Runs the same start path as the new-account test, answers the team step, then
                // plays stage 2-2. It answers the evolve step on slot #1 and plays 2-3, then the
                // gacha step, then 2-4 and 2-5 with the group and guest-link dialogs between them.
                // After that it plays 3-1 to 3-3 and raises slot #4 with slots #5 and #6.
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene.Replace("click RightButton\n", "") + "wait 5\nclick Message/Button\nwait 3\n"
                    + "click AdventureButton\nwait 6\nclick Message/Button\nwait 5\nclick Atlas_RegionTemplate(Clone)/Accessor/RegionButton\nwait 3\nclick Message/Button\nwait 5\n"
                    + "click StartButton\nwait 5\nclick Message/Button\nwait 3\nclick Slots/SlotTemplate(Clone)/SelectButton\nwait 3\nclick StartButton\nwait 8\n"
                    + "click Message/Button\nwait 3\nclick Message/Button\nwait 2\nclick SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 10\nclick RewardBoxTemplate(Clone)\nwait 2\n"
                    + "click DoneButton\nwait 6\nclick GroupRequest_ButtonCancel\nwait 3\nclick Button1\nwait 3\nclick ReturnButtons_OkButton\nwait 6\nshow\n"
                    + "click Message/Button\nwait 1\nclick ButtonOk\nwait 2\nclick ButtonOk\nwait 2\n" + Stage(2, 2)
                    + "click Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\nclick CharacterButton\nwait 3\nclick Message/Button\nwait 3\n" + Slot + "1\nwait 2\n"
                    + "click Message/Button\nwait 2\nclick Message/Button\nwait 3\nclick EvolveButton\nwait 5\nclick ButtonOk\nwait 3\nclick Message/Button\nwait 3\n"
                    + "click NavBar_BackButton\nwait 3\n" + Stage(2, 3) + "click Message/Button\nwait 3\nclick Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\n"
                    + "click GachaButton\nwait 3\nclick PageTemplate(Clone)/SingleGachaButton\nclick GachaConfirmButton\nwait 5\nclick CharacterInfoButtonOk\nwait 3\n"
                    + "click Message/Button\nwait 3\nclick ButtonOk\nwait 2\nclick ButtonOk\nwait 3\nclick Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\n"
                    + Stage(2, 4) + "click Next\nwait 3\n" + Stage(2, 5) + "click MultiAuthDialog/DialogCloseButton\nwait 2\nshow\nclick Next\nwait 3\nclick ButtonOk\nwait 2\nclick ButtonOk\nwait 2\nclick Button1\nwait 3\n"
                    + Stage(3, 1) + "click Button1\nwait 3\nclick Button1\nwait 3\nclick NavBar_BackButton\nwait 3\n" + Stage(3, 2) + Stage(3, 3)
                    + "click Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\nclick CharacterButton\nwait 3\nclick Message/Button\nwait 2\n" + Slot + "4\nwait 3\n"
                    + "click Message/Button\nwait 3\n" + Slot + "5\nwait 2\n" + Slot + "6\nwait 2\nclick RaiseButton\nwait 1\nclick ButtonOk\nwait 12\nshow\n"
                    + "click CloseButton\nwait 3\nclick Message/Button\nwait 3\nclick NavBar_BackButton\nwait 3\n");

                // Marker texts, one per step, in the order the steps should appear; the last is
                // the raise result's Lv.5.
                var steps = new[] { "실력이 대단한걸요!", "모험은 즐겁게 하고 있나요?", "이제 슬슬 모험을 시작한 기분이 나죠?", "A region's boss waits in its lair.",
                    "New friends have joined us.", "길드에 가입하면", "배우는 속도가 빠른걸요.", "Raise/ResultDialog/Accessor/StatsAfter/LevelLabel: Lv.5" };
                var at = steps.Select(s => screen.IndexOf(s)).ToArray();
                // IndexOf gives each marker's first position. Every marker must be found past
                // position 0, and the positions must already be ascending. For example, positions
                // 10, 50, 40 sort to 10, 40, 50 and fail. The failure message lists the positions.
                Assert.True(at.All(i => i > 0) && at.SequenceEqual(at.OrderBy(i => i)), string.Join(", ", at));
                // The tuple checks the stage reached and that no sequence is left running.
                Assert.Equal((200203, TutorialSequenceId.None), (G.Uc.User.MaxStage, G.MainContext.TutorialSequenceId));
                const UserTutorial Met = UserTutorial.Team | UserTutorial.Evolve | UserTutorial.RubyGacha | UserTutorial.RegionBoss | UserTutorial.AddGroup
                    | UserTutorial.Guild | UserTutorial.Raise | UserTutorial.Item;
                // Masking with Met and comparing to Met requires all eight step bits set.
                Assert.Equal(Met, G.Uc.User.Tutorial & Met);
            }
            finally
            {
                server.Stop();
            }
        }

        // The special stage, superior stage and event stage steps take the same path (a talk only); the Grand Prix step the horde step's.
        [Fact]
        public void RegionBossStepTalksAndIsRecordedInTheUsersFlags()
        {
            // No commands after the step's talk: the default talk argument clicks Next once and
            // shows.
            var screen = RunStep(TutorialSequenceId.RegionBoss, UserTutorial.RegionBoss, "");

            Assert.Contains("TalkBox(Clone)/RightText: A region's boss waits in its lair.", screen);
            // After the talk, the last MainScene screen has no TalkBox left.
            Assert.DoesNotContain("TalkBox", screen.Substring(screen.LastIndexOf("scene MainScene")));
        }

        [Fact]
        public void GuildStepLeadsToTheGuildPageAndIsRecordedInTheUsersFlags()
        {
            // An empty talk skips the Next click, so the two Button1 answers go straight to the
            // step's message boxes.
            var screen = RunStep(TutorialSequenceId.Guild, UserTutorial.Guild, "click Button1\nwait 3\nshow\nclick Button1\nwait 3\n", "");

            Assert.Contains("UiMessageBox/MessageLabel: 길드 메뉴를 둘러 보시겠습니까?", screen);
            Assert.Equal("Guild", G.ActivePageNavigator.CurrentPageName);
        }

        [Fact]
        public void TankStepTalksAndLeadsToTheTankPageAndIsRecordedInTheUsersFlags()
        {
            // After the talk, Button1 answers the step's question and the two guide messages on
            // the Tank page are answered.
            var screen = RunStep(TutorialSequenceId.Tank, UserTutorial.Tank, "click Button1\nwait 3\nshow\nclick Message/Button\nwait 3\nclick Message/Button\nwait 3\nshow\nclick Button1\nwait 3\n");

            Assert.Contains("TalkBox(Clone)/RightText: Our tank carries the team.", screen);
            Assert.Contains("Toolkit/Message/TextLabel: 이 곳에서 전차를 [+tk]강화[-]해", screen);
            Assert.Equal("Tank", G.ActivePageNavigator.CurrentPageName);
        }

        [Fact]
        public void FriendRaidStepMovesToTheRaidListAndLeadsByClicksIntoTheTutorialRaidsEntrance()
        {
            // With no talk, Button1 moves to the friend raid list, the guide messages are
            // answered, and EnterButton opens the tutorial raid's entrance.
            var screen = RunStep(TutorialSequenceId.FriendRaid, UserTutorial.FriendRaid, "click Button1\nwait 3\nclick Message/Button\nwait 3\nshow\nclick Message/Button\nwait 3\n"
                + "click Message/Button\nwait 3\nclick EnterButton\nwait 3\nshow\nclick Message/Button\nwait 3\nclick Message/Button\nwait 3\n", "");

            Assert.Contains("UiMessageBox/MessageLabel: 절친레이드로 이동하시겠습니까?", screen);
            Assert.Contains("Toolkit/Message/TextLabel: 이 곳에서 발견한 [+tk]레이드[-]를 한눈에 볼 수 있답니다.", screen);
            Assert.Contains("TabController/Unparticipated/Pane/Slots/SlotTemplate(Clone)/RaidNameLabel: Jurz's Secret Book(랭크1)", screen);
            Assert.Contains("Toolkit/Message/TextLabel: 여기에서 레이드 정보를 확인하세요.", screen);
            // The entrance screen after the last answer shows the raid's full HP and no guide
            // message.
            var entrance = screen.Substring(screen.LastIndexOf("scene MainScene"));
            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/HpBar_Label: 2000/2000(100%)", entrance);
            Assert.DoesNotContain("Toolkit/Message", entrance);
        }

        [Fact]
        public void NewGuestMeetsTheIntroGameAndItsSkipLeadsThroughCreationToTheStartStep()
        {
            var server = StartTests.StartServer();
            server.NewUserTutorialPending = true;
            // Positions inside ToMainScene: the text before touch is the login part, and the text
            // from create on is character creation. The intro game between them is replaced by
            // each test's own commands.
            var touch = StartTests.ToMainScene.IndexOf("click TouchHere_Accessor");
            var create = StartTests.ToMainScene.IndexOf("click RightButton");
            try
            {
                // Next advances the intro's first talk, then TutorialSkipButton ends the intro
                // game before creation continues.
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene.Substring(0, touch) + "click TouchHere_Accessor\nwait 9\nshow\nclick Next\nwait 3\nshow\n"
                    + "click TutorialSkipButton\nwait 5\n" + StartTests.ToMainScene.Substring(create) + "wait 5\n");

                Assert.Contains("TalkBox(Clone)/LeftText: Monsters ahead! Let's clear the way.", screen);
                Assert.Contains("Toolkit/Message/TextLabel: [+tk]터치[-]를 해서 [+tk]이동[-]해 보세요", screen);
                Assert.Contains("Toolkit/Message/TextLabel: [+tk]Guest1[-] 님, 반가워요!", screen);
                // After creation the client is in the Start step, the first one a new account
                // meets.
                Assert.Equal(TutorialSequenceId.Start, G.MainContext.TutorialSequenceId);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void NewGuestPlaysTheIntroGameByTouchClicksAndSkillsToItsEndAndGoesOnThroughCreationToTheStartStep()
        {
            var server = StartTests.StartServer();
            server.NewUserTutorialPending = true;
            var touch = StartTests.ToMainScene.IndexOf("click TouchHere_Accessor");
            var create = StartTests.ToMainScene.IndexOf("click RightButton");
            try
            {
                // Plays the intro game: a press on the touch area to move, Next clicks through its
                // talks, and skill buttons 0 and 1 when asked. The long waits cover the fights
                // before creation.
                var screen = StartTests.Play("LoginScene", StartTests.ToMainScene.Substring(0, touch) + "click TouchHere_Accessor\nwait 9\nclick Next\nwait 3\n"
                    + "press TouchArea\nwait 9\nclick Next\nwait 17\nclick Next\nwait 2\nshow\nclick SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 6\n"
                    + "click Next\nwait 7\nclick Next\nwait 2\nshow\nclick SkillButtonAnchor1/SkillButtonTemplate(Clone)\nwait 4\nclick Next\nwait 32\nshow\n"
                    + "click Next\nwait 10\nshow\n" + StartTests.ToMainScene.Substring(create) + "wait 5\n");

                Assert.Contains("Toolkit/Message/TextLabel: [+tk]공격 스킬[-]을 사용하면 강력한 공격을 할 수 있어요.", screen);
                Assert.Contains("Toolkit/Message/TextLabel: [+tk]제어 스킬[-]로 적을 모아서 처리해봐요!", screen);
                Assert.Contains("TalkBox(Clone)/LeftText: We made it. Let's go on.", screen);
                Assert.Contains("scene CreateScene", screen);
                // None of the Player's output contains "no active object".
                Assert.DoesNotContain("no active object", screen);
                Assert.Contains("Toolkit/Message/TextLabel: [+tk]Guest1[-] 님, 반가워요!", screen);
                Assert.Equal(TutorialSequenceId.Start, G.MainContext.TutorialSequenceId);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void DevCutScenePlaysTheGachaCutSceneToItsEnd()
        {
            // DevCutScene plays the gacha cut scene by itself, without a login; its OK button
            // closes it.
            var screen = StartTests.Play("DevCutScene", "wait 3\nshow\nclick CharacterInfoButtonOk\nwait 2\n");

            Assert.Contains("CutScene_Gacha(Clone)/Accessor/CharacterInfo/NameLabel: Flame Rosa", screen);
            Assert.DoesNotContain("CutScene_Gacha", screen.Substring(screen.LastIndexOf("scene DevCutScene")));
            // The cut scene manager reports nothing playing once the cut scene is closed.
            Assert.False(G.CutSceneManager.IsPlayingCutScene);
        }

        [Fact]
        public void IntroMovieIsSkippedByItsSkipButton()
        {
            // A short wait lets the intro movie start. SkipButton asks for confirmation, which the
            // show records before Button1 answers it.
            var screen = StartTests.Play("CreateScene", "wait 0.3\nclick SkipButton\nshow\nclick Button1\nwait 0.2\n");

            Assert.Contains("UiMessageBox/MessageLabel: 영상을 그만 보겠습니까?", screen);
            var last = screen.Substring(screen.LastIndexOf("scene CreateScene"));
            Assert.DoesNotContain("MoviePlayer/SkipButton", last);
            // Only the last CreateScene screen is checked: the movie's skip button is gone and the
            // creation list is shown.
            Assert.Contains("ChacracterTemplate(Clone)/Name: Gunner", last);
        }

        // A user who cleared the step's stage with the step still to come: its talk (if it has one) answered by a click, then the
        // commands; the step recorded.
        static string RunStep(TutorialSequenceId step, UserTutorial flag, string commands, string talk = "click Next\nwait 3\nshow\n")
        {
            // Each call starts its own server; the finally block stops it even when an assert
            // fails.
            var server = StartTests.StartServer();
            // Clearing only the step's flag while MaxStage equals the step's stage makes the login
            // meet that step and no other.
            server.NewUserSetup = uc =>
            {
                uc.User.Tutorial &= ~flag;
                uc.User.MaxStage = TutorialSequenceManager.TutorialStages[step];
            };
            try
            {
                // The talk comes before the commands, so a step without a talk passes an empty
                // string as talk.
                var screen = CreateWithTutorial("wait 5\nshow\n" + talk + commands);

                // The shared checks run inside try: the step has ended and its flag is set. The
                // screen is returned for each caller's own asserts.
                Assert.Equal(TutorialSequenceId.None, G.MainContext.TutorialSequenceId);
                Assert.True((G.Uc.User.Tutorial & flag) != 0);
                return screen;
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void HordeStepTalksAndMovesToTheHordePage()
        {
            // Button1 answers the step's question, which leads to the Horde page.
            var screen = RunStep(TutorialSequenceId.Horde, UserTutorial.Horde, "click Button1\nwait 3\n");

            Assert.Contains("TalkBox(Clone)/RightText: The Horde's land tests", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 도전의 땅에 도전해 보시겠습니까?", screen);
            Assert.Equal("Adventure_Horde", G.ActivePageNavigator.CurrentPageName);
        }

        [Fact]
        public void AwakenStepTalksAndMovesToTheCharactersAwakeningTab()
        {
            // The first Button1 answers the step's question; the show records the second question
            // before Button1 accepts it and opens the Awaken tab.
            var screen = RunStep(TutorialSequenceId.Awaken, UserTutorial.Awaken, "click Button1\nwait 3\nshow\nclick Button1\nwait 3\n");

            Assert.Contains("TalkBox(Clone)/RightText: Characters can now awaken", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 각성을 직접 해보시겠습니까?", screen);
            Assert.Contains("TabController/Awaken/AwakenButton", screen.Substring(screen.LastIndexOf("scene MainScene")));
            Assert.Equal("Character", G.ActivePageNavigator.CurrentPageName);
        }

        [Fact]
        public void AddGroupStepAfterTheRegionBossPutsTheNewestCharacterInTheTeam()
        {
            // Two team dialog OKs, each followed by a show, then Button1 answers the message about
            // the added characters.
            var screen = RunStep(TutorialSequenceId.AddGroup, UserTutorial.AddGroup, "click ButtonOk\nwait 2\nshow\nclick ButtonOk\nwait 2\nshow\nclick Button1\nwait 3\n");

            Assert.Contains("TalkBox(Clone)/RightText: New friends have joined us.", screen);
            Assert.Contains("CharacterMessageDialog/WarningMessageLabel: 팀 배치가 완료되었습니다.", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 절친들이 추가되었습니다.", screen);
            Assert.Contains("NormalRegionDialog/TitleLabel: Whispering Woods", screen);
            // The newest item, the highest key in Items, is now a member of the primary team.
            Assert.Contains(G.Uc.Items.Keys.Max(), G.Uc.Teams[(byte)TeamType.Primary].Members);
        }

        [Fact]
        public void TranscendStepLeadsToTheCharacterPagesTranscendTab()
        {
            // Two questions in turn: the first leads to the Character page, the second to its
            // Transcend tab.
            var screen = RunStep(TutorialSequenceId.Transcend, UserTutorial.Transcend, "click Button1\nwait 3\nshow\nclick Button1\nwait 3\n");

            Assert.Contains("UiMessageBox/MessageLabel: 캐릭터 관리 메뉴로 이동하여 캐릭터 초월을 살펴볼까요?", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 초월을 직접 해보시겠습니까?", screen);
            Assert.Contains("Character/TabController/Transcend/MaxLevelLabel", screen);
            Assert.Equal("Character", G.ActivePageNavigator.CurrentPageName);
        }

        [Fact]
        public void SoulStoneStepLeadsToTheCharacterPagesSoulStoneTabWithItsGuide()
        {
            // Button1 leads to the Character page, where the guide's message about soul stones is
            // answered before the second question.
            var screen = RunStep(TutorialSequenceId.SoulStone, UserTutorial.SoulStone, "click Button1\nwait 3\nshow\nclick Message/Button\nwait 3\nshow\nclick Button1\nwait 3\n");

            Assert.Contains("Toolkit/Message/TextLabel: 이 곳에서 스테이지에서 획득한 [+tk]소환석[-]들을 확인할 수 있어요.", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 소환석 메뉴를 둘러 보시겠습니까?", screen);
            Assert.Contains("Character/TabController/SoulStone/CraftButton", screen);
            Assert.Equal("Character", G.ActivePageNavigator.CurrentPageName);
        }
    }
}
