/*
 * Holds one guild's id, digest, member list and join requests, and finds a member by uid.
 */
using System.Collections.Generic;
using System.Linq;
using GameCommon.Message;

public class GuildContext
{
    public int GuildId;
    public GuildDigestData GuildDigestData;
    public List<GuildMemberDigest> GuildMembers;

    public List<GuildJoinRequest> JoinRequests;
    public List<GuildUserJoinRequest> UserJoinRequests;

    public GuildMemberDigest GetGuildMember(int uid)
    {
        // Returns null when the list is unset or no uid matches.
        if (null == GuildMembers)
            return null;

        return GuildMembers.FirstOrDefault(gm => gm.Uid == uid);
    }
}
