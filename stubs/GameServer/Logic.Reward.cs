// Stand-in for the game server's rewards around play: the missions a stage moves (Mission rows of Parameters [region
// type, stage or region id]: StagePlay at each start, StageClear at each win, RegionAllClear at a region's clear; moved by
// UserExtensions.AddMissionProgress), the coplay gift (a guild member's or an adventurer's win offers the coplayer's
// desired gifts, GameRule.GetDesiredFriendRewardIndices, as ResultScene gives them; PqEndGame's choice goes to the
// coplayer as a post from the user), the day change (GameRule's daily jackpot key, UserExtensions.TakeDailyJackpotKey,
// the next day of the user support and special attendance festivals with its rewards as posts, and the next day of the
// visit festival with its rewards) and the jackpot box (one of its items drawn by their Probability weights, the box's
// count down by one, a new box after the last or a jackpot).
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
        private readonly Dictionary<Account, KeyValuePair<CoplayType, int>> _coplays = new Dictionary<Account, KeyValuePair<CoplayType, int>>();
        private int _jackpotBoxCount = -1;

        private Answer HandleReward(Connection connection, MessageBase request)
        {
            var account = connection.Account;
            var end = request as PqEndGame;
            if (end == null)
                return null;
            var indices = FriendRewardIndices(account);
            KeyValuePair<CoplayType, int> coplay;
            _coplays.Remove(account, out coplay);
            if (end.FriendRewardIndex < 0 || indices.Count == 0)
                return new Answer(Ok);
            // The slot chosen (ResultScene_FriendRewardDialog: the indices in turn), its special or plain gift.
            var goods = GameRule.Data.FriendRewardTable[indices[end.FriendRewardIndex % indices.Count]][end.IsSpecial ? 1 : 0];
            Users(a => a.Uid == coplay.Value).First().User.GainPost(new UserPost(account.Uid,
                end.IsSpecial ? PostSendReason.BySpecialFriend : PostSendReason.ByGood, default(System.DateTime), default(System.DateTime), goods, end.Comment));
            return end.IsSpecial ? Change(account.User, u => u.User.SpecialFriendRewardSendCount += 1) : new Answer(Ok);
        }

        // The open missions of the type that a play of the stage moves, by the game's rule (UserExtensions.AddMissionProgress: up
        // to their goal, then completed, their next mission opened; their reward then taken, PqTakeMissionReward).
        private static void StageMissions(TrackableUserContext uc, Stage stage, MissionType type)
        {
            foreach (var id in uc.Missions.Where(m => m.Value.State == MissionState.Open).Select(m => m.Key).ToList())
            {
                var m = Mission.Table[id];
                if (m.Type == type && (m.RegionType == RegionType.None || m.RegionType == stage.ParentRegion.Type)
                    && (m.StageId == stage.Id || m.StageId == 0 && (m.RegionId == 0 || m.RegionId == stage.ParentRegion.Id)))
                    uc.AddMissionProgress(id, 1);
            }
        }

        // A started or quick-played stage's coplayer, kept for its finish and end.
        private void StartCoplay(Account account, CoplayType type, int uid)
        {
            _coplays[account] = new KeyValuePair<CoplayType, int>(type, uid);
        }

        // The gifts a won stage offers for its coplayer: none for a friend (the result offers a friend request) or no coplayer.
        private List<int> FriendRewardIndices(Account account)
        {
            KeyValuePair<CoplayType, int> coplay;
            if (!_coplays.TryGetValue(account, out coplay) || coplay.Key == CoplayType.None || coplay.Key == CoplayType.Group)
                return new List<int>();
            var friend = Users(a => a.Uid == coplay.Value).FirstOrDefault();
            return friend == null ? new List<int>() : GameRule.Data.GetDesiredFriendRewardIndices(friend.User.User.DesiredFriendRewardSetting);
        }

        // A new day: its jackpot key as a post, the next day of the user support and special attendance festivals of the user's
        // country (up to their last) with that day's rewards as posts (their dialogs: "선물은 우편함에서 확인하세요"), the visit
        // festival's next day (after its last, the first) and that day's rewards.
        private static void DayChange(TrackableUserContext uc)
        {
            uc.User.DayChangeTime = Clock.ServiceNow;
            uc.TakeDailyJackpotKey();
            var support = GameData.FestivalManager.UserSupport.GetFestivalNewUserSupport(uc);
            if (support != null && uc.User.FestivalNewUserSupportProgress < support.DailyRewards.Length)
            {
                var reward = support.DailyRewards[uc.User.FestivalNewUserSupportProgress++];
                DayRewardPosts(uc, support.Name, reward.Rewards, reward.ConvertToUserElement);
            }
            var custom = GameData.FestivalManager.CustomVisitContext.GetFestival(uc);
            if (custom != null && uc.User.FestivalCustomVisitProgress < custom.DailyRewards.Length)
            {
                var reward = custom.DailyRewards[uc.User.FestivalCustomVisitProgress++];
                DayRewardPosts(uc, custom.Name, reward.Rewards, reward.ConvertToUserElement);
            }
            var visit = GameData.FestivalManager.VisitContext.GetFestival(uc);
            if (visit == null)
                return;
            var day = uc.User.FestivalVisitProgress % visit.Rewards.Length;
            uc.User.FestivalVisitProgress = (byte)(day + 1);
            var rewards = visit.GetRewards(day);
            foreach (var goods in visit.GetBonusToday(uc.User.VipLevel, day) ? rewards.Concat(rewards) : rewards)
                uc.GainGoods(goods);
        }

        // A festival day's rewards as posts that name the festival (a character in the element of the user's first one where the
        // day says so).
        private static void DayRewardPosts(TrackableUserContext uc, string festival, Goods[] rewards, bool convertToUserElement)
        {
            foreach (var goods in rewards)
                uc.GainPost(new UserPost(0, PostSendReason.Etc, default(System.DateTime), default(System.DateTime),
                    convertToUserElement ? goods.ConvertElementOrNot(uc.GetFirstGivenCharacterElement()) : goods, festival));
        }

        // An item of the box drawn by the weights of its rows.
        private Goods DrawJackpotBox(FestivalJackpotBox box)
        {
            var items = box.JackpotItems.Concat(box.NormalItems).ToList();
            var pick = (float)_random.NextDouble() * items.Sum(i => i.Probability);
            var goods = items.Last().Goods;
            foreach (var item in items)
                if ((pick -= item.Probability) < 0)
                {
                    goods = item.Goods;
                    break;
                }
            _jackpotBoxCount = JackpotBoxCount(box) - 1;
            if (_jackpotBoxCount == 0 || box.JackpotItems.Any(j => j.Goods.Equals(goods)))
                _jackpotBoxCount = box.TotalItemCount;
            return goods;
        }

        private int JackpotBoxCount(FestivalJackpotBox box)
        {
            return _jackpotBoxCount < 0 ? box.TotalItemCount : _jackpotBoxCount;
        }
    }
}
