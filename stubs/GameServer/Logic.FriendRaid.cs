// Stand-in for the game server's friend raids (MainScene_FriendRaid_List, MainScene_FriendRaid_Entrance,
// MainScene_Adventure_Team, GameScene): the raids it holds, each found by a user. The tutorial's raid
// (PqCreateTutorialFriendRaid) is found by the user as the client's offline branch makes it (raid 220099 for a day, its
// row's boss HP), the tutorial's step done with it (the client reports no other); the list holds the raids that the user
// or a friend found; a start spends GameRule's raid stamina, answers the boss HP and shows the team in the raid; a finish
// counts the user's play and the damage the client reports (where the boss falls, its finisher and finish time) and gives
// the raid stage's sure rewards; where the boss falls, each participant gets the FriendRaid row's rewards of its roles
// (FriendRaidData.GetRewardTypes: finder, contributor, finisher, participant; the finder's once), the finisher with the
// stage's, the others as posts. A quick play (PqQuickPlayFriendRaid) deals the team's damage as the client foresees it
// (GameRule.CalcFriendRaidDamage, GetFriendRaidAttackDamage, down to QuickPlayFriendRaidRequireHpPercent of the boss HP).
// A won stage (finish or quick play) of a user who may play friend raids (GameRule.CanUserPlayFriendRaid; its tutorial done
// where GameRule's EnableTutorial runs it) and has no open raid of its own finds a raid of the first FriendRaid row that
// is not the tutorial's (the real server's chance is not known).
using System.Collections.Generic;
using System.Linq;
using Core.Message;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;

namespace GameServer
{
    internal sealed partial class Logic
    {
        private readonly Dictionary<int, FriendRaidData> _friendRaids = new Dictionary<int, FriendRaidData>();

        private Answer HandleFriendRaid(Connection connection, MessageBase request)
        {
            var account = connection.Account;
            FriendRaidData raid;
            if (request is PqCreateTutorialFriendRaid)
            {
                raid = NewRaid(EidTable.FriendRaid.Tutorial, account.Uid);
                raid.FinderRewardTaken = true;
                return Change(account.User, u => u.User.Tutorial |= UserTutorial.FriendRaid, new PrCreateTutorialFriendRaid { Instance = raid });
            }
            // (A login asks for the list before its user is made: no friend's raid yet.)
            if (request is PqGetFriendRaidInstanceList)
                return new Answer(Ok, new PrGetFriendRaidInstanceList { Instances = _friendRaids.Values
                    .Where(r => r.FinderUid == account.Uid || account.User?.Friends.ContainsKey(r.FinderUid) == true).ToList() });
            var get = request as PqGetFriendRaidInstance;
            if (get != null)
                return new Answer(Ok, new PrGetFriendRaidInstance { Instance = _friendRaids.GetValueOrDefault(get.InstanceId) });
            var start = request as PqStartFriendRaidGame;
            if (start != null && _friendRaids.TryGetValue(start.InstanceId, out raid))
            {
                if (account.User.User.RaidStamina < GameRule.Data.FriendRaidStaminaCost)
                    return new Answer((int)ResultCode.ParameterFail);
                _playing[account] = Stage.Table.TryGet(start.StageId);
                Participant(raid, account.Uid).TeamCharacterIds = account.User.Teams[start.TeamId].Members.Where(id => id != 0)
                    .Select(id => account.User.Items[id].CharacterId).ToList();
                return Change(account.User, u => u.SpendRaidStamina(GameRule.Data.FriendRaidStaminaCost), new PrStartFriendRaidGame { BossHp = raid.BossHp });
            }
            var finish = request as PqFinishFriendRaidGame;
            Stage stage;
            if (finish != null && _friendRaids.TryGetValue(finish.InstanceId, out raid) && _playing.Remove(account, out stage))
                return FinishFriendRaid(account, raid, stage, finish.AttackDamage);
            var quick = request as PqQuickPlayFriendRaid;
            if (quick != null && _friendRaids.TryGetValue(quick.InstanceId, out raid))
                return QuickPlayFriendRaid(account, raid, quick);
            return null;
        }

        // A new raid of the FriendRaid row found by the user, held in the list.
        private FriendRaidData NewRaid(int friendRaidId, int finderUid)
        {
            var raid = new FriendRaidData { Id = _friendRaids.Count + 1, FriendRaidId = friendRaidId, FinderUid = finderUid,
                StartTime = Clock.ServiceNow.AddHours(-1), FinishTime = Clock.ServiceNow.AddDays(1), BossHp = FriendRaid.Table[friendRaidId].BossMaxHp,
                Participants = new List<FriendRaidParticipant>() };
            _friendRaids.Add(raid.Id, raid);
            return raid;
        }

