// Stand-in for the game server's answers about guilds and chat: the guilds it holds (create
// by GameRule's name rule and gold cost, search by name, recommend, join (at once where the guild approves automatically,
// else a join request its leader confirms or refuses), leave, a contribution of one of GameRule's contribution products
// for its reputation (refused when the user can't pay), the leader's notice, auto approval, kick and new leader, the
// guilds' digests, reputation ranking and members' endless scores), a chat channel and its messages, private channels
// with their users and the messages said there (sent again to a user who joins), private chat requests kept for the
// invited user (answered by it), a channel's users, and a mission's reward taken (the goods its Mission row lists).
using System.Collections.Generic;
using System.Linq;
using Core.Message;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using GameCommon.Utility;
using Newtonsoft.Json;

namespace GameServer
{
    internal sealed partial class Logic
    {
        private long _lastPrivateChatRequest;
        private readonly Dictionary<long, HashSet<int>> _privateChannelUsers = new Dictionary<long, HashSet<int>>();
        private readonly Dictionary<string, List<MessageBase>> _privateChatMessages = new Dictionary<string, List<MessageBase>>();
        private readonly List<KeyValuePair<int, PrivateChatRequest>> _privateChatRequests = new List<KeyValuePair<int, PrivateChatRequest>>();
        private readonly Dictionary<int, GuildDigestData> _guilds = new Dictionary<int, GuildDigestData>();
        private readonly Dictionary<int, List<GuildMemberDigest>> _guildMembers = new Dictionary<int, List<GuildMemberDigest>>();
        private readonly List<KeyValuePair<int, GuildJoinRequest>> _guildJoinRequests = new List<KeyValuePair<int, GuildJoinRequest>>();

        private Answer HandleGuild(Connection connection, MessageBase request)
        {
            var account = connection.Account;
            if (account == null || account.User == null)
                return null;
            var mission = request as PqTakeMissionReward;
            if (mission != null)
                return TakeMissionReward(account.User, mission.TargetMissionId);
            var chat = request as PqSendChatMessage;
            if (request is PqJoinChatChannel)
                return new Answer(Ok, new PrJoinChatChannel { Channel = 1, GuildChannel = account.User.User.GuildId });
            if (chat != null)
                return SendChatMessage(account, chat);
            var privateChat = HandlePrivateChat(account, request);
            if (privateChat != null)
                return privateChat;
            var create = request as PqCreateGuild;
            var join = request as PqJoinGuild;
            var search = request as PqSearchGuild;
            var members = request as PqGetGuildMembers;
            var contribute = request as PqContributeToGuild;
            lock (_guilds)
            {
                if (create != null)
                    return CreateGuild(account, create.Name);
                if (join != null)
                    return JoinGuild(account, join.GuildId);
                if (search != null)
                    return new Answer(Ok, new PrSearchGuild { GuildList = _guilds.Values.Where(g => g.Name.Contains(search.Name)).ToList() });
                if (request is PqGetRecommendedGuild)
                    return new Answer(Ok, new PrGetRecommendedGuild { GuildDigestDatas = _guilds.Values.Where(g => g.GuildId != account.User.User.GuildId).ToList() });
                if (members != null && _guilds.ContainsKey(members.GuildId))
                    return new Answer(Ok, new PrGetGuildMembers { GuildMembers = _guildMembers[members.GuildId] });
                if (request is PqGetGuildData && _guilds.ContainsKey(account.User.User.GuildId))
                    return new Answer(Ok, new PrGetGuildData { Guild = _guilds[account.User.User.GuildId], GuildMembers = _guildMembers[account.User.User.GuildId],
                        JoinRequests = _guildJoinRequests.Where(r => r.Key == account.User.User.GuildId).Select(r => r.Value).ToList() });
                if (request is PqGetGuildData)
                    return new Answer(Ok, new PrGetGuildData { UserJoinRequests = _guildJoinRequests.Where(r => r.Value.MemberUid == account.Uid)
                        .Select(r => new GuildUserJoinRequest { GuildId = r.Key, RequestTime = r.Value.RequestTime }).ToList() });
                if (request is PqLeaveGuild && _guilds.ContainsKey(account.User.User.GuildId))
                {
                    var guild = _guilds[account.User.User.GuildId];
                    _guildMembers[guild.GuildId].RemoveAll(m => m.Uid == account.Uid);
                    guild.MemberCount--;
                    return Change(account.User, uc => (uc.User.GuildId, uc.User.GuildLevel) = (0, 0));
                }
                if (contribute != null)
                    return Contribute(account, contribute.Goods);
                return ManageGuild(account, request);
            }
        }

