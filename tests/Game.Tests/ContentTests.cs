using System;
using System.Linq;
using GameCommon.Model;
using Xunit;

namespace Game.Tests
{
    // The contents as a user runs them, by clicks from MainScene (offline) or after a guest login to the game-server
    // stand-in: tanks, the hall of fame, event dungeons, horde, endless league, friend raid.
    public class ContentTests : IDisposable
    {
        const string Tanks = "click TankButton\nwait 2\n";
        const string BuyBulwark = "click TabButtonTemplate(Clone)#2\nwait 1\nclick InfoPanel_Button\nwait 1\nclick ButtonConfirm\nwait 2\n";

        const string ToEventRegion = "click AdventureButton\nwait 2\nclick RegionButton#10\nwait 2\n";

        // Started (without a friend where asked); Legendary Flame Pyra's skill clears the wave.
        const string StartAndWin = "click StartButton\nwait 1\nclick Button1\nwait 3\nclick UI Root/GameScene/TopLeftAnchor/SkillButtonAnchor0/SkillButtonTemplate(Clone)\nwait 10\n";

        readonly GameServer.Server _server = StartTests.StartServer();

        public void Dispose()
        {
            // The league placement is shown once a week to a uid; each test's new guest has the same.
            UnityEngine.PlayerPrefs.DeleteKey("EndlessLeaguePlacedWeek_" + G.Uid);
            UnityEngine.PlayerPrefs.DeleteKey("EndlessGuildLeaguePlacedWeek_" + G.Uid);
            StartTests.FreshStart();
            _server.Stop();
        }

        [Fact]
        public void OfflineTankIsFreeFromItsLevelAndItsRaiseWantsMedals()
        {
            var screen = StartTests.Play("MainScene", Tanks + BuyBulwark + "click InfoPanel_Button\nwait 1\n");

            Assert.True(G.Uc.Tanks.ContainsKey(180002));
            Assert.Contains("TankPage/Accessor/InfoPanel_Button_ButtonLabel: 강화", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 메달이 부족합니다.", screen);
        }

        [Fact]
        public void TankBoughtAndRaisedForMedalsOrRefused()
        {
            _server.NewUserSetup = uc => uc.User.Medal = 3600;
            _server.NewUserSetup += uc => uc.User.MaxStage = 200701;
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + Tanks + "click TabButtonTemplate(Clone)#3\nwait 1\n"
                + "click InfoPanel_Button\nwait 1\nshow\nclick Button2\n" + BuyBulwark + "show\nclick Button1\n"
                + "click TabButtonTemplate(Clone)#1\nwait 1\nclick InfoPanel_Button\nwait 1\nclick ButtonConfirm\nwait 2\n");

            Assert.Contains("UiMessageBox/MessageLabel: 메달이 부족합니다.", screen);
            Assert.Contains("UiMessageBox/MessageLabel: Bulwark 구매에 성공하였습니다.", screen);
            Assert.Contains("TankRaiseResultDialog/Accessor/CaptionLabel: 강화 성공", screen);
            Assert.Equal(100, G.Uc.User.Medal);
            Assert.Equal(1, G.Uc.Tanks[180001].Level);
        }

        // The event's best scorer and a guild the user made (Alpha) are listed too.
        [Fact]
        public void HallOfFameShowsTheHordeDaysAndWeeksTheEventsBestAndTheGuilds()
        {
            _server.NewUserSetup = uc => uc.User.MaxStage = 200701;
            _server.NewUserSetup += uc => (uc.User.Gold, uc.RegionMaxScores[208200]) = (70000, 5000);
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click CommunityButton\nwait 1\nclick GuildButton\nwait 2\nclick CreateButton\nwait 1\n"
                + "type CreateDialog/NameInput Alpha\nclick ButtonOk\nclick Button1\nwait 3\nclick NavBar_BackButton\nwait 2\n"
                + "click HallOfFameButton\nwait 2\nclick EventTabButton\nwait 2\nshow\nclick GuildTabButton\nwait 2\nshow\nclick HordeDailyTabButton\nwait 1\n"
                + "show\nclick HordeWeeklyTabButton\nwait 1\n");

