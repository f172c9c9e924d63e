// Stand-in for the game server's tutorial answers: a tutorial step the client reports done (PqProgressTutorial) is
// added to the user's Tutorial flags and that change is sent.
using Core.Message;
using GameCommon.Message;

namespace GameServer
{
    internal sealed partial class Logic
    {
        private Answer HandleTutorial(Connection connection, MessageBase request)
        {
            var progress = request as PqProgressTutorial;
            if (progress == null)
                return null;
            return Change(connection.Account.User, uc => uc.User.Tutorial |= progress.Tutorial);
        }
    }
}
