using System.Collections.Generic;

namespace GameCommon.Data
{
    // GameRule's friend reward row: for a sender up to SenderRankMax and a friend up to FriendRankMax,
    // the reward bags to pick from and the sender's bonus (1-based index into the bonus list, 0: none).
    public class FriendRewardInfo
    {
        public int SenderRankMax;
        public int FriendRankMax;
        public List<int> RewardBagIds;
        public int SenderBonusIndex;
    }

    public class FriendRewardSenderBonusInfo
    {
        public FriendRewardSenderBonusType Type;
        public float Value;
    }
}
