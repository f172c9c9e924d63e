// Stand-in for the game server's answers to the contents (TankPage, the endless league, HallOfFameDialog): a tank
// bought (free from its Tank row's user level, else for its medal price) and a tank raised (for its row's raise price
// in medals), each changing the user; the endless league's last week puts the user in the first league (Newbie), as a
// new player who has run no week yet; a horde start counts a play of the day (IncreaseRegionDailyPlayCount),
// with the day's element (G.GetHordeDailyElement, as the page shows it; the plainest sub index 0), its finish gives the
// rewards of the waves cleared (the stage's HordeWaveRewards) and, for a first win, its HordeClearReward and the stage as
// HordeMaxStage (the page's next stage opens, HordeStageTemplate's cleared and current stages); an event region's rankings
// list the users' best scores there;
// an endless finish keeps a new best distance, giving the GameRule max distance rewards it passes and the daily rewards
// (GetEndlessDailyRewards) that the day's accumulated distance reaches first, and sets the user's guild's record (its
// digest's MaxScore: its members' bests of the week summed), pushed as PcNoticeGuildContextChanged.
// The scores kept of each user and day (DateHelper's day index; weeks from Monday): the horde's best play score
// (GameRule.CalcHordePlayScore), the endless starts and the distances run. The horde's rankings are the day's bests and
// the week's (their sum); the endless league is one group of the first league (Newbie 1) of the users who ran this
// week, by their week's best, with the user's plays and distance of the day (a start gets the group too, for the
// distances to pass); a guild's member sees every guild held in one group of the first guild league (Beginner 1), by
// its members' bests summed, and last week's record and rank of its guild and its own. The halls of fame (GameRule's counts, each ranker with its main team and tank): the horde's past
// days and weeks, the event festivals' best scorers, the guilds held by reputation (their digests: Logic.Guild.cs).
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
                return EndlessGroupInfo(connection.Account);
            if (request is PqStartEndlessGame)
            {
                Today(connection.Account.Uid).EndlessPlays++;
                return new Answer(Ok, new PrStartEndlessGame { GroupUsers = EndlessGroup(DateHelper.WeekIndex) });
            }
            if (request is PqGetHordeRankings)
                return HordeRankings(connection.Account);
            if (request is PqEventHallOfFame)
                return EventHallOfFame();
            if (request is PqGuildReputationHallOfFame)
                lock (_guilds)
                    return new Answer(Ok, new PrGuildReputationHallOfFame { GuildRankings = _guilds.Values.OrderByDescending(g => g.Reputation).Take(GameRule.Data.GuildHallOfFameCount)
                        .Select(g => new GuildReputationData { GuildId = g.GuildId, Reputation = g.Reputation }).ToList() });
            if (request is PqGetLastWeekEndlessGuildInfo)
                return LastWeekEndlessGuildInfo(connection.Account);
            if (request is PqGetLastWeekEndlessInfo)
                return new Answer(Ok, new PrGetLastWeekEndlessInfo { CurrentWeekLeague = EndlessLeagueType.Newbie });
            var rule = GameRule.Data;
            var day = DateHelper.DayIndex;
            if (request is PqHordeDailyHallOfFame)
                return new Answer(Ok, new PrHordeDailyHallOfFame { DailyList = Enumerable.Range(1, rule.HordeDailyHallOfFameDays)
                    .Select(i => HallOfFame(Ranked(d => d == day - i, g => g.Max(), s => s.Horde), rule.HordeDailyHallOfFameRankerCount)).ToList() });
            if (request is PqHordeWeeklyHallOfFame)
                return new Answer(Ok, new PrHordeWeeklyHallOfFame { WeeklyList = Enumerable.Range(1, rule.HordeWeeklyHallOfFameWeeks)
                    .Select(i => HallOfFame(Ranked(d => d / 7 == day / 7 - i, g => g.Sum(), s => s.Horde), rule.HordeWeeklyHallOfFameRankerCount)).ToList() });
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
                return FinishHorde(connection.Account, horde, hordeFinish);
            var rankings = request as PqGetEventRegionRankings;
            if (rankings != null)
                return EventRankings(connection.Account, rankings.RegionId);
            var endlessFinish = request as PqFinishEndlessGame;
            if (endlessFinish != null)
                return FinishEndless(connection.Account, endlessFinish.Distance);
            return null;
        }

        private Answer FinishHorde(Account account, Stage stage, PqFinishHordeGame finish)
        {
            var uc = account.User;
            var today = Today(account.Uid);
            today.Horde = System.Math.Max(today.Horde, GameRule.Data.CalcHordePlayScore(stage.Id, finish.WaveProgress, finish.WavePlayTimes));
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
                MyRanking = mine < 0 ? null : mine,
                MyScore = mine < 0 ? null : ranked[mine].Score,
                TotalRankingCount = ranked.Count,
                TopRankings = ranked.Take(count).ToList(),
                Rankings = ranked.Skip(System.Math.Max(0, mine - count / 2)).Take(count).ToList(),
            });
        }

        private Answer FinishEndless(Account account, int distance)
        {
            var uc = account.User;
            var today = Today(account.Uid);
            today.EndlessDistance += distance;
            today.EndlessMax = System.Math.Max(today.EndlessMax, distance);
            var reply = new PrFinishEndlessGame { IsMaxDistance = distance > uc.User.EndlessMaxDistance, AccumDistance = today.EndlessDistance, MaxDistanceRewards = new List<Goods>(),
                AccumDistanceRewards = GameRule.Data.GetEndlessDailyRewards(today.EndlessDistance).Skip(GameRule.Data.GetEndlessDailyRewards(today.EndlessDistance - distance).Length).ToList() };
            var distances = GameRule.Data.EndlessMaxDistanceRewardDistances;
            for (var i = uc.User.EndlessMaxDistanceRewardIndex; i < distances.Length && distances[i] <= distance; i++)
                reply.MaxDistanceRewards.Add(GameRule.Data.EndlessMaxDistanceRewards[i]);
            var answer = Change(uc, u =>
            {
                u.User.EndlessMaxDistance = System.Math.Max(distance, u.User.EndlessMaxDistance);
                u.User.EndlessMaxDistanceRewardIndex += reply.MaxDistanceRewards.Count;
                foreach (var goods in reply.MaxDistanceRewards.Concat(reply.AccumDistanceRewards))
                    u.GainGoods(goods);
            }, reply);
            GuildDigestData guild;
            lock (_guilds)
                if (_guilds.TryGetValue(uc.User.GuildId, out guild))
                {
                    guild.MaxScore = EndlessGroup(DateHelper.WeekIndex).Where(s => _guildMembers[guild.GuildId].Any(m => m.Uid == s.Uid)).Sum(s => s.WeeklyMaxDistance);
                    answer.Pushes.Add(new PcNoticeGuildContextChanged { GuildDigestData = guild, GuildMembers = _guildMembers[guild.GuildId] });
                }
            return answer;
        }

        // A user's scores of a day: the horde's best (-1: no play), the endless starts, their distance and best (-1: none).
        private sealed class DayScore
        {
            public int Horde = -1;
            public int EndlessPlays;
            public int EndlessDistance;
            public int EndlessMax = -1;
        }

        private readonly Dictionary<KeyValuePair<int, int>, DayScore> _dayScores = new Dictionary<KeyValuePair<int, int>, DayScore>();

        private DayScore Today(int uid)
        {
            var key = new KeyValuePair<int, int>(uid, DateHelper.DayIndex);
            DayScore score;
            if (!_dayScores.TryGetValue(key, out score))
                _dayScores[key] = score = new DayScore();
            return score;
        }

        // Each user's score of the days picked (a day index) that have one, their total, best first.
        private List<KeyValuePair<int, int>> Ranked(System.Func<int, bool> days, System.Func<IEnumerable<int>, int> total, System.Func<DayScore, int> score)
        {
            return _dayScores.Where(s => days(s.Key.Value) && score(s.Value) >= 0).GroupBy(s => s.Key.Key, s => score(s.Value))
                .Select(g => new KeyValuePair<int, int>(g.Key, total(g))).OrderByDescending(s => s.Value).ToList();
        }

        private Answer HordeRankings(Account account)
        {
            var day = DateHelper.DayIndex;
            var reply = new PrGetHordeRankings();
            reply.MyRank = HordeRanking(account, Ranked(d => d == day, g => g.Max(), s => s.Horde), out reply.TotalRankingCount, out reply.Rankings, out reply.FriendScores);
            reply.WeeklyMyRank = HordeRanking(account, Ranked(d => d / 7 == day / 7, g => g.Sum(), s => s.Horde), out reply.WeeklyTotalRankingCount,
                out reply.WeeklyRankings, out reply.WeeklyFriendScores);
            return new Answer(Ok, reply);
        }

        // The top of GameRule's count, the user's and its friends' scores, the user's rank.
        private int? HordeRanking(Account account, List<KeyValuePair<int, int>> ranked, out int total, out List<HordeScoreData> top, out List<HordeScoreData> friends)
        {
            var scores = ranked.Select(s => new HordeScoreData { Uid = s.Key, Score = s.Value, Name = Users(a => a.Uid == s.Key).Select(a => a.User.User.Name).FirstOrDefault() }).ToList();
            total = scores.Count;
            top = scores.Take(GameRule.Data.HordeRankShowCount).ToList();
            friends = scores.Where(s => s.Uid == account.Uid || account.User.Friends.ContainsKey(s.Uid)).ToList();
            var mine = scores.FindIndex(s => s.Uid == account.Uid);
            return mine < 0 ? null : mine;
        }

        // The users who ran in the week, by their week's best distance (up to GameRule's group size).
        private List<EndlessScore> EndlessGroup(int week)
        {
            return Ranked(d => d / 7 == week, g => g.Max(), s => s.EndlessMax).Take(GameRule.Data.EndlessMaxUserCountInGroup)
                .Select(s => new EndlessScore { Uid = s.Key, WeeklyMaxDistance = s.Value }).ToList();
        }

        private Answer EndlessGroupInfo(Account account)
        {
            var group = EndlessGroup(DateHelper.WeekIndex);
            var mine = group.FindIndex(s => s.Uid == account.Uid);
            var today = Today(account.Uid);
            return new Answer(Ok, new PrGetEndlessGroupInfo
            {
                LeagueId = (int)EndlessLeagueType.Newbie,
                GroupId = 1,
                Rank = mine < 0 ? null : mine,
                MaxDistance = mine < 0 ? -1 : group[mine].WeeklyMaxDistance,
                AccumDistance = today.EndlessDistance,
                PlayCount = today.EndlessPlays,
                GroupUsers = group,
                Friends = group.Where(s => s.Uid == account.Uid || account.User.Friends.ContainsKey(s.Uid)).ToList(),
                GuildLeagueKey = account.User.User.GuildId == 0 ? null : new GuildLeagueKey { LeagueType = EndlessGuildLeagueType.Beginner, GroupId = 1 },
                GuildScores = GuildScores(group),
            });
        }

        // The guilds held, by their members' best distances of the week summed (-1: none ran), up to GameRule's group size.
        private List<GuildScore> GuildScores(List<EndlessScore> group)
        {
            lock (_guilds)
                return _guildMembers.Select(g => new GuildScore { GuildId = g.Key, Score = group.Where(s => g.Value.Any(m => m.Uid == s.Uid)).Select(s => s.WeeklyMaxDistance).DefaultIfEmpty(-1).Sum() })
                    .OrderByDescending(g => g.Score).Take(GameRule.Data.EndlessMaxGuildCountInGroup).ToList();
        }

        // Last week's record and rank of the user's guild among the guilds, and the user's among its guild's members.
        private Answer LastWeekEndlessGuildInfo(Account account)
        {
            var group = EndlessGroup(DateHelper.WeekIndex - 1);
            var guilds = GuildScores(group).Where(g => g.Score >= 0).ToList();
            var guild = guilds.FindIndex(g => g.GuildId == account.User.User.GuildId);
            List<GuildMemberDigest> members;
            lock (_guilds)
                _guildMembers.TryGetValue(account.User.User.GuildId, out members);
            var mates = group.Where(s => members != null && members.Any(m => m.Uid == s.Uid)).ToList();
            var mine = mates.FindIndex(s => s.Uid == account.Uid);
            return new Answer(Ok, new PrGetLastWeekEndlessGuildInfo
            {
                CurrentWeekLeague = EndlessGuildLeagueType.Beginner,
                LastWeekGuildRecord = guild < 0 ? -1 : guilds[guild].Score,
                LastWeekGuildRank = guild < 0 ? null : guild + 1,
                LastWeekMyRecord = mine < 0 ? -1 : mates[mine].WeeklyMaxDistance,
                LastWeekMyRank = mine < 0 ? null : mine + 1,
            });
        }

        private Answer EventHallOfFame()
        {
            var rule = GameRule.Data;
            var events = GameData.FestivalManager.Festivals.OfType<FestivalEventRegionOpen>().OrderByDescending(f => f.StartTime).Take(rule.EventHallOfFameEventCount).ToList();
            return new Answer(Ok, new PrEventHallOfFame
            {
                EventList = events.Select(f => new FestivalRegionPair { FestivalId = f.Id, RegionId = f.RegionId }).ToList(),
                RankerList = events.Select(f => HallOfFame(Users(a => a.User.RegionMaxScores.ContainsKey(f.RegionId))
                    .Select(a => new KeyValuePair<int, int>(a.Uid, a.User.RegionMaxScores[f.RegionId])).OrderByDescending(s => s.Value), rule.EventHallOfFameRankerCount)).ToList(),
            });
        }

        // The first rankers (uid, score) of the users held, with their main team and tank.
        private HallOfFameList HallOfFame(IEnumerable<KeyValuePair<int, int>> ranked, int count)
        {
            return new HallOfFameList
            {
                Rankers = ranked.SelectMany(s => Users(a => a.Uid == s.Key).Select(a => new HallOfFameData { Uid = s.Key, Score = s.Value, Info = PlayInfo(a.User) }))
                    .Take(count).Select((r, i) => new KeyValuePair<int, HallOfFameData>(i, r)).ToDictionary(p => p.Key, p => p.Value),
            };
        }

        private static HallOfFameData.PlayInfo PlayInfo(TrackableUserContext uc)
        {
            var members = uc.Teams.TryGetValue(uc.User.MainTeamId, out var team) ? team.Members : new int[0];
            return new HallOfFameData.PlayInfo
            {
                TankId = uc.User.MainTankId,
                Characters = members.Select(id => uc.GetItem(id)).Where(item => item != null).Select(item => new HallOfFameData.Character
                    { CharacterId = item.CharacterId, Level = item.Level, PowerLevel = item.PowerLevel, Transcendence = item.Transcendence, AwakeningData = item.AwakeningData }).ToList(),
            };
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
