// Stand-in for the game server's stage play (MainScene_Adventure_Team, GameScene, ResultScene): a stage's start spends
// the stamina its Stage row requires (Stage.GetRequiredStamina, UserExtensions.SpendStamina; refused with NotEnoughStamina);
// a win (finish or quick play) gives the stage's sure rewards (its Rewards of probability 1; the stand-in draws none), its
// ClearRewards on the first clear, the grade of the play time (Stage.GetRequiredPlayTime; a quick play's the grade held),
// the stage's RequiredStamina as exp to the user (UserExtensions.GainExp) and to each member of the team played
// (UserItem.GainExp), the cleared stage as MaxStage (SuperiorMaxStage for a superior stage; no other type counts);
// a normal region's last stage first cleared clears the region: the rank of the region's number + 1 (as
// MainScene_Adventure_World reads the last rank; up to RankMax) and the region's RewardCid, RewardRuby, RewardStamina;
// the first clear of the tutorial's first stage gives GameRule's TutorialStage1Rewards character of the first given
// friend's element (as the tutorial gacha's); an event stage's win its region's best score (GameRule.CalcEventRegionPlayScore) and
// the EventRegionMaxScoreRewards of the scores it passes.
// A continue (PqContinueGame) takes its product's first free use, else its price in rubies.
// A win's boxes that the keys don't open (RewardMores) hold the stage's rewards not given (those not sure); each one more
// box bought (PqBuyRewardMore) gives the next of them for its product's price at the boxes bought so far (UserExtensions
// GetProductPrice, as the dialog shows it), in rubies.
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
        private readonly Dictionary<Account, Stage> _playing = new Dictionary<Account, Stage>();
        private readonly Dictionary<Account, byte> _playingTeams = new Dictionary<Account, byte>();
        private readonly Dictionary<Account, KeyValuePair<List<Goods>, int>> _rewardMores = new Dictionary<Account, KeyValuePair<List<Goods>, int>>();

        private Answer HandleAdventure(Connection connection, MessageBase request)
        {
            var start = request as PqStartGame;
            var finish = request as PqFinishGame;
            var quick = request as PqQuickPlayGame;
            var continueGame = request as PqContinueGame;
            var account = connection.Account;
            if (continueGame != null)
                return ContinueGame(account.User, ShopProduct.Table.TryGet(continueGame.ShopProductId));
            var buyMore = request as PqBuyRewardMore;
            if (buyMore != null)
                return BuyRewardMore(account, ShopProduct.Table.TryGet(buyMore.ShopProductId));
            if (start != null || quick != null)
            {
                var stage = Stage.Table.TryGet(start != null ? start.StageId : quick.StageId);
                var uc = account.User;
                var stamina = stage.GetRequiredStamina(start != null ? start.CoplayQuickBonus : quick.CoplayQuickBonus, stage.IsDiscountable(uc));
                if (uc.User.Stamina < stamina || (quick != null && uc.User.RemainingQuickPlayCount <= 0))
                    return new Answer((int)(uc.User.Stamina < stamina ? ResultCode.NotEnoughStamina : ResultCode.ParameterFail));
                _playing[account] = stage;
                _playingTeams[account] = start != null ? start.TeamId : quick.TeamId;
                if (start != null)
                    return Change(uc, u => { u.SpendStamina(stamina); StageMissions(u, stage, MissionType.StagePlay); StartCoplay(account, start.CoplayType, start.CoplayUid); }, new PrStartGame { RewardMaxCount = stage.Rewards.Length });
                var reply = new PrQuickPlayGame();
                return Change(uc, u =>
                {
                    u.SpendStamina(stamina);
                    u.User.RemainingQuickPlayCount -= 1;
                    reply.ResultStat = Win(u, stage, quick.TeamId, u.GetStageGrade(stage.GradeId), out reply.Rewards, out _);
                    reply.RewardMores = RewardMores(account, stage);
                    reply.FriendRaidInstance = FoundRaid(account.Uid);
                    StageMissions(u, stage, MissionType.StagePlay);
                    StageMissions(u, stage, MissionType.StageClear);
                    StartCoplay(account, quick.CoplayType, quick.CoplayUid);
                    reply.FriendRewardIndices = FriendRewardIndices(account);
                }, reply);
            }
            if (finish != null)
            {
                Stage stage;
                var reply = new PrFinishGame { ResultStat = new GameResultStat(), RewardMores = new List<Goods>(), RegionMaxScoreRewards = new List<Goods>() };
                if (!_playing.Remove(account, out stage) || finish.Result != GameResult.Victory)
                    return new Answer(Ok, reply);
                var grade = new[] { UserStageGrade.S, UserStageGrade.A, UserStageGrade.B }
                    .FirstOrDefault(g => stage.GetRequiredPlayTime(g)?.TotalSeconds >= finish.PlayTime);
                return Change(account.User, u =>
                {
                    reply.ResultStat = Win(u, stage, _playingTeams[account], grade == UserStageGrade.None ? UserStageGrade.D : grade, out reply.Rewards, out reply.RewardExtras);
                    reply.RewardMores = RewardMores(account, stage);
                    reply.FriendRaidInstance = FoundRaid(account.Uid);
                    reply.FriendRewardIndices = FriendRewardIndices(account);
                    StageMissions(u, stage, MissionType.StageClear);
                    if (reply.ResultStat.RegionClear)
                        StageMissions(u, stage, MissionType.RegionAllClear);
                    if (stage.Type == RegionType.Event)
                        reply.RegionMaxScoreRewards = MaxScoreRewards(u, stage.ParentRegion.Id, GameRule.Data.CalcEventRegionPlayScore(stage.Id, finish.WaveProgress, finish.WavePlayTimes, 0));
                }, reply);
            }
            return null;
        }

        // An event region's new best score, with GameRule's rewards of the scores it passes.
        private static List<Goods> MaxScoreRewards(TrackableUserContext uc, int regionId, int score)
        {
            int best;
            uc.RegionMaxScores.TryGetValue(regionId, out best);
            if (score <= best)
                return new List<Goods>();
            uc.RegionMaxScores[regionId] = score;
            var rule = GameRule.Data;
            var rewards = rule.EventRegionMaxScoreRewards.Where((g, i) => rule.EventRegionMaxScoreRewardScores[i] > best && rule.EventRegionMaxScoreRewardScores[i] <= score).ToList();
            foreach (var goods in rewards)
                uc.GainGoods(goods);
            return rewards;
        }

        // The won stage's rewards not given, kept for the boxes bought.
        private List<Goods> RewardMores(Account account, Stage stage)
        {
            var mores = stage.Rewards.Where(r => r.Probability < 1f).Select(r => r.Goods).ToList();
            _rewardMores[account] = new KeyValuePair<List<Goods>, int>(mores, 0);
            return mores;
        }

        private Answer BuyRewardMore(Account account, ShopProduct product)
        {
            KeyValuePair<List<Goods>, int> mores;
            if (product == null || !_rewardMores.TryGetValue(account, out mores) || mores.Value >= mores.Key.Count)
                return new Answer((int)ResultCode.ParameterFail);
            var uc = account.User;
            var price = uc.GetProductPrice(product, mores.Value);
            if (uc.User.GetRuby() < price)
                return new Answer((int)ResultCode.NotEnoughRuby);
            var goods = mores.Key[mores.Value];
            _rewardMores[account] = new KeyValuePair<List<Goods>, int>(mores.Key, mores.Value + 1);
            return Change(uc, u => { u.SpendRuby(price); u.GainGoods(goods); }, new PrBuyRewardMore { RewardMores = new List<Goods> { goods } });
        }

        private Answer ContinueGame(TrackableUserContext uc, ShopProduct product)
        {
            var price = uc.GetProductPrice(product);
            if (uc.User.GetRuby() < price)
                return new Answer((int)ResultCode.NotEnoughRuby);
            return Change(uc, u =>
            {
                if (u.HasFirstFreeProduct(product))
                    u.UseFirstFreeProduct(product);
                else
                    u.SpendRuby(price);
            });
        }

        // The win's rewards and grade put in the user, as its result.
        private static GameResultStat Win(TrackableUserContext uc, Stage stage, byte teamId, UserStageGrade grade, out List<Goods> rewards, out List<Goods> clearRewards)
        {
            var firstClear = !uc.IsStageCleared(stage.Id);
            rewards = stage.Rewards.Where(r => r.Probability >= 1f).Select(r => r.Goods).ToList();
            clearRewards = firstClear ? (stage.ClearRewards ?? new Goods[0]).ToList() : new List<Goods>();
            if (firstClear && GameRule.Data.EnableTutorial && stage.Id == TutorialSequenceManager.TutorialStages[TutorialSequenceId.Team])
                clearRewards.Add(Goods.Character(GameRule.Data.TutorialStage1Rewards[System.Math.Max(0, (int)uc.GetFirstGivenCharacterElement() - 2)][0], 0));
            var stat = new GameResultStat { StageGrade = grade, NewStageGradeRecorded = grade > uc.GetStageGrade(stage.GradeId), UserOldLevel = uc.User.Level, UserOldExp = uc.User.Exp };
            foreach (var goods in rewards.Concat(clearRewards))
                uc.GainGoods(goods);
            if (stat.NewStageGradeRecorded)
                uc.SetStageGrade(stage.GradeId, grade);
            stat.Exp = stat.UserExp = stage.RequiredStamina;
            uc.GainExp(stat.Exp);
            var members = uc.Teams.TryGetValue(teamId, out var team) ? team.Members : new int[4];
            stat.CharacterOldLevels = members.Select(id => uc.GetItem(id)?.Level ?? 0).ToList();
            stat.CharacterOldExps = members.Select(id => uc.GetItem(id)?.Exp ?? 0).ToList();
            foreach (var id in members.Where(id => uc.GetItem(id) != null))
                uc.Items[id] = uc.Items[id].GainExp(stat.Exp);
            if (stage.Type == RegionType.Superior && firstClear)
                uc.User.SuperiorMaxStage = stage.Id;
            var region = stage.ParentRegion;
            if (stage.Type == RegionType.Normal && firstClear)
            {
                uc.User.MaxStage = stage.Id;
                stat.RegionClear = region.Stages.Last() == stage;
            }
            var rank = stat.RegionClear ? System.Math.Min(region.Id % 10000 / 100 + 1, GameRule.Data.RankMax) : 0;
            if (rank > uc.User.Rank)
            {
                uc.User.Rank = (short)rank;
                stat.RankUp = true;
                foreach (var goods in new[] { Goods.Character(region.RewardCid, 0), Goods.Ruby(region.RewardRuby), Goods.Stamina(region.RewardStamina) }.Where(g => g.Value > 0))
                    uc.GainGoods(goods);
            }
            return stat;
        }
    }
}