            // The horde tabs come first; the daily one has a category for each of GameRule's 7 days, the weekly one for 4 weeks.
            Assert.Equal(7, screen.Split('\n').Count(l => l.Contains("HordeDaily/Slots/CategoryTemplate(Clone)/Title: ") && l.EndsWith(" 속성")));
            Assert.Contains("HallOfFameTabController/HordeWeekly/Slots/CategoryTemplate(Clone)/Title: 지난 주", screen);
            Assert.Contains("HallOfFameTabController/HordeWeekly/Slots/CategoryTemplate(Clone)/Title: 4주 전", screen);
            Assert.Contains("Event/Slots/CategoryTemplate(Clone)/Title: [FF6140]Flame Rosa 강림!", screen);
            Assert.Contains("Event/Slots/SlotTemplate(Clone)/Name: " + G.Uc.User.Name, screen);
            Assert.Contains("Event/Slots/SlotTemplate(Clone)/Score: 5000", screen);
            Assert.Contains("Guild/Slots/SlotTemplate(Clone)/Guild_Name: Alpha", screen);
        }

        [Fact]
        public void HordePageShowsItsStagesAndRankingsAndRefusesWhenNoPlayIsLeft()
        {
            _server.NewUserSetup = uc => uc.User.MaxStage = 200701;
            _server.NewUserSetup += uc => uc.RegionPlayCounts.Add(GameCommon.Data.EidTable.Region.Horde, 5);
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + Challenge(2) + "click WeeklyTabButton\nwait 1\nclick AllTabButton\nwait 1\nclick StartButton\nwait 1\n");

            Assert.Contains("StagesRoot/StageButtonTemplate(Clone)/StageName: Horde 1 도전", screen);
            Assert.Contains("Adventure_Horde/MyRankLabel: [3C3A39]내 주간 순위:[-] -", screen);
            Assert.Contains("Adventure_Horde/PlayCountLabel: 0", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 남은 도전 횟수가 없습니다.\n도전 횟수는 매일 밤 12시에 초기화됩니다.", screen);
        }

        [Fact]
        public void EndlessLeagueShowsItsPlacementAndDivision()
        {
            _server.NewUserSetup = uc => uc.User.MaxStage = 200708;
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + Challenge(3) + "show\nclick DialogCloseButton\nwait 1\nclick LeagueCondition\nwait 1\n");

