using System.Collections.Generic;
using System.Linq;
using GameCommon.Model;

namespace GameCommon.Data
{
    // Rewards for inviting social friends: InviteFriendReward per invited friend up to
    // MaxCountInviteForReward, and each RewardInfo once the user has CountCondition friends
    // (in order; the user's next one is FacebookFriendCountRewardIndex).
    public class FestivalInviteFriends : Festival
    {
        public class RewardInfo
        {
            public int CountCondition { get; set; }
            public Goods Reward { get; set; }
        }

        public RewardInfo[] InviteFriendsRewardInfos { get; set; }
        public Goods InviteFriendReward { get; set; }
        public int MaxCountInviteForReward { get; set; }
    }

    public class FestivalInviteFriendsContext
    {
        readonly Dictionary<string, FestivalInviteFriends> _festivals;

        public FestivalInviteFriendsContext(IEnumerable<FestivalInviteFriends> festivals = null)
        {
            _festivals = (festivals == null ? null : festivals.ToList()).GetCountryFestivalTable(f => f.InviteFriendsRewardInfos != null);
        }

        public FestivalInviteFriends GetFestival(TrackableUserContext uc)
        {
            var festival = _festivals[_festivals.GetCountryKey(uc)];
            return festival != null && festival.IsActiveNow ? festival : null;
        }
    }
}
