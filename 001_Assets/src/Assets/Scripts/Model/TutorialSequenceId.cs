namespace GameCommon.Data
{
    // The tutorial sequence the client runs now; TutorialSequenceManager picks it from the user's UserTutorial flags and
    // max stage. None (also spelled Invalid) means no tutorial is running.
    public enum TutorialSequenceId
    {
        None = 0,
        Invalid = None,
        IntroGame,
        Start,
        Team,
        Evolve,
        RubyGacha,
        RegionBoss,
        AddGroup,
        Guild,
        RaiseAndSell,
        Tank,
        SpecialStage,
        FriendRaid,
        Transcend,
        SoulStone,
        Horde,
        Awaken,
        SuperiorStage,
        Endless,
        EventStage,
        AutoPlay,
        Stage,
    }
}