            Assert.Contains("LeaguePlacementDialog/A/LeaguePlacementLabel: Newbie에 배치되었습니다", screen);
            Assert.Contains("IndividualDivision/EndlessLeagueConditionDialog/DialogCloseButton", screen);
            Assert.Contains("IndividualDivision/MyRecord_Record: 0m", screen);
            // The guild division wants a guild.
            Assert.Contains("GroupUnlockToolTip/Label: 길드에 소속되어 있어야 참여 가능합니다.", screen);
        }

        // A guild's member (Alpha, made by the user) who has run sees the guild division: the first guild league's placement
        // with no last week's record, then the guilds held and its guild's record, the run's distance.
        [Fact]
        public void EndlessGuildDivisionPlacesTheGuildAndListsTheGuilds()
        {
            _server.NewUserSetup = uc => (uc.User.MaxStage, uc.User.Gold) = (200708, 70000);
            _server.NewUserSetup += uc => Lead(uc, 11, uc.GainItem(10006423, 70).Key);
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + "click CommunityButton\nwait 1\nclick GuildButton\nwait 2\nclick CreateButton\nwait 1\n"
                + "type CreateDialog/NameInput Alpha\nclick ButtonOk\nclick Button1\nwait 3\nclick NavBar_BackButton\nwait 2\n" + Challenge(3)
                + "click DialogCloseButton\nwait 1\nclick StartButton\nwait 2\nclick StartButton\nwait 1\nclick Button1\nwait 40\nclick DialogCloseButton\nwait 5\nclick ReturnButtons_OkButton\nwait 6\n"
                + "click GuildDivisionTabButton\nwait 3\nshow\nclick GuildLeaguePlacementDialog/DialogCloseButton\nwait 2\n");

            Assert.Contains("GuildLeaguePlacementDialog/A/GuildNameLabel: Alpha 길드는", screen);
            Assert.Contains("GuildLeaguePlacementDialog/A/LeagueDetailLabel: 길드전 기록을 높여 상위리그에 도전해보세요!", screen);
            Assert.Contains("GuildLeaguePlacementDialog/A/NoGuildRecordLabel: 없음", screen);
            Assert.Contains("GuildDivision/EndlessGuildRankingList/Slots/SlotTemplate(Clone)/NameLabel: Alpha", screen);
            Assert.Contains("GuildDivision/GuildRewardPane_GuildCountInGroup: 총 길드 1개", screen);
            Assert.Contains("GuildDivision/GuildRecord_Record: " + G.Uc.User.EndlessMaxDistance + "m", screen);
        }

        [Fact]
        public void FriendRaidEntranceShowsTheRaidItsRewardsAndRefusesWithoutRaidStamina()
        {
            var screen = StartTests.Play("MainScene", Challenge(1) + "click UnparticipatedTabButton\nwait 1\nclick EnterButton\nwait 3\nclick ClearReward\nwait 1\n");

            Assert.Contains("FriendRaid_Entrance/FriendRaidInfo/HpBar_Label: 2000/5000(40%)", screen);
            Assert.Contains("FriendRaid_Entrance/Slots/SlotTemplate(Clone)/NameLabel: UserA", screen);
            Assert.Contains("FriendRaidRewardDialog/Accessor/ParticipantReward/ValueLabel: 500", screen);
            // A user whose raid stamina is spent.
            G.Uc.User.RaidStamina = 0;
            screen = StartTests.Play(null, "click DialogCloseButton\nwait 1\nclick EnterButton\nwait 1\n");
            Assert.Contains("UiMessageBox/MessageLabel: 레이드 행동력이 부족합니다.", screen);
        }

        // Offline no festival opens an event region (the festivals come from the server); with the server Festival.json's does.
        [Fact]
        public void EventRegionShowsItsStagesRankingsAndRewards()
        {
            Assert.Contains("UiMessageBox/MessageLabel: 열려 있는 강림 던전이 없습니다.", StartTests.Play("MainScene", ToEventRegion));
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + ToEventRegion + "show\nclick RewardInfoButton\nwait 1\n");

            Assert.Contains("EventRegionDialog/Menus/SelectRegionButton(Clone)/NameLabel: Flame Rosa 강림!", screen);
            Assert.Contains("EventRegionDialog/RegionScrollView/Slots/SlotTemplate(Clone)/NameLabel: Rosa Descent 1", screen);
            // An event win is no normal stage's progress.
            Assert.Equal(0, G.Uc.User.MaxStage);
            Assert.Contains("EventRegionDialog/MyRankLabel: -", screen);
            Assert.Contains("EventRewardInfoDialog/Rewards/RewardSlotTemplate(Clone)/Title: 2-10위", screen);
        }

        // A won event stage's score, its result and best record reward, and back to the event region.
        [Fact]
        public void EventBattleWonShowsItsScoreAndReturnsToTheRegion()
        {
            _server.NewUserSetup = Pyra;
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + ToEventRegion + "click SlotTemplate(Clone)/StartButton\nwait 2\n" + StartAndWin
                + "click RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 3\nshow\nclick DialogCloseButton\nwait 5\nshow\nclick DialogCloseButton\nwait 3\nclick ReturnButtons_OkButton\nwait 5\n");

            Assert.Contains("GameEventResultDialog/ScoreLabel: 989", screen);
            Assert.Contains("UI Root/ResultScene/Accessor/Stage_NameLabel: Rosa Descent 1", screen);
            // The first best score passes GameRule's first score reward.
            Assert.Contains("BestRecordRewardDialog/RecordSlot/RecordLabel(Clone): 500점", screen);
            Assert.Equal("MainScene", UnityEngine.Application.loadedLevelName);
            Assert.Contains("EventRegionDialog/RegionScrollView/Slots/SlotTemplate(Clone)/NameLabel: Rosa Descent 1", screen);
            // The region's rankings list the user's best score.
            Assert.Contains("EventRegionDialog/TabController/Top/Slots/SlotTemplate(Clone)/ScoreLabel: 989", screen);
            Assert.Contains("EventRegionDialog/MyRankLabel: 내 기록: 1위 (상위 100%)", screen);
        }

        // The best score kept by the server (the rankings' MyScore) stays the best after a lower score: no new record.
        [Fact]
        public void EventBattleBelowTheBestKeepsTheBest()
        {
            _server.NewUserSetup = Pyra;
            _server.NewUserSetup += uc => uc.RegionMaxScores[208200] = 5000;
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + ToEventRegion + "click SlotTemplate(Clone)/StartButton\nwait 2\n" + StartAndWin
                + "click RewardBoxTemplate(Clone)\nwait 2\nclick DoneButton\nwait 3\n");

            Assert.Contains("GameEventResultDialog/ScoreLabel: 989", screen);
            Assert.Contains("GameEventResultDialog/MaxScoreLabel: 5000", screen);
            Assert.Equal(5000, G.MainContext.RegionMaxScores[208200]);
        }

        // A horde start counts a play of the day; the starter gunner clears its ten waves: their rewards and the clear reward,
        // and its score ranks the user on the page.
        [Fact]
        public void HordeClearedShowsItsWaveRewardsAndItsClearReward()
        {
            _server.NewUserSetup = uc => Lead(uc, 1, uc.GainItem(10000321, 1).Key);
            _server.NewUserSetup += uc => uc.User.MaxStage = 200701;
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + Challenge(2) + "click StartButton\nwait 2\nclick StartButton\nwait 55\n"
                + "show\nclick DialogCloseButton\nwait 1\nclick DialogCloseButton\nwait 5\nshow\nclick DialogCloseButton\nwait 3\nclick ReturnButtons_OkButton\nwait 5\n");

            Assert.Contains("GameHordeResultDialog/WaveLabel: 10/10", screen);
            Assert.Contains("GameHordeResultDialog/Reward1/CountLabel: 100", screen);
            Assert.Contains("GameHordeClearRewardDialog/Description1: 축하 선물로 루비 1개가 지급되었습니다.", screen);
            Assert.Equal((1000 + 100, 30 + 1, 1), (G.Uc.User.Gold, G.Uc.User.GetRuby(), G.Uc.GetRegionPlayCount(GameCommon.Data.EidTable.Region.Horde)));
            Assert.Contains("Adventure_Horde/PlayCountLabel: 4", screen);
            // The battle had the day's element the page shows; the first clear opens Horde 2.
            Assert.Equal(G.GetHordeDailyElement(), (GameCommon.Data.CharacterElement)(2 + G.GameContext.DailyElementIndex));
            Assert.Equal(GameCommon.Data.EidTable.Stage.FirstHordeStage, G.Uc.User.HordeMaxStage);
            var page = screen.Substring(screen.LastIndexOf("scene MainScene"));
            // The play's score ranks the user first of the day, in its friends' list too.
            var score = GameCommon.Data.GameRule.Data.CalcHordePlayScore(GameCommon.Data.EidTable.Stage.FirstHordeStage, G.GameContext.WaveProgress, G.GameContext.WavePlayTimes);
            Assert.Contains("GameHordeResultDialog/ScoreLabel: " + score, screen);
            Assert.Contains("Adventure_Horde/MyRankLabel: [3C3A39]내 전체 순위:[-] [3C3A39]1위[-]", page);
            Assert.Contains("InnerTabController/Friend/Slots/SlotTemplate(Clone)/ScoreLabel: " + score, page);
            Assert.Contains("StageName: Horde 1 도전\nUI Root/MainScene/Pages/Adventure_Horde/Adventure_Horde/StagesRoot/StageButtonTemplate(Clone)/RecommendPowerLabel: 권장 공격력 450\n"
                + "UI Root/MainScene/Pages/Adventure_Horde/Adventure_Horde/StagesRoot/StageButtonTemplate(Clone)/RewardCount: 110", page);
            Assert.Contains("StageName: Horde 2 도전\nUI Root/MainScene/Pages/Adventure_Horde/Adventure_Horde/StagesRoot/StageButtonTemplate(Clone)/RecommendPowerLabel: 권장 공격력 600\n"
                + "UI Root/MainScene/Pages/Adventure_Horde/Adventure_Horde/StagesRoot/StageButtonTemplate(Clone)/RewardCount: 2", page);
        }

        // The endless league's start opens its party page on the first endless team, whose missing leader refuses it.
        [Fact]
        public void EndlessStartWantsALeaderInItsTeam()
        {
            _server.NewUserSetup = uc => uc.User.MaxStage = 200708;
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + Challenge(3) + "click DialogCloseButton\nwait 1\nclick StartButton\nwait 2\nclick StartButton\nwait 1\n");

            Assert.Contains("Adventure_Team/StartButtonLabel: 도전시작", screen);
            Assert.Contains("Adventure_Team/WinRateLabel: ?", screen);
            Assert.Contains("UiMessageBox/MessageLabel: 리더가 있어야 합니다!", screen);
        }

        // A user past 7-8 whose endless teams are led: Pyra, a gunner, the main character.
        static void EndlessTeamsLed(TrackableUserContext uc)
        {
            uc.User.MaxStage = 200708;
            Lead(uc, 11, uc.GainItem(10006423, 70).Key);
            Lead(uc, 12, uc.GainItem(10000321, 1).Key);
            Lead(uc, 13, uc.User.MainItemId);
        }

        // The endless battle: Pyra's team can't shoot; EndlessTagButton brings the second team, a gunner, who kills the waves,
        // so the distance grows; the result shows it as the best, and the league's page the play in the user's group.
        [Fact]
        public void EndlessTagBringsAGunnerWhoseWavesMakeTheDistance()
        {
            _server.NewUserSetup = EndlessTeamsLed;
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + Challenge(3) + "click DialogCloseButton\nwait 1\nclick StartButton\nwait 2\nclick StartButton\nwait 4\n"
                + "click TagButtonTemplate(Clone)/Button#2\nwait 60\nshow\nclick DialogCloseButton\nwait 5\nclick ReturnButtons_OkButton\nwait 6\n");

            // Four waves of 100 m run and some of the fifth.
            var distance = G.Uc.User.EndlessMaxDistance;
            Assert.InRange(distance, 401, 499);
            Assert.Contains("SkillButtonTemplate(Clone)/Name: Bullet Storm", screen);
            Assert.Contains("GameEndlessResultDialog/WaveLabel: " + distance + " m", screen);
            Assert.Contains("GameEndlessResultDialog/MaxWaveLabel: " + distance + "  m", screen);
            // Back on the league's page: the play counted, the user alone and first in its group.
            var page = screen.Substring(screen.LastIndexOf("scene MainScene"));
            Assert.Contains("IndividualDivision/RewardPane_DailyRewardFrame_PlayCount: 참여횟수: 1", page);
            Assert.Contains("IndividualDivision/RewardPane_DailyRewardFrame_AccumDistance: 현재 누적 거리: " + distance + "m", page);
            Assert.Contains("IndividualDivision/RewardPane_LeagueTitle_Label: Newbie 1조", page);
            Assert.Contains("IndividualDivision/RewardPane_UserCountInGroup: 총 인원 1명", page);
            Assert.Contains("IndividualDivision/TitleFrame_MyRankLabel: [3C3A39]1위[-]", page);
            // The next start gets the group's bests: the battle tells the distance left to the user's own.
            screen = StartTests.Play(null, "click StartButton\nwait 2\nclick StartButton\nwait 4\nclick TagButtonTemplate(Clone)/Button#2\nwait 20\n");
            Assert.Contains("EndlessDistanceNotice/Accessor/Labels_NameLabel: 내 최고 기록까지", screen);
        }

        // Four endless runs of a day (about 400 m each): the third's passes GameRule's first accumulated distance (1,000 m),
        // whose daily reward, 1,000 gold, it gives; the fourth gives it no more.
        [Fact]
        public void EndlessRunsOfADayGiveItsFirstDailyRewardOnceTheirDistancePassesIt()
        {
            _server.NewUserSetup = EndlessTeamsLed;
            const string Run = "click StartButton\nwait 2\nclick StartButton\nwait 4\nclick TagButtonTemplate(Clone)/Button#2\nwait 60\nshow\n"
                + "click BestRecordRewardDialog/DialogCloseButton\nclick DialogCloseButton\nwait 5\nclick ReturnButtons_OkButton\nwait 6\n";
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + Challenge(3) + "click DialogCloseButton\nwait 1\n" + Run + Run + Run + Run);

            Assert.Single(screen.Split('\n'), l => l.EndsWith("BestRecordRewardDialog/Title: 일일 누적 기록 보상"));
            Assert.Contains("BestRecordRewardDialog/ProductRoot/ProductSlot(Clone)(Clone)/CountLabel: 1,000", screen);
            Assert.Equal(2000, G.Uc.User.Gold);
            Assert.Contains("TopBar/StatBar_Gold_Label: 2,000", screen.Substring(screen.LastIndexOf("scene MainScene")));
        }

        // Only the first endless team has a leader: the warning's yes runs the battle; its result goes on to ResultScene
        // with the user's level before the game.
        [Fact]
        public void EndlessWithTeamsWithoutLeaderRunsAfterTheWarningAndShowsItsResult()
        {
            _server.NewUserSetup = uc => uc.User.MaxStage = 200708;
            _server.NewUserSetup += uc => Lead(uc, 11, uc.GainItem(10006423, 70).Key);
            var screen = StartTests.Play("LoginScene", StartTests.ToMainScene + Challenge(3) + "click DialogCloseButton\nwait 1\nclick StartButton\nwait 2\nclick StartButton\nwait 1\nshow\n"
                + "click Button1\nwait 40\nshow\nclick DialogCloseButton\nwait 5\n");

            Assert.Contains("UiMessageBox/MessageLabel: 2, 3번 팀에 리더가 배치되어 있지 않아 태그 팀으로 활용할 수 없습니다.", screen);
            Assert.Contains("GameEndlessResultDialog/WaveLabel: " + G.Uc.User.EndlessMaxDistance + " m", screen);
            var result = screen.Substring(screen.LastIndexOf("scene ResultScene"));
            Assert.Contains("UI Root/ResultScene/Accessor/UserLevelLabel: Lv.1", result);
            Assert.Contains("ReturnButtons/ReturnButtons_OkButton [button]", result);
        }

        static void Pyra(TrackableUserContext uc)
        {
            Lead(uc, 1, uc.GainItem(10006423, 70).Key);
        }

        static void Lead(TrackableUserContext uc, byte teamId, int itemId)
        {
            uc.Teams[teamId] = new UserTeam("", new[] { itemId, 0, 0, 0 });
        }

        static string Challenge(int entry)
        {
            return "click ChallengingRegionButton\nwait 2\nclick Buttons/ButtonTemplate(Clone)#" + entry + "\nwait 3\n";
        }
    }
}
