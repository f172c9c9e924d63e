// What LoadingScreenManager shows: the patch screen (cartoon images) or the game-loading screen (tips for the
// user's rank and the stage ahead).
public enum LoadingScreenType
{
    None,
    Patch,
    Game,
}

public enum LoadingTipType
{
    Text,
    Image,
    Character,
}

// Which image tip the game loading prefers: the party lacks leader-skill targets of its own or of its friend.
public enum LodingTipImageType
{
    None,
    LeaderSkill,
    FriendLeaderSkill,
}

public class LoadingScreenArgument
{
    public LoadingScreenType Type;
    public short Rank;
    public int StageId;
    public int CounterMax;
    public LodingTipImageType ImageType;
}