        // The raid that the user's won stage finds: the first row's when the user may play friend raids, has met them (the raid
        // tutorial done, where the tutorial runs) and has no open raid of its own.
        private FriendRaidData FoundRaid(int uid)
        {
            var user = Users(a => a.Uid == uid).First().User.User;
            if (!GameRule.Data.CanUserPlayFriendRaid(user) || GameRule.Data.EnableTutorial && (user.Tutorial & UserTutorial.FriendRaid) == 0
                || _friendRaids.Values.Any(r => r.FinderUid == uid && r.FinishTime > Clock.ServiceNow))
                return null;
            return NewRaid(FriendRaid.Table.Keys.Where(k => k != EidTable.FriendRaid.Tutorial).Min(), uid);
        }

        private Answer FinishFriendRaid(Account account, FriendRaidData raid, Stage stage, int damage)
        {
            var participant = Participant(raid, account.Uid);
            participant.PlayCount += 1;
            participant.Damage += damage;
            raid.BossHp = System.Math.Max(raid.BossHp - damage, 0);
            var felled = raid.BossHp == 0 && raid.FinisherUid == 0;
            if (felled)
            {
                raid.FinisherUid = account.Uid;
                raid.FinishTime = Clock.ServiceNow;
            }
            var reply = new PrFinishFriendRaidGame { RaidInstance = raid, RewardMores = new List<Goods>(),
                Rewards = stage.Rewards.Where(r => r.Probability >= 1f).Select(r => r.Goods).Concat(felled ? RaidRewards(raid, account.Uid) : new List<Goods>()).ToList() };
            return Change(account.User, u =>
            {
                foreach (var goods in reply.Rewards)
                    u.GainGoods(goods);
            }, reply);
        }

        // The quick play's damage, its play counted, the raid stage's sure rewards (and the raid's where the boss falls).
        private Answer QuickPlayFriendRaid(Account account, FriendRaidData raid, PqQuickPlayFriendRaid request)
        {
            var uc = account.User;
            var row = FriendRaid.Table[raid.FriendRaidId];
            var rule = GameRule.Data;
            if (uc.User.RaidStamina < rule.FriendRaidStaminaCost || uc.User.RemainingQuickPlayCount <= 0)
                return new Answer((int)ResultCode.ParameterFail);
            var items = uc.Teams[request.TeamId].Members.Where(id => id != 0).Select(id => uc.Items[id]).ToArray();
            var damage = rule.GetFriendRaidAttackDamage(rule.CalcFriendRaidDamage(request.StageId, new LeaderSkillItem[0], items, uc.User.Level, uc.User.MainTankId, uc.Tanks[uc.User.MainTankId].Level), row.BossMaxHp);
            damage = System.Math.Min(damage, raid.BossHp - row.BossMaxHp * rule.QuickPlayFriendRaidRequireHpPercent);
            Participant(raid, account.Uid).TeamCharacterIds = items.Select(i => i.CharacterId).ToList();
            _playing[account] = Stage.Table[request.StageId];
            var finish = FinishFriendRaid(account, raid, Stage.Table[request.StageId], (int)System.Math.Ceiling(damage));
            _playing.Remove(account);
            var finished = (PrFinishFriendRaidGame)finish.Message;
            var answer = Change(uc, u =>
            {
                u.SpendRaidStamina(rule.FriendRaidStaminaCost);
                u.User.RemainingQuickPlayCount -= 1;
            }, new PrQuickPlayFriendRaid { RaidInstance = finished.RaidInstance, Rewards = finished.Rewards, RewardMores = finished.RewardMores });
            answer.Extras.InsertRange(0, finish.Extras);
            return answer;
        }

        // The boss fallen: the raid's rewards of the finisher's roles; the other participants get theirs as posts.
        private List<Goods> RaidRewards(FriendRaidData raid, int uid)
        {
            foreach (var participant in raid.Participants.Where(p => p.Uid != uid))
            {
                var user = Users(a => a.Uid == participant.Uid).FirstOrDefault();
                foreach (var goods in user == null ? new List<Goods>() : RoleRewards(raid, participant.Uid))
                    user.User.GainPost(new UserPost(0, PostSendReason.Etc, default(System.DateTime), default(System.DateTime), goods));
            }
            return RoleRewards(raid, uid);
        }

        private static List<Goods> RoleRewards(FriendRaidData raid, int uid)
        {
            var row = FriendRaid.Table[raid.FriendRaidId];
            var rewards = raid.GetRewardTypes(uid).Where(t => t != FriendRaidRewardType.Finder || !raid.FinderRewardTaken)
                .Select(t => row.GetReward(t)).Where(g => g.Type != GoodsType.None).ToList();
            raid.FinderRewardTaken |= uid == raid.FinderUid;
            return rewards;
        }

        private static FriendRaidParticipant Participant(FriendRaidData raid, int uid)
        {
            var participant = raid.GetParticipantData(uid);
            if (participant == null)
                raid.Participants.Add(participant = new FriendRaidParticipant { Uid = uid });
            return participant;
        }
    }
}
