// The rules on the user's own record (sizes, caps, ruby maker) and the remaining user context helpers:
// the other half of UserExtensions.
using System;
using System.Collections.Generic;
using Core.Utility;
using GameCommon.Data;

namespace GameCommon.Model
{
    public static partial class UserExtensions
    {
        /// <summary>
        /// The spendable total counts both kinds of ruby: 100 cash plus 20 event gives 120.
        /// </summary>
        public static int GetRuby(this TrackableUserData user)
        {
            return user.RubyCash + user.RubyEvent;
        }

        // The user's level row, or null below level 1 or without a table.
        static UserLevel GetUserLevel(TrackableUserData user)
        {
            // The level goes through EidHelper.MakeUserLevelId before the lookup, so the table is
            // keyed by that id and not by the raw level number.
            return user.Level > 0 && UserLevel.Table != null ? UserLevel.Table.TryGet(EidHelper.MakeUserLevelId(user.Level)) : null;
        }

        public static int GetStaminaMaxCount(this TrackableUserData user)
        {
            var level = GetUserLevel(user);
            // With no level row the cap is the base count alone, so a user at level 0 still gets
            // StaminaBaseCount.
            return GameRule.Data.StaminaBaseCount + (level != null ? level.StaminaBonus : 0);
        }

        public static int GetRaidStaminaMaxCount(this TrackableUserData user)
        {
            return GameRule.Data.RaidStaminaBaseCount;
        }

        public static int GetInventorySize(this TrackableUserData user)
        {
            // The base size depends on rank, and InventoryExtraSize is added on top of it.
            return GameRule.Data.GetInventoryBaseSize(user.Rank) + user.InventoryExtraSize;
        }

        public static int GetGroupSize(this TrackableUserData user)
        {
            var level = GetUserLevel(user);
            // The total has three parts: the VIP-based base size, the user's extra size, and the
            // level bonus, which is 0 when there is no level row.
            return GameRule.Data.GetGroupBaseSize(user.VipLevel) + user.GroupExtraSize + (level != null ? level.GroupFriendCountBonus : 0);
        }

        public static int GetGroupPostBoxSize(this TrackableUserData user)
        {
            return GameRule.Data.GetGroupPostBoxBaseSize(user.VipLevel) + user.GroupPostBoxExtraSize;
        }

        public static int GetTeamMaxCount(this TrackableUserData user)
        {
            return GameRule.Data.GetTeamBaseCount(user.Rank);
        }

        // The ruby maker makes RubyMakerCount rubies every RubyMakerInterval since the last take, up to RubyMakerMaxCount.
        public static int GetRubyMakeCount(this TrackableUserData user)
        {
            var interval = GameRule.Data.RubyMakerInterval;
            // This guards the division below, where a zero interval would throw. A negative
            // interval also yields nothing.
            if (interval <= TimeSpan.Zero)
                return 0;
            // Only whole intervals count, because integer division drops the partial one. For
            // example, with a 1h interval and 2.5h elapsed, times is 2.
            long times = (Clock.ServiceNow - user.LastRubyMadeTime).Ticks / interval.Ticks;
            // A last take time later than now gives a negative count, and that also yields 0.
            if (times <= 0)
                return 0;
            // For example, times 2, RubyMakerCount 5 and a max of 8 give min(10, 8) = 8. The
            // product is a long, and capping it at the int max brings it into int range before the
            // cast.
            return (int)Math.Min(times * GameRule.Data.RubyMakerCount, GameRule.Data.RubyMakerMaxCount);
        }

        // The ruby subscription product the user holds at the given time, or null.
        public static ShopProduct GetRubySubscription(this TrackableUserContext uc, DateTime time)
        {
            // The first match in the table's enumeration order is returned. If several
            // subscriptions are active at once, that order decides which one comes back.
            foreach (var product in ShopProduct.Table.Values)
            {
                UserPurchase purchase;
                // Only subscription products with a positive purchase id, and a purchase record
                // for that id, are considered.
                if (product.Type != ShopProductType.RubySubscription || product.PurchaseId <= 0 ||
                    !uc.Purchases.TryGetValue(product.PurchaseId, out purchase))
                    continue;
                // Days are counted between calendar dates, ignoring time of day. With 30 service
                // days, a purchase on the 1st and a check on the 30th gives 29, which is active. A
                // check on the 31st gives 30, which has run out.
                var days = (time.Date - purchase.PurchaseTime.Date).TotalDays;
                // The days >= 0 test skips purchases dated after the given time.
                if (days >= 0 && days < product.PurchaseServiceDays)
                    return product;
            }
            return null;
        }

        public static KeyValuePair<int, UserSoulStone> GainSoulStone(this TrackableUserContext uc, int soulStoneId)
        {
            // This is shorthand for gaining a single stone through the overload that takes a
            // count.
            return uc.GainSoulStone(soulStoneId, 1);
        }
    }
}
