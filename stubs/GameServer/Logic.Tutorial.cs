// Stand-in for the game server's tutorial answers: a tutorial step the client reports done (PqProgressTutorial) is
// added to the user's Tutorial flags and that change is sent; the ruby gacha's step first gives GameRule's tutorial rubies.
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
                uc.User.Tutorial |= progress.Tutorial;
            });
        }
    }
}
