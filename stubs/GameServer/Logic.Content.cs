// Stand-in for the game server's answers to the contents (TankPage, the endless league, HallOfFameDialog): a tank
// bought (free from its Tank row's user level, else for its medal price) and a tank raised (for its row's raise price
// in medals), each changing the user; the endless league's group and last week put the user in the first league
// (Newbie), as a new player who has run no week yet; the horde halls of fame list their days and weeks (GameRule's
// counts), with no ranker as nobody has played; a horde start counts a play of the day (IncreaseRegionDailyPlayCount),
// with the day's element (G.GetHordeDailyElement, as the page shows it; the plainest sub index 0), its finish gives the
// rewards of the waves cleared (the stage's HordeWaveRewards) and, for a first win, its HordeClearReward and the stage as
// HordeMaxStage (the page's next stage opens, HordeStageTemplate's cleared and current stages); an event region's rankings
// list the users' best scores there;
// an endless finish keeps a new best distance, giving the GameRule max distance rewards it passes (the day's one play).
using System.Collections.Generic;
using Core.Utility;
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
                return Change(connection.Account.User, u => u.IncreaseRegionDailyPlayCount(hordeStart.StageId.GetRegionId()),
                    new PrStartHordeGame { DailyElementIndex = G.GetHordeDailyElement(Clock.ServiceNow) - CharacterElement.Fire });
            }
            Stage horde;
            var hordeFinish = request as PqFinishHordeGame;
            if (hordeFinish != null && _playing.Remove(connection.Account, out horde))
                return FinishHorde(connection.Account.User, horde, hordeFinish);
            var rankings = request as PqGetEventRegionRankings;
            if (rankings != null)
                return EventRankings(connection.Account, rankings.RegionId);
            var endlessFinish = request as PqFinishEndlessGame;
            if (endlessFinish != null)
                return FinishEndless(connection.Account.User, endlessFinish.Distance);
            return null;
        }

        private Answer FinishHorde(TrackableUserContext uc, Stage stage, PqFinishHordeGame finish)
        {
            var reply = new PrFinishHordeGame { ResultStat = new GameResultStat { UserOldLevel = uc.User.Level, UserOldExp = uc.User.Exp }, RewardExtras = new List<Goods>() };
            reply.Rewards = stage.HordeWaveRewards.Take(finish.WaveProgress).ToList();
            var cleared = finish.Result == GameResult.Win && stage.Id > uc.User.HordeMaxStage;
            if (cleared)
                reply.RewardExtras.Add(stage.HordeClearReward);
            reply.ResultStat.Gold = reply.Rewards.Where(g => g.Type == GoodsType.Gold).Sum(g => g.Value);
            return Change(uc, u =>
            {
                foreach (var goods in reply.Rewards.Concat(reply.RewardExtras))
                    u.GainGoods(goods);
                if (cleared)
                    u.User.HordeMaxStage = stage.Id;
            }, reply);
        }

        // The users' best scores of the event region (RegionMaxScores), best first: the top, the rows around the user's rank.
        private Answer EventRankings(Account account, int regionId)
        {
            List<EventRegionPlayData> ranked;
            lock (_accountsByToken)
                ranked = _accountsByToken.Values.Where(a => a.User != null && a.User.RegionMaxScores.ContainsKey(regionId))
                    .Select(a => new EventRegionPlayData { Uid = a.Uid, Name = a.User.User.Name, Score = a.User.RegionMaxScores[regionId], CharacterId = a.User.GetItem(a.User.User.MainItemId)?.CharacterId ?? 0 })
                    .OrderByDescending(d => d.Score).ToList();
            var count = GameRule.Data.EventRegionRankShowCount;
            var mine = ranked.FindIndex(d => d.Uid == account.Uid);
            return new Answer(Ok, new PrGetEventRegionRankings
            {
                MyRanking = mine < 0 ? (int?)null : mine,
                MyScore = mine < 0 ? (int?)null : ranked[mine].Score,
                TotalRankingCount = ranked.Count,
                TopRankings = ranked.Take(count).ToList(),
                Rankings = ranked.Skip(System.Math.Max(0, mine - count / 2)).Take(count).ToList(),
            });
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