        // The guilds named, their reputation ranking and their members' endless scores (the max distance each user holds, the
        // guild's score their sum); a join request cancelled; and what the guild's leader manages: the notice, the auto
        // approval, a join request confirmed (the user joins) or refused, a member kicked, the leadership handed over (each
        // change pushed to the leader as PcNoticeGuildContextChanged).
        private Answer ManageGuild(Account account, MessageBase request)
        {
            var digests = request as PqGetGuildDigests;
            if (digests != null)
                return new Answer(Ok, new PrGetGuildDigests { GuildList = _guilds.Values.Where(g => digests.GuildIdList.Contains(g.GuildId)).ToList() });
            var ranking = request as PqGetGuildReputationRanking;
            if (ranking != null)
            {
                var index = _guilds.Values.OrderByDescending(g => g.Reputation).ToList().FindIndex(g => g.GuildId == ranking.GuildId);
                return new Answer(Ok, new PrGetGuildReputationRanking { Ranking = index < 0 ? null : index });
            }
            var scores = request as PqGetGuildMemberScores;
            if (scores != null && _guildMembers.ContainsKey(scores.GuildId))
            {
                var memberScores = Users(a => _guildMembers[scores.GuildId].Any(m => m.Uid == a.Uid))
                    .Select(a => new EndlessScore { Uid = a.Uid, WeeklyMaxDistance = a.User.User.EndlessMaxDistance }).ToList();
                return new Answer(Ok, new PrGetGuildMemberScores { GuildScore = memberScores.Sum(m => m.WeeklyMaxDistance), MemberScores = memberScores });
            }
            var cancel = request as PqCancelGuildJoinRequest;
            if (cancel != null)
                return new Answer(_guildJoinRequests.RemoveAll(r => r.Key == cancel.GuildId && r.Value.MemberUid == account.Uid) == 0 ? (int)ResultCode.GuildNotExist : Ok);
            var notice = request as PqSetGuildNotice;
            var approval = request as PqSetGuildAutoApproval;
            var confirm = request as PqConfirmGuildMemberRequest;
            var kick = request as PqKickGuildMember;
            var leader = request as PqSetGuildLeader;
            GuildDigestData guild;
            if (notice == null && approval == null && confirm == null && kick == null && leader == null)
                return null;
            if (!_guilds.TryGetValue(account.User.User.GuildId, out guild) || guild.LeaderUid != account.Uid)
                return new Answer((int)ResultCode.GuildNotMember);
            var members = _guildMembers[guild.GuildId];
            if (notice != null)
                guild.Notice = notice.Notice;
            if (approval != null)
                guild.AutoApproval = approval.AutoApproval;
            var target = Users(a => a.Uid == (confirm != null ? confirm.Uid : kick != null ? kick.TargetUid : leader != null ? leader.LeaderUid : 0)).FirstOrDefault();
            if ((confirm != null && _guildJoinRequests.RemoveAll(r => r.Key == guild.GuildId && r.Value.MemberUid == confirm.Uid) == 0)
                || ((kick != null || leader != null) && (target == null || !members.Any(m => m.Uid == target.Uid))))
                return new Answer((int)ResultCode.GuildNotMember);
            if (confirm != null && confirm.Ok && (target == null || target.User.User.GuildId != 0))
                return new Answer((int)ResultCode.GuildAlreadyJoined);
            if (confirm != null && confirm.Ok)
                AddGuildMember(target, guild);
            if (kick != null)
            {
                members.RemoveAll(m => m.Uid == target.Uid);
                guild.MemberCount--;
                (target.User.User.GuildId, target.User.User.GuildLevel) = (0, 0);
            }
            if (leader != null)
                guild.LeaderUid = target.Uid;
            var answer = new Answer(Ok);
            answer.Pushes.Add(new PcNoticeGuildContextChanged { GuildDigestData = guild, GuildMembers = members });
            return answer;
        }

