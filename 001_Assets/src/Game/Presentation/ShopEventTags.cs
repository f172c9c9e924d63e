using System.Linq;
using GameCommon.Data;

// A sale stand shows an event tag while a festival of the user's country changes one of its products
// (free plays, discounts, first order bonuses, medal characters) or a notice advertises it.
public static class ShopEventTags
{
    public static bool HasEvent(this SaleStandType saleStand)
    {
        var festivals = FestivalManager.Instance;
        return festivals.ShopProductContext.GetFestivals(G.Uc).Any(f => f.IsActiveNow && f.Product != null && f.Product.SaleStand == saleStand)
            || festivals.NoticeContext.GetFestivals(G.Uc).Any(f => f.IsActiveNow && f.SaleStandType == saleStand);
    }
}
