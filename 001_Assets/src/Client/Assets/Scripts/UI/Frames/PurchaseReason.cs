using GameCommon.Data;

// The shop products PurchaseInductionDialog offers for a reason: skipping the friends' coplay cool time.
public static class PurchaseReason
{
    public const int CoplaySkip = EidTable.ShopProduct.ResetFriendsCoolTime;
}