        private Answer CreateGuild(Account account, string name)
        {
            var rule = GameRule.Data;
            if (NameChecker.Check(name, rule.GuildNameMinLength, rule.GuildNameMaxLength) != NameChecker.Result.Ok)
                return new Answer((int)ResultCode.GuildNameInvalid);
            if (_guilds.Values.Any(g => g.Name == name))
                return new Answer((int)ResultCode.GuildNameDuplicate);
            if (account.User.User.Gold < rule.CreateGuildGoldCost)
                return new Answer((int)ResultCode.NotEnoughGold);
            var guild = new GuildDigestData { GuildId = _guilds.Count + 1, Name = name, LeaderUid = account.Uid, Notice = string.Empty, Level = 1 };
            _guilds.Add(guild.GuildId, guild);
            _guildMembers.Add(guild.GuildId, new List<GuildMemberDigest> { new GuildMemberDigest { Uid = account.Uid, RegisterTime = System.DateTime.UtcNow } });
            guild.MemberCount = 1;
            return Change(account.User, uc =>
            {
                uc.User.Gold -= rule.CreateGuildGoldCost;
                (uc.User.GuildId, uc.User.GuildLevel) = (guild.GuildId, guild.Level);
            }, new PrCreateGuild { GuildDigestData = guild, GuildMembers = _guildMembers[guild.GuildId] });
        }

        private Answer JoinGuild(Account account, int guildId)
        {
            GuildDigestData guild;
            if (account.User.User.GuildId != 0)
                return new Answer((int)ResultCode.GuildAlreadyJoined);
            if (!_guilds.TryGetValue(guildId, out guild))
                return new Answer((int)ResultCode.ParameterFail);
            if (!guild.AutoApproval)
            {
                if (_guildJoinRequests.Any(r => r.Key == guildId && r.Value.MemberUid == account.Uid))
                    return new Answer((int)ResultCode.GuildAlreadyRequested);
                _guildJoinRequests.Add(new KeyValuePair<int, GuildJoinRequest>(guildId, new GuildJoinRequest { MemberUid = account.Uid, RequestTime = Clock.ServiceNow }));
                return new Answer(Ok);
            }
            return Change(account.User, uc => AddGuildMember(account, guild), new PrJoinGuild { GuildDigestData = guild, GuildMembers = _guildMembers[guildId] });
        }

        private void AddGuildMember(Account account, GuildDigestData guild)
        {
            _guildMembers[guild.GuildId].Add(new GuildMemberDigest { Uid = account.Uid, RegisterTime = System.DateTime.UtcNow });
            guild.MemberCount++;
            (account.User.User.GuildId, account.User.User.GuildLevel) = (guild.GuildId, guild.Level);
        }

        // One of GameRule's contribution products (the free one once a day): its goods are spent and its reputation added
        // to the guild and to the member's contribution (pushed to the user); goods the user can't pay are refused
        // (NotEnoughGold, or SpendRuby's refusal as NotEnoughRuby).
        private Answer Contribute(Account account, Goods goods)
        {
            var product = GameRule.Data.GuildContributionProducts.FirstOrDefault(p => p.Goods.Type == goods.Type && p.Goods.Value == goods.Value);
            GuildDigestData guild;
            if (product == null || !_guilds.TryGetValue(account.User.User.GuildId, out guild))
                return new Answer((int)ResultCode.GuildContributionInvalidGoods);
            if (goods.Type == GoodsType.Gold && account.User.User.Gold < goods.Value)
                return new Answer((int)ResultCode.NotEnoughGold);
            var paid = true;
            var answer = Change(account.User, uc =>
            {
                if (goods.Type == GoodsType.Invalid)
                    uc.IncreaseGuildFreeContributionCount();
                else if (goods.Type == GoodsType.Gold)
                    uc.User.Gold -= goods.Value;
                else
                    paid = uc.SpendRuby(goods.Value);
            });
            if (!paid)
                return new Answer((int)ResultCode.NotEnoughRuby);
            guild.Reputation += product.Reputation;
            _guildMembers[guild.GuildId].First(m => m.Uid == account.Uid).Contribution += product.Reputation;
            answer.Pushes.Add(new PcNoticeGuildContextChanged { GuildDigestData = guild, GuildMembers = _guildMembers[guild.GuildId] });
            return answer;
        }

