// Stand-in for the game server's answers to the contents (TankPage, the endless league, HallOfFameDialog): a tank
// bought (free from its Tank row's user level, else for its medal price) and a tank raised (for its row's raise price
// in medals), each changing the user; the endless league's group and last week put the user in the first league
// (Newbie), as a new player who has run no week yet; the horde halls of fame list their days and weeks (GameRule's
// counts), with no ranker as nobody has played.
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
        private Answer HandleContent(Connection connection, MessageBase request)
        {
            var buyTank = request as PqBuyTank;
            if (buyTank != null)
                return BuyTank(connection.Account.User, Tank.Table.TryGet(buyTank.TankId));
            var raiseTank = request as PqRaiseTank;
            if (raiseTank != null)
                return RaiseTank(connection.Account.User, Tank.Table.TryGet(raiseTank.TankId));
            if (request is PqGetEndlessGroupInfo)
                return new Answer(Ok, new PrGetEndlessGroupInfo { LeagueId = (int)EndlessLeagueType.Newbie });
            if (request is PqGetLastWeekEndlessInfo)
                return new Answer(Ok, new PrGetLastWeekEndlessInfo { CurrentWeekLeague = EndlessLeagueType.Newbie });
            if (request is PqHordeDailyHallOfFame)
                return new Answer(Ok, new PrHordeDailyHallOfFame { DailyList = NoRankers(GameRule.Data.HordeDailyHallOfFameDays) });
            if (request is PqHordeWeeklyHallOfFame)
                return new Answer(Ok, new PrHordeWeeklyHallOfFame { WeeklyList = NoRankers(GameRule.Data.HordeWeeklyHallOfFameWeeks) });
            return null;
        }

        private static List<HallOfFameList> NoRankers(int count)
        {
            return Enumerable.Range(0, count).Select(_ => new HallOfFameList { Rankers = new Dictionary<int, HallOfFameData>() }).ToList();
        }

        private Answer BuyTank(TrackableUserContext uc, Tank tank)
        {
            if (tank == null || uc.Tanks.ContainsKey(tank.Id))
                return new Answer((int)ResultCode.ParameterFail);
            var price = uc.User.Level >= tank.FreeRequiredUserLevel ? 0 : tank.Price;
            if (uc.User.Medal < price)
                return new Answer((int)ResultCode.NotEnoughMedal);
            return Change(uc, u =>
            {
                u.User.Medal -= price;
                u.Tanks.Add(tank.Id, new UserTank(0, 0));
            });
        }

        private Answer RaiseTank(TrackableUserContext uc, Tank tank)
        {
            UserTank userTank;
            if (tank == null || !uc.Tanks.TryGetValue(tank.Id, out userTank) || userTank.Level >= tank.RaisePrice.Length
                || uc.User.Level < tank.RaiseRequiredUserLevel[userTank.Level])
                return new Answer((int)ResultCode.ParameterFail);
            var price = tank.RaisePrice[userTank.Level];
            if (uc.User.Medal < price)
                return new Answer((int)ResultCode.NotEnoughMedal);
            return Change(uc, u =>
            {
                u.User.Medal -= price;
                u.Tanks[tank.Id] = userTank.AddLevel(1);
            });
        }
    }
}
