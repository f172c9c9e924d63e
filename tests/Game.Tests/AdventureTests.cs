using Xunit;

namespace Game.Tests
{
    // The world map's regions open their stage lists; a locked stage and a locked region are refused.
    // The challenge selector's entries open their pages.
    // A question box's X answers as its negative button.
    public class AdventureTests
    {
        const string ToSkyFortress = "click AdventureButton\nwait 2\nclick RegionButton#8\nwait 2\n";

        [Theory]
        [InlineData(8, "NormalRegionDialog/TitleLabel: Sky Fortress", "Slots/SlotTemplate(Clone)/NameLabel: Boss Lair")]
        [InlineData(12, "SpecialRegionDialog/Menus/SelectRegionButton(Clone)/NameLabel: Gold Cave", "Slots/SlotTemplate(Clone)/NameLabel: Gold Cave 1")]
        public void RegionOpensItsStageList(int region, string title, string stage)
        {
            var screen = StartTests.Play("MainScene", "click AdventureButton\nwait 2\nclick RegionButton#" + region + "\nwait 2\n");

            Assert.Contains(title, screen);
            Assert.Contains(stage, screen);
        }

        [Fact]
        public void LockedStageAndRegionAreRefused()
        {
            // Sky Fortress' last stage is past the offline user's MaxStage 200701: its start button stays shut.
            var screen = StartTests.Play("MainScene", ToSkyFortress + "click SlotTemplate(Clone)/StartButton#8\nwait 2\n");
            Assert.Equal("Adventure_World", G.ActivePageNavigator.CurrentPageName);
            Assert.Contains("NormalRegionDialog/TitleLabel: Sky Fortress", screen);

            screen = StartTests.Play("MainScene", "click AdventureButton\nwait 2\nclick RegionButton#9\nwait 2\n");
            Assert.Contains("UiMessageBox/MessageLabel: 잠겨 있는 지역입니다.", screen);
        }

        [Fact]
        public void QuestionBoxClosedByItsXAnswersNo()
        {
            // The party page's start with no friend asks first; its X leaves the party page as No does.
            var screen = StartTests.Play("MainScene", "click AdventureButton\nwait 2\nclick RegionButton#2\nwait 2\nclick SlotTemplate(Clone)/StartButton\nwait 3\n"
                + "click StartButton\nwait 2\nclick UiMessageBox/DialogCloseButton\nwait 2\n");

            Assert.Equal("Adventure_Team", G.ActivePageNavigator.CurrentPageName);
            Assert.DoesNotContain("UiMessageBox", screen);
        }

        [Theory]
        [InlineData(1, "FriendRaid_List", "FriendRaid_List/TabController/Participated/Pane/Description: ")]
        [InlineData(2, "Adventure_Horde", "StagesRoot/StageButtonTemplate(Clone)/StageName: Horde 1")]
        [InlineData(3, "Adventure_Endless", "WeeklyRewardInfoTemplate(Clone)/Ranking: 2-3")]
        public void ChallengeEntryOpensItsPage(int entry, string page, string shown)
        {
            var screen = StartTests.Play("MainScene", "click ChallengingRegionButton\nwait 2\nclick Buttons/ButtonTemplate(Clone)#" + entry + "\nwait 3\n");

            Assert.Equal(page, G.ActivePageNavigator.CurrentPageName);
            Assert.Contains(shown, screen);
            Assert.DoesNotContain("SelectChallengingRegionDialog/Buttons", screen);
        }
    }
}
