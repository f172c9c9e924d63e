/*
 * Describes one friend raid row and resolves what it refers to. The stage and boss monster are
 * looked up by id in their own tables on each access. Role rewards come from the Rewards map
 * through GetReward, which can merge several roles' rewards into one goods. The static Table holds
 * every row, keyed by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Model;
using Newtonsoft.Json;
using TemplateTable;

namespace GameCommon.Data
{
    // A friend raid row: the boss stage, its HP, how often one user may attack, and the rewards per role.
    public class FriendRaid
    {
        [EidCategory(EidHelper.Category.FriendRaid)]
        public int Id;
        public string Name;
        public FriendRaidType Type;
        public int Rank;
        [Ref(typeof(Stage))]
        public int StageId;
        [Ref(typeof(Monster))]
        public int MonsterId;
        public int BossMaxHp;
        public int MaxPlayCount;
        public TimeSpan CloseWaitingDuration;
        public Dictionary<FriendRaidRewardType, Goods> Rewards;

        public static FriendRaidTable Table;

        /// <summary>
        /// JsonIgnore keeps these lookups out of the row's JSON; only the id fields are stored.
        /// </summary>
        [JsonIgnore]
        public Stage Stage
        {
            get { return Stage.Table.TryGet(StageId); }
        }

        [JsonIgnore]
        public Monster BossMonster
        {
            get { return Monster.Table.TryGet(MonsterId); }
        }

        /// <summary>
        /// Each single-role reward is GetReward with one type, so a role absent from Rewards gives
        /// Goods.Empty.
        /// </summary>
        [JsonIgnore] public Goods FinderReward { get { return GetReward(FriendRaidRewardType.Finder); } }
        [JsonIgnore] public Goods ContributionReward { get { return GetReward(FriendRaidRewardType.Contribution); } }
        [JsonIgnore] public Goods FinisherReward { get { return GetReward(FriendRaidRewardType.Finisher); } }
        [JsonIgnore] public Goods ParticipantReward { get { return GetReward(FriendRaidRewardType.Participant); } }

        public int GetMaxPlayCount(TrackableUserContext uc)
        {
            return MaxPlayCount;
        }

        static readonly GoodsType[] AmountTypes =
        {
            GoodsType.Stamina, GoodsType.RaidStamina, GoodsType.Gold, GoodsType.Ruby, GoodsType.Fame,
            GoodsType.Medal, GoodsType.JackpotKey, GoodsType.QuickPlayTicket,
        };

        // The rewards of the given roles together: amounts of one kind (gold, ruby, ...) add up, else the first role's reward.
        public Goods GetReward(params FriendRaidRewardType[] types)
        {
            if (Rewards == null || types == null)
                return Goods.Empty;
            // Roles missing from Rewards are skipped, and a role listed twice is counted twice.
            // Order follows the types argument, so the first listed role that is present decides
            // the result's type and ValueExtra.
            var rewards = types.Where(Rewards.ContainsKey).Select(t => Rewards[t]).ToList();
            if (rewards.Count == 0)
                return Goods.Empty;
            var first = rewards[0];
            // Example: Finder Gold 100 and Participant Gold 50 give Gold 150, but Finder Gold 100
            // and a Participant reward bag give just the Gold 100.
            if (!AmountTypes.Contains(first.Type) || rewards.Any(r => r.Type != first.Type))
                return first;
            return new Goods(first.Type, rewards.Sum(r => r.Value), first.ValueExtra);
        }
    }

    public class FriendRaidTable : TemplateTable<int, FriendRaid>
    {
    }
}