        // A chat message comes back to its sender in its channel (the stand-in holds no other connection of that channel);
        // one said in a private channel is kept for who joins it later.
        private Answer SendChatMessage(Account account, PqSendChatMessage request)
        {
            var info = new ChatMessageInfo { Type = ChatMessageType.UserChat, Uid = account.Uid, Name = account.User.User.Name, Message = request.Message };
            var answer = new Answer(Ok);
            answer.Pushes.Add(new PcRecvChatMessage { Channel = request.Channel, ChatMessageInfo = JsonConvert.SerializeObject(info) });
            lock (_privateChannelUsers)
                if (request.Channel.IsPrivateChannel())
                    PrivateChatMessages(request.Channel).AddRange(answer.Pushes);
            return answer;
        }

        private List<MessageBase> PrivateChatMessages(string channel)
        {
            List<MessageBase> messages;
            if (!_privateChatMessages.TryGetValue(channel, out messages))
                _privateChatMessages.Add(channel, messages = new List<MessageBase>());
            return messages;
        }

        // Private channels: created with their creator in, joined (the messages said there sent again), left; a request
        // to join one kept for the invited user until it answers; a private or guild channel's users.
        private Answer HandlePrivateChat(Account account, MessageBase request)
        {
            var join = request as PqJoinPrivateChatChannel;
            var leave = request as PqLeavePrivateChatChannel;
            var add = request as PqAddPrivateChatRequest;
            var confirm = request as PqConfirmPrivateChatRequest;
            var users = request as PqGetChatChannelUsers;
            lock (_privateChannelUsers)
            {
                if (request is PqCreatePrivateChatChannel)
                {
                    var channel = _privateChannelUsers.Count + 1L;
                    _privateChannelUsers.Add(channel, new HashSet<int> { account.Uid });
                    return new Answer(Ok, new PrCreatePrivateChatChannel { Channel = channel });
                }
                if (join != null && _privateChannelUsers.ContainsKey(join.Channel))
                {
                    _privateChannelUsers[join.Channel].Add(account.Uid);
                    var answer = new Answer(Ok, new PrJoinPrivateChatChannel { UserCount = _privateChannelUsers[join.Channel].Count });
                    answer.Pushes.AddRange(PrivateChatMessages(join.Channel.GetPrivateChannelName()));
                    return answer;
                }
                if (leave != null && _privateChannelUsers.ContainsKey(leave.Channel))
                    _privateChannelUsers[leave.Channel].Remove(account.Uid);
                if (add != null && _privateChannelUsers.ContainsKey(add.Channel))
                    _privateChatRequests.Add(new KeyValuePair<int, PrivateChatRequest>(add.Uid, new PrivateChatRequest
                    {
                        RequestId = ++_lastPrivateChatRequest, Channel = add.Channel, Uid = account.Uid, UserCount = _privateChannelUsers[add.Channel].Count,
                    }));
                if (request is PqGetPrivateChatRequests)
                    return new Answer(Ok, new PrGetPrivateChatRequests { Requests = _privateChatRequests.Where(r => r.Key == account.Uid).Select(r => r.Value).ToList() });
                if (confirm != null && _privateChatRequests.RemoveAll(r => r.Key == account.Uid && r.Value.RequestId == confirm.RequestId) == 0)
                    return new Answer((int)ResultCode.ParameterFail);
                if (users != null && users.Type == ChatChannelType.Private && _privateChannelUsers.ContainsKey(users.Channel))
                    return new Answer(Ok, new PrGetChatChannelUsers { Uids = _privateChannelUsers[users.Channel] });
            }
            lock (_guilds)
                if (users != null && users.Type == ChatChannelType.Guild && _guildMembers.ContainsKey((int)users.Channel))
                    return new Answer(Ok, new PrGetChatChannelUsers { Uids = new HashSet<int>(_guildMembers[(int)users.Channel].Select(m => m.Uid)) });
            return null;
        }

        // A completed mission (its goal reached) gives its row's rewards, and its reward is taken.
        private Answer TakeMissionReward(TrackableUserContext uc, int missionId)
        {
            UserMission userMission;
            var mission = Mission.Table.TryGet(missionId);
            if (mission == null || !uc.Missions.TryGetValue(missionId, out userMission) || userMission.State != MissionState.Completed)
                return new Answer((int)ResultCode.MissionRewardAlreadyReceived);
            return Change(uc, u =>
            {
                foreach (var reward in mission.Rewards)
                    u.GainGoods(reward);
                u.Missions[missionId] = new UserMission(MissionState.RewardReceived, userMission.Progress);
            }, new PrTakeMissionReward { Rewards = mission.Rewards.ToList() });
        }
    }
}
