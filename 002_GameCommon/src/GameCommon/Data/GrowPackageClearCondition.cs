using System;

namespace GameCommon.Data
{
    // Bits of TrackableUserData.GrowPackageRewardProgress: bit 0 is the purchase, bit n + 1 the n-th level reward.
    [Flags]
    public enum GrowPackageClearCondition : short
    {
        None = 0,
        Purchased = 1,
    }
}
