// Stand-in for the game server's answers to the social contents of issue 17's second half: a mission's reward taken
// (the goods its Mission row lists).
using System.Linq;
using GameCommon.Data;
using GameCommon.Message;
using GameCommon.Model;
using Core.Message;

namespace GameServer
{
    internal sealed partial class Logic
    {
        private Answer HandleGuild(Connection connection, MessageBase request)
        {
            var mission = request as PqTakeMissionReward;
            if (mission != null)
                return TakeMissionReward(connection.Account.User, mission.TargetMissionId);
            return null;
        }

        // An open mission that reached its goal gives its row's rewards and is completed.
        private Answer TakeMissionReward(TrackableUserContext uc, int missionId)
        {
            UserMission userMission;
            var mission = Mission.Table.TryGet(missionId);
            if (mission == null || !uc.Missions.TryGetValue(missionId, out userMission) || userMission.State != MissionState.Open || userMission.Progress < mission.Goal)
                return new Answer((int)ResultCode.MissionRewardAlreadyReceived);
            return Change(uc, u =>
            {
                foreach (var reward in mission.Rewards)
                    u.GainGoods(reward);
                u.Missions[missionId] = new UserMission(MissionState.Completed, userMission.Progress);
            }, new PrTakeMissionReward { Rewards = mission.Rewards.ToList() });
        }
    }
}
