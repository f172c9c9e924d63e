// Stand-in for the game server's tutorial answers: a tutorial step the client reports done (PqProgressTutorial) is
// added to the user's Tutorial flags and that change is sent; the ruby gacha's step first gives GameRule's tutorial rubies,
// the evolve step's Inventory the first character's evolution materials, the raise step's Raise its raise materials;
// the first ruby gacha at its stage gives a tutorial gacha character of the first character's element.
using System;
using System.Collections.Generic;
using Core.Message;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

namespace GameServer
{
    internal sealed partial class Logic
    {
        private Answer HandleTutorial(Connection connection, MessageBase request)
        {
            var progress = request as PqProgressTutorial;
            if (progress == null)
                return null;
            return Change(connection.Account.User, uc =>
            {
                if ((progress.Tutorial & ~uc.User.Tutorial & UserTutorial.COMPLETE_GACHABYTIME) != 0)
                    uc.GainGoods(Goods.Ruby(GameRule.Data.TutorialGachaRuby));
                if ((progress.Tutorial & ~uc.User.Tutorial & UserTutorial.Inventory) != 0)
                    foreach (var material in Character.Table[uc.GetItem(1).CharacterId].EvolutionMaterialIds)
                        for (var i = 0; i < material.Count; i++)
                            uc.GainGoods(Goods.Character(material.Id));
                if ((progress.Tutorial & ~uc.User.Tutorial & UserTutorial.Raise) != 0)
                    foreach (var id in GameRule.Data.RaiseTutorialMaterialIds[(int)Character.Table[uc.GetItem(1).CharacterId].Element - 2])
                        uc.GainGoods(Goods.Character(id));
                uc.User.Tutorial |= progress.Tutorial;
            });
        }

        private static List<Goods> TutorialGachaGoods(TrackableUserContext uc, ShopProduct product)
        {
            if (product.Type != ShopProductType.RubyGacha || uc.GetProductBuyTime(product) != default(DateTime)
                || uc.User.MaxStage != TutorialSequenceManager.TutorialStages[TutorialSequenceId.RubyGacha])
                return null;
            var first = uc.GetItem(1);
            var element = first != null ? Character.Table[first.CharacterId].Element : 0;
            var chars = GameRule.Data.TutorialGachaCharacterIds[Math.Max(0, (int)element - 2)];
            return new List<Goods> { Goods.Character(chars[new Random().Next(chars.Length)], 0) };
        }
    }
}
