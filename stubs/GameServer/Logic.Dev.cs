// Stand-in for the game server's coupons and the Character page's Dev tab (MainScene_Character_Dev): a coupon the stand-in
// holds (Coupons) sends its goods as posts, an unknown code gets CouponC101; the dev requests change the user as they name it:
// the characters asked for (their level, power level and transcendence), the items deleted, and a dev gacha that lists
// the characters of its product's draws (the goods its row lists, as PqBuyGacha gives them) without giving or charging.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Message;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

namespace GameServer
{
    internal sealed partial class Logic
    {
        // The coupons this server holds: a code and the goods it gives.
        public Dictionary<string, Goods[]> Coupons { get; } = new Dictionary<string, Goods[]>
        {
            { "GIFT2026", new[] { Goods.Ruby(10), Goods.Gold(1000) } },
        };

        private Answer HandleDev(Connection connection, MessageBase request)
        {
            var uc = connection.Account?.User;
            var gain = request as PqDevGainItem;
            if (gain != null)
                return Change(uc, u => gain.Items.ForEach(i => u.GainItem(new UserItem(default(DateTime), i.CharacterId, 0, i.Level, 0, i.PowerLevel, i.Transcendence, 0, 0))));
            var delete = request as PqDevDeleteItem;
            if (delete != null)
                return Change(uc, u => delete.ItemIds.ForEach(id => u.RemoveItem(id)));
            var gacha = request as PqDevGacha;
            var product = gacha == null ? null : ShopProduct.Table.TryGet(gacha.ProductId);
            if (product != null)
                return new Answer(Ok, new PrDevGacha { CharacterIds = Enumerable.Repeat(product.GetPackageItems(uc), gacha.Count).SelectMany(g => g)
                    .Where(g => g.Type == GoodsType.Character).Select(g => g.Value).ToList() });
            var coupon = request as PqUseCoupon;
            if (coupon == null)
                return null;
            Goods[] goods;
            if (coupon.CouponText == null || !Coupons.TryGetValue(coupon.CouponText, out goods))
                return new Answer((int)ResultCode.CouponC101);
            return Change(uc, u =>
            {
                foreach (var g in goods)
                    u.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), g));
            });
        }
    }
}
