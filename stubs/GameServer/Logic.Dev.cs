// Stand-in for the game server's coupons and the developer mode's requests (the Character page's Dev tab, the TopBar's dev
// buttons, the missions' dev panel): a coupon the stand-in holds (Coupons) sends its goods as posts once to each user (again:
// CouponC102), an unknown code gets CouponC101; the dev requests change the user as they name it: the characters asked for
// (their level, power level and transcendence), the items deleted, a dev gacha that lists the characters of its product's
// draws (the goods its row lists, as PqBuyGacha gives them) without giving or charging, the gold, rubies, fame, medals and
// stamina asked for (GainGoods), the missions of a rank (ReplaceAllMissions), a mission reset to its row's first state (the
// key 0 that the panel sends: all of them) and every tutorial step done.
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

        // The coupons each user has taken (uid, code).
        private readonly HashSet<KeyValuePair<int, string>> _usedCoupons = new HashSet<KeyValuePair<int, string>>();

        private Answer HandleDev(Connection connection, MessageBase request)
        {
            var uc = connection.Account?.User;
            var goods = DevGoods(request);
            if (goods != null)
                return Change(uc, u => u.GainGoods(goods.Value));
            var replace = request as PqDevMissionReplaceAll;
            if (replace != null)
                return Change(uc, u => u.ReplaceAllMissions(replace.TargetRank));
            var reset = request as PqDevMissionReset;
            if (reset != null)
                return Change(uc, u =>
                {
                    foreach (var id in u.Missions.Keys.Where(id => reset.TargetKey == 0 || id == reset.TargetKey).ToList())
                        u.Missions[id] = new UserMission(Mission.Table[id].InitState, 0);
                });
            if (request is PqDevSetTutorialComplete)
                return Change(uc, u => u.User.Tutorial = Enum.GetValues(typeof(UserTutorial)).Cast<UserTutorial>().Aggregate((a, b) => a | b));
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
            Goods[] posts;
            if (coupon.CouponText == null || !Coupons.TryGetValue(coupon.CouponText, out posts))
                return new Answer((int)ResultCode.CouponC101);
            if (!_usedCoupons.Add(new KeyValuePair<int, string>(connection.Account.Uid, coupon.CouponText)))
                return new Answer((int)ResultCode.CouponC102);
            return Change(uc, u =>
            {
                foreach (var g in posts)
                    u.GainPost(new UserPost(0, PostSendReason.Etc, default(DateTime), default(DateTime), g));
            });
        }

        // The goods that a TopBar dev button asks for (PqDevGainGold and the like).
        private static Goods? DevGoods(MessageBase request)
        {
            var gold = request as PqDevGainGold;
            var ruby = request as PqDevGainRuby;
            var fame = request as PqDevGainFame;
            var medal = request as PqDevGainMedal;
            var stamina = request as PqDevGainStamina;
            return gold != null ? Goods.Gold(gold.Amount) : ruby != null ? Goods.Ruby(ruby.Amount) : fame != null ? Goods.Fame(fame.Amount)
                : medal != null ? Goods.Medal(medal.Amount) : stamina != null ? Goods.Stamina(stamina.Amount) : null;
        }
    }
}
