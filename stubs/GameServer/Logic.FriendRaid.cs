// Stand-in for the game server's friend raids (MainScene_FriendRaid_List, MainScene_FriendRaid_Entrance,
// MainScene_Adventure_Team, GameScene): the raids it holds, each found by a user. The tutorial's raid
// (PqCreateTutorialFriendRaid) is found by the user as the client's offline branch makes it (raid 220099 for a day, its
// row's boss HP), the tutorial's step done with it (the client reports no other); the list holds the raids that the user
// or a friend found; a start spends GameRule's raid stamina, answers the boss HP and shows the team in the raid; a finish
// counts the user's play and the damage the client reports (where the boss falls, its finisher and finish time) and gives
// the raid stage's sure rewards. A won stage (finish or quick play) finds the raid the server's FoundFriendRaidId names,
// as a test sets it (the real server's chance is not known).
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
                raid = NewRaid(220099, account.Uid);
                raid.FinderRewardTaken = true;
                return Change(account.User, u => u.User.Tutorial |= UserTutorial.FriendRaid, new PrCreateTutorialFriendRaid { Instance = raid });
            }
            if (request is PqGetFriendRaidInstanceList)
                return new Answer(Ok, new PrGetFriendRaidInstanceList { Instances = _friendRaids.Values
                    .Where(r => r.FinderUid == account.Uid || account.User.Friends.ContainsKey(r.FinderUid)).ToList() });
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

        // The raid that the user's won stage finds: the server's FoundFriendRaidId, once (none when 0).
        private FriendRaidData FoundRaid(int uid)
        {
            var id = _server.FoundFriendRaidId;
            _server.FoundFriendRaidId = 0;
            return id == 0 ? null : NewRaid(id, uid);
        }

        private Answer FinishFriendRaid(Account account, FriendRaidData raid, Stage stage, int damage)
        {
            var participant = Participant(raid, account.Uid);
            participant.PlayCount += 1;
            participant.Damage += damage;
            raid.BossHp = System.Math.Max(raid.BossHp - damage, 0);
            if (raid.BossHp == 0 && raid.FinisherUid == 0)
            {
                raid.FinisherUid = account.Uid;
                raid.FinishTime = Clock.ServiceNow;
            }
            var reply = new PrFinishFriendRaidGame { RaidInstance = raid, RewardMores = new List<Goods>(),
                Rewards = stage.Rewards.Where(r => r.Probability >= 1f).Select(r => r.Goods).ToList() };
            return Change(account.User, u =>
            {
                foreach (var goods in reply.Rewards)
                    u.GainGoods(goods);
            }, reply);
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
