// Stand-in for the game server's friend and post answers: the users it holds searched by name and recommended (as friends,
// and as a coplay's adventurers: those who are not the user's friends), friend requests kept in memory (sent, received,
// accepted or declined), friends added and deleted on both sides, a user's digest and visit data from the user it holds,
// the plaza's gift setting, and posts taken (their goods to the user).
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
        // A friend request from one user to another (received, it is the other side's GroupRequested).
        private sealed class FriendRequest
        {
            public int From;
            public FriendRequestData.FriendRequest Data;
        }

        private readonly List<FriendRequest> _friendRequests = new List<FriendRequest>();

        private Answer HandleFriend(Connection connection, MessageBase request)
        {
            var account = connection.Account;
            var search = request as PqSearchUser;
            if (search != null)
                return new Answer(Ok, new PrSearchUser { ResultUserList = Users(a => a != account && a.User.User.Name == search.Name).Select(Digest).ToList() });
            if (request is PqSearchRecommendedUser)
                return new Answer(Ok, new PrSearchRecommendedUser { ResultUserList = Users(a => a != account && !account.User.Friends.ContainsKey(a.Uid)).Select(Digest).ToList() });
            if (request is PqSearchRecommendedAdventurer)
                return new Answer(Ok, new PrSearchRecommendedAdventurer { AdventurerList = Users(a => a != account && !account.User.Friends.ContainsKey(a.Uid)).Select(Digest).ToList() });
            var digests = request as PqGetUserDigests;
            if (digests != null)
                return new Answer(Ok, new PrGetUserDigests { UserDigestList = Users(a => digests.Uids.Contains(a.Uid)).Select(Digest)
                    .Concat(digests.Uids.Where(Npc.IsNpcUid).Select(uid => Npc.Table[Npc.GetIdFromUid(uid)].GetUserDigest())).ToList() });
            var visit = request as PqGetUserVisitData;
            if (visit != null)
                return VisitData(Users(a => a.Uid == visit.Uid).FirstOrDefault());
            if (request is PqReloadFriendData)
                lock (_friendRequests)
                    return new Answer(Ok, new PrReloadFriendData { FriendRequestData = new FriendRequestData
                    {
                        SentRequests = _friendRequests.Where(r => r.From == account.Uid).Select(r => r.Data).ToList(),
                        ReceivedRequests = _friendRequests.Where(r => r.Data.Uid == account.Uid)
                            .Select(r => new FriendRequestData.FriendRequest { RequestId = r.Data.RequestId, FriendRequestId = r.Data.FriendRequestId, Uid = r.From, Type = FriendRequestType.GroupRequested }).ToList(),
                    } });
            var add = request as PqAddFriendRequest;
            if (add != null)
                return AddFriendRequest(account, add);
            var confirm = request as PqConfirmFriendRequest;
            if (confirm != null)
                return ConfirmFriendRequest(account, confirm);
            var delete = request as PqDeleteFriend;
            if (delete != null)
                return SetFriend(account, Users(a => a.Uid == delete.FriendUid).FirstOrDefault(), false);
            var reward = request as PqSetDesiredFriendReward;
            if (reward != null)
                return Change(account.User, uc => uc.User.DesiredFriendRewardSetting = reward.Data);
            var take = request as PqTakePost;
            if (take != null)
                return TakePosts(account.User, take.PostIds ?? new List<int>());
            return null;
        }

        // The accounts with a user that match.
        private List<Account> Users(System.Func<Account, bool> match)
        {
            lock (_accountsByToken)
                return _accountsByToken.Values.Where(a => a.User != null && match(a)).ToList();
        }

        private static UserDigestData Digest(Account account)
        {
            var user = account.User.User;
            UserItem item;
            account.User.Items.TryGetValue(user.MainItemId, out item);
            return new UserDigestData
            {
                Uid = account.Uid, Name = user.Name, LastOnlineTime = account.LastLoginTime, Rank = user.Rank, Level = user.Level,
                VipLevel = user.VipLevel, MainStage = user.MainStage, MainTankId = user.MainTankId, Comment = user.Comment, MainItem = item,
            };
        }

        // The user's teams as the visit page shows them; an unknown user is refused.
        private static Answer VisitData(Account account)
        {
            if (account == null)
                return new Answer((int)ResultCode.UserNotFound);
            var uc = account.User;
            var digest = Digest(account);
            return new Answer(Ok, new PrGetUserVisitData { UserData = new UserVisitData
            {
                Uid = digest.Uid, Name = digest.Name, LastOnlineTime = digest.LastOnlineTime, Rank = digest.Rank, Level = digest.Level, VipLevel = digest.VipLevel,
                MainStage = digest.MainStage, MainTankId = digest.MainTankId, Comment = digest.Comment,
                Teams = uc.Teams.Select(t => new UserVisitData.Team
                {
                    TeamId = t.Key, Name = t.Value.Name,
                    Characters = t.Value.Members.Select(id => uc.Items.ContainsKey(id)
                        ? new UserVisitData.Team.Character { ItemId = id, CharacterId = uc.Items[id].CharacterId, Level = uc.Items[id].Level, PowerLevel = uc.Items[id].PowerLevel }
                        : new UserVisitData.Team.Character()).ToList(),
                }).ToList(),
            } });
        }

        // A request to a user who is not a friend yet and has none pending with this one.
        private Answer AddFriendRequest(Account account, PqAddFriendRequest request)
        {
            if (request.FriendUid == account.Uid)
                return new Answer((int)ResultCode.UserCannotAddOrDeleteMyself);
            if (!Users(a => a.Uid == request.FriendUid).Any())
                return new Answer((int)ResultCode.UserNotFound);
            if (account.User.Friends.ContainsKey(request.FriendUid))
                return new Answer((int)ResultCode.UserFriendAlreadyProceeded);
            lock (_friendRequests)
            {
                if (_friendRequests.Any(r => r.From == account.Uid && r.Data.Uid == request.FriendUid))
                    return new Answer((int)ResultCode.UserFriendAlreadySentReq);
                if (_friendRequests.Any(r => r.From == request.FriendUid && r.Data.Uid == account.Uid))
                    return new Answer((int)ResultCode.UserFriendAlreadyReceivedReq);
                var id = _friendRequests.Select(r => r.Data.RequestId).DefaultIfEmpty().Max() + 1;
                _friendRequests.Add(new FriendRequest { From = account.Uid, Data = new FriendRequestData.FriendRequest { RequestId = id, FriendRequestId = id, Uid = request.FriendUid, Type = request.Type } });
                return new Answer(Ok, new PrAddFriendRequest { RequestId = id, FriendRequestId = id });
            }
        }

        // A received request answered: gone, and if accepted the two users are friends.
        private Answer ConfirmFriendRequest(Account account, PqConfirmFriendRequest request)
        {
            lock (_friendRequests)
            {
                if (_friendRequests.RemoveAll(r => r.Data.RequestId == request.RequestId && r.Data.Uid == account.Uid && r.From == request.FriendUid) == 0)
                    return new Answer((int)ResultCode.FRIEND_REQUEST_ERROR_INVALID_REQUEST_ID);
            }
            return request.Ok ? SetFriend(account, Users(a => a.Uid == request.FriendUid).FirstOrDefault(), true) : new Answer(Ok);
        }

        // Two users made friends or no longer friends, on both sides; this user gets the change.
        private Answer SetFriend(Account account, Account friend, bool add)
        {
            if (friend == null)
                return new Answer((int)ResultCode.FriendNotFound);
            if (add)
                friend.User.Friends[account.Uid] = new UserFriend { RegisterTime = Clock.ServiceNow };
            else
                friend.User.Friends.Remove(account.Uid);
            return Change(account.User, uc =>
            {
                if (add)
                    uc.Friends[friend.Uid] = new UserFriend { RegisterTime = Clock.ServiceNow };
                else
                    uc.Friends.Remove(friend.Uid);
            });
        }

        // The posts named, taken: their goods to the user; a post not there, or one that the user can't take now, is an error.
        private Answer TakePosts(TrackableUserContext uc, List<int> postIds)
        {
            var reply = new PrTakePost { Rewards = new List<Goods>(), Errors = new List<PrTakePost.TakePostError>() };
            return Change(uc, u =>
            {
                foreach (var id in postIds)
                {
                    UserPost post;
                    var code = !u.Posts.TryGetValue(id, out post) || post.Goods.ShouldUseGainPost() ? ResultCode.ParameterFail : u.CheckGainGoods(post.Goods);
                    if (code != ResultCode.Ok)
                    {
                        reply.Errors.Add(new PrTakePost.TakePostError { PostId = id, Result = code });
                        continue;
                    }
                    u.GainGoods(post.Goods);
                    u.Posts.Remove(id);
                    reply.Rewards.Add(post.Goods);
                }
            }, reply);
        }
    }
}
