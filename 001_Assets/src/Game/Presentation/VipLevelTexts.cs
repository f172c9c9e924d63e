using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;

// What reaching a VIP level adds, as the VIP tab lists it: its level-up gifts, a shorter coplay cool
// time and the shop products it discounts more than the level before.
public static class VipLevelTexts
{
    public static IEnumerable<string> GetLevelUpRewardItemTexts(this short level)
    {
        var gifts = GameRule.Data.VipLevelUpGifts;
        if (level < 1 || gifts == null || level > gifts.Count || gifts[level - 1] == null)
            return new string[0];
        return gifts[level - 1].Select(g => Nls.Format("레벨업 보상: {0}", g.ToLocaleString())).ToArray();
    }

    public static string GetCoplayCoolTimeReduceText(this short level)
    {
        var reduces = GameRule.Data.VipCoplayCoolTimeReduceAmounts;
        var reduce = reduces == null ? null : reduces.FirstOrDefault(r => r.Item1 == level);
        return reduce == null ? string.Empty : Nls.Format("동료 쿨타임 {0}분 감소", (int)reduce.Item2.TotalMinutes);
    }

    public static string GetDiscountShopProductText(this short level)
    {
        if (ShopProduct.Table == null)
            return string.Empty;
        var texts = ShopProduct.Table.Values
            .Where(p => p.VipDiscountRates != null && level > 0 && level < p.VipDiscountRates.Length && p.VipDiscountRates[level] > p.VipDiscountRates[level - 1])
            .Select(p => Nls.Format("{0} {1:0.#%} 할인", Nls.Str(p.Name ?? string.Empty), p.VipDiscountRates[level]))
            .ToArray();
        return string.Join(", ", texts);
    }
}
