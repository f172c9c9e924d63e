using System;
using Core.Utility;
using GameCommon.Message;

namespace Data {
    // The comparers of the member list's Role and ContributionDailyMax criteria.
    public static partial class GuildMemberSort {
        // The guild leader first, then by name.
        public static int Compare_Role(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            var leaderUid = G.Guild != null && G.Guild.GuildDigestData != null ? G.Guild.GuildDigestData.LeaderUid : 0;
            if((x.Uid == leaderUid) != (y.Uid == leaderUid))
                return x.Uid == leaderUid ? -1 : 1;
            return Compare_UserName(x, y);
        }

        // The most contribution per day of membership first.
        public static int Compare_DailyContribution(GuildMemberDigest x, GuildMemberDigest y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            var result = GetDailyContribution(y).CompareTo(GetDailyContribution(x));
            if(result != 0)
                return result;
            return Compare_UserName(x, y);
        }

        public static double GetDailyContribution(GuildMemberDigest member) {
            var days = Math.Max(1, Math.Ceiling((Clock.ServiceNow - member.RegisterTime).TotalDays));
            return member.Contribution / days;
        }
    }

    public static partial class GuildSort {
        // Guilds that take members without approval first, then by level.
        public static int Compare_OpenStatus(GuildDigestData x, GuildDigestData y) {
            if(y == null)
                return -1;
            if(x == null)
                return 1;

            if(x.AutoApproval != y.AutoApproval)
                return x.AutoApproval ? -1 : 1;
            return Compare_LevelDescending(x, y);
        }
    }
}
