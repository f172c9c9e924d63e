// Stand-in for the game server's stage play (MainScene_Adventure_Team, GameScene, ResultScene): a stage's start spends
// the stamina its Stage row requires (Stage.GetRequiredStamina, UserExtensions.SpendStamina; refused with NotEnoughStamina);
// a win (finish or quick play) gives the stage's sure rewards (its Rewards of probability 1; the stand-in draws none), its
// ClearRewards on the first clear, the grade of the play time (Stage.GetRequiredPlayTime; a quick play's the grade held),
// and the cleared stage as MaxStage; an event stage's win its region's best score (GameRule.CalcEventRegionPlayScore) and
// the EventRegionMaxScoreRewards of the scores it passes.
// A continue (PqContinueGame) takes its product's first free use, else its price in rubies.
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

        private Answer HandleAdventure(Connection connection, MessageBase request)
        {
            var start = request as PqStartGame;
            var finish = request as PqFinishGame;
            var quick = request as PqQuickPlayGame;
            var continueGame = request as PqContinueGame;
            var account = connection.Account;
            if (continueGame != null)
                return ContinueGame(account.User, ShopProduct.Table.TryGet(continueGame.ShopProductId));
            if (start != null || quick != null)
            {
                var stage = Stage.Table.TryGet(start != null ? start.StageId : quick.StageId);
                var uc = account.User;
                var stamina = stage.GetRequiredStamina(start != null ? start.CoplayQuickBonus : quick.CoplayQuickBonus, stage.IsDiscountable(uc));
                if (uc.User.Stamina < stamina || (quick != null && uc.User.RemainingQuickPlayCount <= 0))
                    return new Answer((int)(uc.User.Stamina < stamina ? ResultCode.NotEnoughStamina : ResultCode.ParameterFail));
                _playing[account] = stage;
                if (start != null)
                    return Change(uc, u => { u.SpendStamina(stamina); StageMissions(u, stage, MissionType.StagePlay); StartCoplay(account, start.CoplayType, start.CoplayUid); }, new PrStartGame { RewardMaxCount = stage.Rewards.Length });
                var reply = new PrQuickPlayGame();
                return Change(uc, u =>
                {
                    u.SpendStamina(stamina);
                    u.User.RemainingQuickPlayCount -= 1;
                    reply.ResultStat = Win(u, stage, u.GetStageGrade(stage.GradeId), out reply.Rewards, out _);
                    reply.RewardMores = new List<Goods>();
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
                var reply = new PrFinishGame { RewardMores = new List<Goods>(), RegionMaxScoreRewards = new List<Goods>() };
                if (!_playing.Remove(account, out stage) || finish.Result != GameResult.Victory)
                    return new Answer(Ok, reply);
                var grade = new[] { UserStageGrade.S, UserStageGrade.A, UserStageGrade.B }
                    .FirstOrDefault(g => stage.GetRequiredPlayTime(g)?.TotalSeconds >= finish.PlayTime);
                return Change(account.User, u =>
                {
                    reply.ResultStat = Win(u, stage, grade == UserStageGrade.None ? UserStageGrade.D : grade, out reply.Rewards, out reply.RewardExtras);
                    reply.FriendRaidInstance = FoundRaid(account.Uid);
                    reply.FriendRewardIndices = FriendRewardIndices(account);
                    StageMissions(u, stage, MissionType.StageClear);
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
        private static GameResultStat Win(TrackableUserContext uc, Stage stage, UserStageGrade grade, out List<Goods> rewards, out List<Goods> clearRewards)
        {
            rewards = stage.Rewards.Where(r => r.Probability >= 1f).Select(r => r.Goods).ToList();
            clearRewards = uc.User.MaxStage < stage.Id ? (stage.ClearRewards ?? new Goods[0]).ToList() : new List<Goods>();
            var stat = new GameResultStat { StageGrade = grade, NewStageGradeRecorded = grade > uc.GetStageGrade(stage.GradeId), UserOldLevel = uc.User.Level, UserOldExp = uc.User.Exp };
            foreach (var goods in rewards.Concat(clearRewards))
                uc.GainGoods(goods);
            stat.Gold = rewards.Where(g => g.Type == GoodsType.Gold).Sum(g => g.Value);
            if (stat.NewStageGradeRecorded)
                uc.SetStageGrade(stage.GradeId, grade);
            if (uc.User.MaxStage < stage.Id)
                uc.User.MaxStage = stage.Id;
            return stat;
        }
    }
}
