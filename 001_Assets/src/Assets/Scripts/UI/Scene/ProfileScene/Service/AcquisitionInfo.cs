/*
 * Extension methods on Character report whether, and through which source, a character can be
 * obtained: gacha weights, the festival jackpot box for the registered country, medal and coin
 * shop products, evolution, reward stages, and horde and endless reward tables. Both shop checks
 * go through GetAvailableProducts, which filters the sale table against state read through G.Uc.
 * Results depend on live state from G.Uc, FestivalManager, DateHelper and GameRule.Data, so they
 * can change between calls.
 */
#pragma warning disable 1591

using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using System;
using System.Collections.Generic;
using System.Linq;

public static class AcquisitionInfo
{
    #region Gacha

    public static bool IsObtainableByRubyGacha(this Character cd)
    {
        return cd.RubyGachaWeight > 0;
    }

    public static bool IsObtainableByFameGacha(this Character cd)
    {
        return cd.FameGachaWeight > 0;
    }

    #endregion

    #region Jackpot

    public static bool IsObtainableByJackpot(this Character cd)
    {
        var context = FestivalManager.Instance.JackpotBoxContext;
        // No jackpot box for this country and product type means the character is not obtainable
        // by jackpot.
        var box = context.GetFestivalJackpotBox(G.Uc.User.RegisterCountry, ShopProductType.CharacterJackpot);
        if (box == null)
            return false;
        var charGood = Goods.Character(cd.Id);
        // A match in either the jackpot list or the normal list counts.
        return box.JackpotItems.Any(i => i.Goods == charGood) || box.NormalItems.Any(i => i.Goods == charGood);
    }

    #endregion

    #region Product

    public static bool IsObtainableByMedal(this Character cd)
    {
        var products = GetAvailableProducts(SaleStandType.Medal);
        // Products whose package items are null are filtered out first so SelectMany never
        // receives a null sequence.
        var goods = products
            .Where(p => p.GetPackageItems(G.Uc) != null)
            .SelectMany(p => p.GetPackageItems(G.Uc));
        return goods.Any(g => g.Type == GoodsType.Character && g.Value == cd.Id);
    }

    public static bool IsObtainableByPremium(this Character cd)
    {
        var products = GetAvailableProducts(SaleStandType.Coin);
        var goods = products
            .Where(p => p.GetPackageItems(G.Uc) != null)
            .SelectMany(p => p.GetPackageItems(G.Uc));
        return goods.Any(g => g.Type == GoodsType.Character && g.Value == cd.Id);
    }

    /// <summary>
    /// Keeps products on the given sale stand that pass every check below, in table order.
    /// </summary>
    private static List<ShopProduct> GetAvailableProducts(SaleStandType saleStandType)
    {
        var products = new List<ShopProduct>();
        foreach (var p in ShopProduct.Table.GetAvailableProducts(saleStandType))
        {
            // A product is skipped when its prerequisite exists and G.Uc reports that prerequisite
            // as purchasable or already held.
            if (p.RequiredPrePurchaseProductId > 0)
            {
                var pp = ShopProduct.Table.TryGet(p.RequiredPrePurchaseProductId);
                if (pp != null && (G.Uc.CanPurchaseProduct(pp) || G.Uc.HasProduct(pp)))
                    continue;
            }
            // Receipt-paid products also need the in-app purchase manager to report them on sale.
            if (p.PaymentOption == ShopProductPaymentOption.Receipt && !G.InAppPurchaseManager.IsOnSale(p.Id))
                continue;
            // With quota 3 and 3 purchases the product is skipped, while a quota of 0 skips the
            // limit check.
            int qt = p.GetQuota(G.Uc.User.VipLevel);
            if (qt > 0 && G.Uc.GetProductBuyCount(p) >= qt)
                continue;
            else if (G.Uc.User.VipLevel >= p.VipLevel && G.Uc.CanPurchaseProduct(p))
                products.Add(p);
        }
        return products;
    }

    #endregion

    #region Evolution

    public static bool IsObtainableByEvolution(this Character cd)
    {
        return cd.EvolutionSource != null;
    }

    #endregion

    #region Dungeon Stage

    /// <summary>
    /// Stages come in the fixed order Festival, DailyDungeon, Episode, Adventure, MiniGame, with at
    /// most one per region type.
    /// </summary>
    public static IEnumerable<Stage> GetObtainableStages(this Character cd)
    {
        var stages = new List<Stage>();

        stages.Add(cd.GetObtainableStageMin(RegionType.Festival));
        stages.Add(cd.GetObtainableStageMin(RegionType.DailyDungeon));
        stages.Add(cd.GetObtainableStageMin(RegionType.Episode));
        stages.Add(cd.GetObtainableStageMin(RegionType.Adventure));
        stages.Add(cd.GetObtainableStageMin(RegionType.MiniGame));

        return stages.Where(s => s != null);
    }

    /// <summary>
    /// Returns the lowest-Id reward stage of the given region type, or null.
    /// </summary>
    private static Stage GetObtainableStageMin(this Character cd, RegionType type)
    {
        if (cd.RewardStages == null)
            return null;

        var stages = cd.RewardStages.Where(s => s.Type == type);

        if (type == RegionType.Festival)
        {
            var context = FestivalManager.Instance.EventRegionOpenContext;
            // Festival stages count only while their parent region is open.
            stages = stages.Where(s => context.IsRegionOpen(G.Uc, s.ParentRegion.Id));
        }

        var arr = stages.ToArray();
        return arr.Any() ? arr.MinBy(s => s.Id) : null;
    }

    #endregion

    #region Horde

    public static bool IsObtainableByHordeWeekly(this Character cd)
    {
        // The week index modulo 3 picks a rotating column, so week 7 uses column 1, and tables
        // shorter than that fall back to column 0.
        var rewardIndex = DateHelper.WeekIndex % 3;
        var allRewardTables = GameRule.Data.HordeWeeklyTopRankRewardTable.Concat(GameRule.Data.HordeWeeklyRankRewardTable);
        var goods = allRewardTables.Select(a => a.Length > rewardIndex ? a[rewardIndex] : a[0]);
        return goods.Any(g => g.Type == GoodsType.Character && g.Value == cd.Id);
    }

    #endregion

    #region Endless

    public static bool IsObtainableByEndlessWeekly(this Character cd)
    {
        // Flattens two nesting levels so every reward in the table is checked.
        var goods = GameRule.Data.EndlessLeagueRewardTable.SelectMany(g => g).SelectMany(g => g);
        return goods.Any(g => g.Type == GoodsType.Character && g.Value == cd.Id);
    }

    public static bool IsObtainableByEndlessDaily(this Character cd)
    {
        Goods[] goods = GameRule.Data.EndlessDailyRewards;
        return goods.Any(g => g.Type == GoodsType.Character && g.Value == cd.Id);
    }

    #endregion
}
