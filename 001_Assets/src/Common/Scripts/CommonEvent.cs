/*
 * Declares event payload types: DayChangeEvent carries the change time, the user data, item, soul
 * stone, team, card, friend, mission and post events each carry one tracker of what changed, and
 * the chat, friend request, tutorial end and guild events have no fields.
 */
using System;
using GameCommon.Model;
using TrackableData;

public class DayChangeEvent
{
    public DateTime DayChangeTime;
}

public class UserDataChangeEvent
{
    public TrackablePocoTracker<IUserData> UserTracker;
}

public class UserItemChangeEvent
{
    public TrackableDictionaryTracker<int, UserItem> ItemsTracker;
}

public class UserSoulStoneChangeEvent
{
    public TrackableDictionaryTracker<int, UserSoulStone> SoulStonesTracker;
}

public class UserTeamChangeEvent
{
    /// <summary>
    /// Teams are keyed by byte, unlike the int keys of most other dictionary trackers.
    /// </summary>
    public TrackableDictionaryTracker<byte, UserTeam> TeamsTracker;
}

public class UserCardChangeEvent
{
    /// <summary>
    /// Cards map a byte key straight to a long value, not to a model object.
    /// </summary>
    public TrackableDictionaryTracker<byte, long> CardsTracker;
}

public class UserFriendChangeEvent
{
    public TrackableDictionaryTracker<int, UserFriend> FriendsTracker;
}

public class UserMissionChangeEvent
{
    public TrackableDictionaryTracker<int, UserMission> MissionsTracker;
}

public class UserPostChangeEvent
{
    public TrackableDictionaryTracker<int, UserPost> PostsTracker;
}

public class UserChatChangeEvent
{
}

public class FriendRequestChangeEvent
{
}

public class TutorialSequenceEnd
{
}

public class GuildContextChanged
{
}

public class GuildJoinRequestReceived
{
}

public class GuildUserJoinRequestReceived
{
}
