// Stand-in for the game server's answers to the contents (TankPage, the endless league, HallOfFameDialog): a tank
// bought (free from its Tank row's user level, else for its medal price) and a tank raised (for its row's raise price
// in medals), each changing the user; the endless league's group and last week put the user in the first league
// (Newbie), as a new player who has run no week yet; the horde halls of fame list their days and weeks (GameRule's
// counts), with no ranker as nobody has played; a horde start counts a play of the day (IncreaseRegionDailyPlayCount),
// its finish gives the rewards of the waves cleared (the stage's HordeWaveRewards) and, for a win, its HordeClearReward;
// an endless finish keeps a new best distance, giving the GameRule max distance rewards it passes (the day's one play).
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
            var hordeStart = request as PqStartHordeGame;
            if (hordeStart != null)
            {
                _playing[connection.Account] = Stage.Table.TryGet(hordeStart.StageId);
                return Change(connection.Account.User, u => u.IncreaseRegionDailyPlayCount(hordeStart.StageId.GetRegionId()), new PrStartHordeGame());
            }
            Stage horde;
            var hordeFinish = request as PqFinishHordeGame;
            if (hordeFinish != null && _playing.Remove(connection.Account, out horde))
                return FinishHorde(connection.Account.User, horde, hordeFinish);
            var endlessFinish = request as PqFinishEndlessGame;
            if (endlessFinish != null)
                return FinishEndless(connection.Account.User, endlessFinish.Distance);
            return null;
        }

        private Answer FinishHorde(TrackableUserContext uc, Stage stage, PqFinishHordeGame finish)
        {
            var reply = new PrFinishHordeGame { ResultStat = new GameResultStat { UserOldLevel = uc.User.Level, UserOldExp = uc.User.Exp }, RewardExtras = new List<Goods>() };
            reply.Rewards = stage.HordeWaveRewards.Take(finish.WaveProgress).ToList();
            if (finish.Result == GameResult.Win)
                reply.RewardExtras.Add(stage.HordeClearReward);
            reply.ResultStat.Gold = reply.Rewards.Where(g => g.Type == GoodsType.Gold).Sum(g => g.Value);
            return Change(uc, u =>
            {
                foreach (var goods in reply.Rewards.Concat(reply.RewardExtras))
                    u.GainGoods(goods);
            }, reply);
        }

        private Answer FinishEndless(TrackableUserContext uc, int distance)
        {
            var reply = new PrFinishEndlessGame { IsMaxDistance = distance > uc.User.EndlessMaxDistance, AccumDistance = distance, MaxDistanceRewards = new List<Goods>() };
            var distances = GameRule.Data.EndlessMaxDistanceRewardDistances;
            for (var i = uc.User.EndlessMaxDistanceRewardIndex; i < distances.Length && distances[i] <= distance; i++)
                reply.MaxDistanceRewards.Add(GameRule.Data.EndlessMaxDistanceRewards[i]);
            return Change(uc, u =>
            {
                u.User.EndlessMaxDistance = System.Math.Max(distance, u.User.EndlessMaxDistance);
                u.User.EndlessMaxDistanceRewardIndex += reply.MaxDistanceRewards.Count;
                foreach (var goods in reply.MaxDistanceRewards)
                    u.GainGoods(goods);
            }, reply);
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
