/*
 * Extension helpers that read the user context for UI code. They collect ids from teams and items,
 * build purchase result text for each shop product type, compute refill timers and a daily
 * discount rate, check inventory room, and filter friends by stage or region. Several of them read
 * the global `G.Uc` rather than the context they extend. All three friend filters follow the same
 * path. They skip NPC uids and friends with no cached digest, and `GetFriendListInRegion` and
 * `GetFriendListInRegionType` also skip friends whose main stage is not in the stage table. Each
 * then keeps the friends that match on stage, region or type.
 */
using System.Collections.Generic;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Core.Utility;

public static class UserExtensions
{
    /// <summary>
    /// Returns distinct nonzero member uids from all teams, in first-seen order; 0 is skipped.
    /// Teams {1,0,2} and {2,3} give [1,2,3]. `Contains` is a linear scan, so the cost grows with
    /// the square of the member count.
    /// </summary>
    public static List<int> GetTeamMemberIds(this TrackableUserContext uc)
    {
        List<int> result = new List<int>();

        foreach (KeyValuePair<byte, UserTeam> pair in uc.Teams)
        {
            foreach (int uid in pair.Value.Members)
            {
                if (uid == 0)
                    continue;

                if (result.Contains(uid))
                    continue;

                result.Add(uid);
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the keys of every item whose `IsProtected` flag is set, or an empty list if none
    /// are.
    /// </summary>
    public static List<int> GetProtectedItemIds(this TrackableUserContext uc)
    {
        List<int> ids = new List<int>();
        foreach (KeyValuePair<int, UserItem> pair in uc.Items)
        {
            if (pair.Value.IsProtected)
            {
                ids.Add(pair.Key);
            }
        }

        return ids;
    }

    public static GameCommon.Data.Character GetDescriptor(this UserItem item)
    {
        return GameCommon.Data.Character.Table[item.CharacterId];
    }

    /// <summary>
    /// Returns the same character table entry as `GetDescriptor`; it does not read `IsProtected`.
    /// </summary>
    public static GameCommon.Data.Character Protected(this UserItem item)
    {
        return Character.Table[item.CharacterId];
    }

    /// <summary>
    /// Builds the text for each product type; `changedAmount` feeds only the `BoardSizeUp` and
    /// `GoldCharge` texts.
    /// </summary>
    public static string GetBuyShopProductResultMessage(this TrackableUserContext uc, ShopProduct product, int changedAmount)
    {
        string resultMessage;

        switch (product.Type)
        {
            case ShopProductType.ActionPointRefill:
                resultMessage = Nls.Str("행동력이 회복되었습니다.");
                // The "before" value is the current stamina minus the maximum count, so with
                // stamina 130 and a max of 100 the text is "30 -> 130".
                resultMessage += string.Format("\n{0} -> {1}", uc.User.Stamina - uc.User.GetStaminaMaxCount(), uc.User.Stamina);
                break;
            case ShopProductType.BoardSizeUp:
                // The upper limit shown is the base size for the user's rank plus the largest
                // extra size for their VIP level.
                int adjustedInventorySize = GameRule.Data.GetInventoryBaseSize((int)uc.User.Rank) + GameRule.Data.GetInventoryExtraSizeMax(uc.User.VipLevel);
                resultMessage = Nls.Str("캐릭터가방의 크기가 증가되었습니다.");
                // The old size is derived from the current one: a size of 60 with `changedAmount`
                // 5 shows "55 -> 60".
                resultMessage += string.Format("\n{0} -> {1}\n\n", uc.User.GetInventorySize() - changedAmount, uc.User.GetInventorySize());
                resultMessage += Nls.Format("(최대 {0}까지 확장 가능합니다.)", adjustedInventorySize);
                break;
            case ShopProductType.GoldCharge:
                resultMessage = Nls.Str("골드가 충전되었습니다.");
                // The "#,#" format groups thousands (12000 becomes "12,000"), and an amount of 0
                // prints as an empty string.
                resultMessage += "\n" + Nls.Format("{0} 골드", changedAmount.ToString("#,#"));
                break;
            case ShopProductType.FriendWaitProductReset:
                resultMessage = Nls.Str("친구 대기시간이 초기화되었습니다.");
                break;
            case ShopProductType.NicknameChangeCard:
                resultMessage = Nls.Str("닉네임 변경권을 구매했습니다.");
                resultMessage += "\n" + Nls.Str("(우편함을 확인해 보세요.)");
                break;
            case ShopProductType.Package:
                Goods[] items = product.GetPackageItems(G.Uc);
                if (items != null && items.Length > 0)
                {
                    // Only the first package item is checked; if it is a character, that
                    // character's name replaces the product name.
                    if (items[0].Type == GoodsType.Char)
                    {
                        resultMessage = Nls.Format("{0} 구매 완료", Character.Table[items[0].Value].Name);
                        break;
                    }
                }

                resultMessage = Nls.Format("{0} 구매 완료", product.Name);
                break;
            default:
                resultMessage = Nls.Format("{0} 구매 완료", product.Name);
                break;
        }

        return resultMessage;
    }


    /// <summary>
    /// Ignores `uc` and `stage`: it returns 0 while the global user's rank is below 1, and
    /// otherwise the fixed reward product id.
    /// </summary>
    public static int GetStageBuyMoreProductId(this TrackableUserContext uc, Stage stage)
    {
        if (G.Uc.User.Rank < 1)
        {
            return 0;
        }

        return EidTable.ShopProduct.RewardAdditional;
    }

    public static System.TimeSpan GetStaminaRefillRemainingTime(this TrackableUserContext uc)
    {
        // If the refill time lies in the future, `elapsed` is negative and the remaining time
        // exceeds the full period.
        System.TimeSpan elapsed = Clock.ServiceNow - uc.User.StaminaRefillTime;
        System.TimeSpan remaining = GameRule.Data.StaminaRefillPeriod - elapsed;
        // Clamped at zero: with a 5-minute period, 2 minutes elapsed leaves 3, and 7 minutes
        // elapsed gives zero.
        if (remaining.TotalSeconds >= 0)
        {
            return remaining;
        }
        else
        {
            return System.TimeSpan.Zero;
        }
    }

    public static System.TimeSpan GetRaidStaminaRefillRemainingTime(this TrackableUserContext uc)
    {
        System.TimeSpan elapsed = Clock.ServiceNow - uc.User.RaidStaminaRefillTime;
        System.TimeSpan remaining = GameRule.Data.RaidStaminaRefillPeriod - elapsed;
        // Same clamp as the normal stamina timer, using the raid refill time and raid period.
        if (remaining.TotalSeconds >= 0)
        {
            return remaining;
        }
        else
        {
            return System.TimeSpan.Zero;
        }
    }

    public static float GetDailyFirstDiscountRate(this TrackableUserContext uc, ShopProduct product)
    {
        short alreadyBuy = uc.GetProductBuyCount(product);
        int freeCount = 0;
        freeCount = GameCommon.Data.FestivalManager.Instance.ShopProductContext.GetDailyFreeCount(G.Uc, product.Id);
        // The discount holds while the buy count is at or below the daily free count, so with a
        // free count of 0 the first purchase still gets it.
        if (alreadyBuy > freeCount)
        {
            return 0f;
        }

        int firstDiscountPrice = product.GetPrice(uc.User.VipLevel, true, false, 0);
        int defaultPrice = product.GetPrice(uc.User.VipLevel, false, false, 0);
        // Returns the discount as a fraction: a default price of 100 and a first price of 70 give
        // 0.3. Float division means a default price of 0 yields NaN or infinity rather than an
        // exception.
        return (float)(defaultPrice - firstDiscountPrice) / (float)defaultPrice;
    }

    public static bool CheckInventorySize(this TrackableUserContext uc)
    {
        // True when the item count is below the inventory size, when any tutorial sequence is
        // active, or when the rules do not let the user sell.
        return uc.Items.Count < uc.User.GetInventorySize() || G.MainContext.TutorialSequenceId != TutorialSequenceId.None || !GameRule.Data.CanUserSell(G.Uc.User);
    }

    public static List<UserDigestData> GetFriendListInStage(this TrackableUserContext uc, int stageId)
    {
        List<UserDigestData> result = new List<UserDigestData>();
        foreach (KeyValuePair<int, UserFriend> pair in uc.Friends)
        {
            if (Npc.IsNpcUid(pair.Key))
                continue;

            UserDigestData friendDigest = G.UserDigestCache.Get(pair.Key);

            if (null == friendDigest)
                continue;

            // Keeps only friends whose main stage id equals `stageId` exactly.
            if (friendDigest.MainStage != stageId)
                continue;

            result.Add(friendDigest);
        }

        return result;
    }

    public static List<UserDigestData> GetFriendListInRegion(this TrackableUserContext uc, int regionId)
    {
        List<UserDigestData> result = new List<UserDigestData>();

        foreach (KeyValuePair<int, UserFriend> pair in uc.Friends)
        {
            if (Npc.IsNpcUid(pair.Key))
                continue;

            UserDigestData friendDigest = G.UserDigestCache.Get(pair.Key);

            if (null == friendDigest)
                continue;

            Stage userStage = Stage.Table.TryGet(friendDigest.MainStage);
            if (null == userStage)
                continue;

            // A friend counts as being in the region when the parent region of their main stage
            // has that id.
            if (userStage.ParentRegion.Id != regionId)
                continue;

            result.Add(friendDigest);
        }

        return result;
    }

    public static List<UserDigestData> GetFriendListInRegionType(this TrackableUserContext uc, RegionType type)
    {
        List<UserDigestData> result = new List<UserDigestData>();

        foreach (KeyValuePair<int, UserFriend> pair in uc.Friends)
        {
            if (Npc.IsNpcUid(pair.Key))
                continue;

            UserDigestData friendDigest = G.UserDigestCache.Get(pair.Key);

            if (null == friendDigest)
                continue;

            Stage userStage = Stage.Table.TryGet(friendDigest.MainStage);
            if (null == userStage)
                continue;

            // Compares the stage's own `Type` with the requested region type.
            if (userStage.Type != type)
                continue;

            result.Add(friendDigest);
        }

        return result;
    }
}
