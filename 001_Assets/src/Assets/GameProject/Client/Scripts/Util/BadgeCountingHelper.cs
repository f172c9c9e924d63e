/*
 * Computes the badge numbers for menu sections from the client state in G and G.Uc and from
 * template tables. Each call recounts from current state, with no caching, and returns 0 when
 * there is nothing to mark.
 */
using System.Linq;
using GameCommon;
using GameCommon.Data;
using GameCommon.Model;
using TemplateTable;

public static class BadgeCountingHelper
{
    #region Count Methods

    public static int GetPlazaBadgeCount()
    {
        // Only posts whose sender is currently a friend are counted; with no posts the result is
        // 0.
        return G.Uc.Posts.Any() ? G.Uc.Posts.Values.Count(r => G.Uc.GetFriend(r.SenderUid) != null) : 0;
    }

    public static int GetCharacterBadgeCount()
    {
        return G.Uc.Items.Count(i => G.IsUserItemNew(i.Key)) + G.Uc.GetSoulStoneCraftableCount();
    }

    public static int GetFriendBadgeCount()
    {
        return G.FriendRequest.ReceivedRequests != null ? G.FriendRequest.ReceivedRequests.Count : 0;
    }

    public static int GetGuildBadgeCount()
    {
        if (G.Guild.GuildId == 0)
            return 0;

        var count = G.Uc.GetRemainingGuildFreeContributionCount();

        // A guild leader also sees pending join requests, added to the number of free
        // contributions left.
        return G.Guild.GuildDigestData.LeaderUid == G.Uid ? count + G.Guild.JoinRequests.Count : count;
    }

    public static int GetTankBadgeCount()
    {
        // Counts enabled tanks that the user's level unlocks for free but that the user does not
        // yet own.
        return Tank.Table.Values.Count(p => p.Enable && p.FreeRequiredUserLevel <= G.Uc.User.Level && !G.Uc.Tanks.ContainsKey(p.Id));
    }

    public static int GetGachaBadgeCount()
    {
        return G.Uc.GetRemainingFameGachaCount() + G.Uc.GetRemainingRubyGachaCount();
    }

    public static int GetMissionBadgeCount()
    {
        return G.Uc.Missions.Count(i => i.Value.State == MissionState.Completed);
    }

    public static int GetMissionBadgeCount(MissionPeriodType periodType)
    {
        // The period of each mission is looked up in Mission.Table by its id before the completed
        // state is checked.
        return G.Uc.Missions.Count(i => Mission.Table[i.Key].Period == periodType && i.Value.State == MissionState.Completed);
    }

    #endregion
}
