/*
 * Classifies mission types so callers can tell which missions read their Parameters as a region
 * type followed by a stage or region id.
 */
namespace GameCommon.Data
{
    public static class MissionTypeExtensions
    {
        // Missions whose Parameters are [RegionType, stage or region id, ...].
        public static bool IsStageType(this MissionType type)
        {
            switch (type)
            {
                case MissionType.StageClear:
                case MissionType.StagePlay:
                case MissionType.StageNoFriendClear:
                case MissionType.StageNoDamageClear:
                case MissionType.StageNoSkillClear:
                case MissionType.StageInTimeClear:
                case MissionType.StageAutoPlayClear:
                case MissionType.RegionAllClear:
                    // RegionAllClear counts as a stage type too; every unlisted mission type
                    // returns false.
                    return true;
                default:
                    return false;
            }
        }
    }
}
