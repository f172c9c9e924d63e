/*
 * Gathers fixed integer ids for awakening materials, pick tickets, regions, shop products and
 * stages as constants in nested static classes, so other code can compare table ids against named
 * values. Only the awakening group holds logic: it turns a material id into the skill type that
 * material raises.
 */
namespace GameCommon.Data
{
    public static class EidTable
    {
        public static class Awakening
        {
            public const int LegendMaterialId = 10011011;
            public const int AttackPowerUpMaterialId = 10015011;
            public const int AttackPowerMultiplyUpMaterialId = 10015111;
            public const int SkillUpMaterialId = 10015211;
            public const int LeaderSkillUpMaterialId = 10015311;

            /// <summary>
            /// Maps the four skill material ids to their AwakeningSkillType, and every other id,
            /// LegendMaterialId included, returns None. For example, 10015211 gives SkillUp and
            /// 10011011 gives None, so a caller can test for None to tell skill materials from
            /// other ids.
            /// </summary>
            public static AwakeningSkillType GetSkillTypeById(int materialId)
            {
                // The case labels require these ids to remain const, so turning them into readonly
                // fields would stop this switch from compiling.
                switch (materialId)
                {
                case AttackPowerUpMaterialId:
                    return AwakeningSkillType.AttackPowerUp;
                case AttackPowerMultiplyUpMaterialId:
                    return AwakeningSkillType.AttackPowerMultiplyUp;
                case SkillUpMaterialId:
                    return AwakeningSkillType.SkillUp;
                case LeaderSkillUpMaterialId:
                    return AwakeningSkillType.LeaderSkillUp;
                default:
                    return AwakeningSkillType.None;
                }
            }
        }

        public static class CharacterPickTicket
        {
            // 1번째 캐릭터 뽑기권
            public const int FirstPickTicket = 320001;
        }

        public static class FriendRaid
        {
            public const int Tutorial = 220099;
        }

        public static class Region
        {
            public const int FirstRegion = 200100;
            public const int FirstSuperiorRegion = 206000;
            public const int Horde = 208000;
            public const int GoldMine = 208100;
            public const int Goddess = 208700;
            public const int FriendRaid = 209000;
            public const int Endless = 209100;
        }

        public static class ShopProduct
        {
            public const int Ruby = 300107;
            public const int RubySubscriptionPackage = 300192;
            public const int GrowPackage = 300193;
            public const int RefillStamina = 300201;
            public const int InventorySize = 300202;
            public const int ResetFriendsCoolTime = 300203;
            public const int ResetRegionPlayCount = 300204;
            public const int RechargeQuickPlayCount = 300205;
            public const int Gold = 300206;
            public const int NameTicket = 300207;

            /// <summary>
            /// The gacha ids are not in numeric order. The ruby pair is 300301 and 300305, and the
            /// fame pair is 300302 and 300303.
            /// </summary>
            public const int RubyGacha = 300301;
            public const int RubyGachaMultiple = 300305;

            public const int FameGacha = 300302;
            public const int FameGachaMultiple = 300303;
            public const int JackpotBox = 300304;

            public const int MedalGachaMultiple = 300325;
            public const int ContinueGame = 300403;
            public const int RewardAdditional = 300404;
        }

        public static class Stage
        {
            /// <summary>
            /// Stage ids sit numerically beside the Region ids, such as FirstStage 200101 next to
            /// FirstRegion 200100, so a bare number does not show which table it belongs to.
            /// </summary>
            public const int IntroStage = 200001;
            public const int FirstStage = 200101;
            public const int FirstSuperiorStage = 206001;
            public const int FirstHordeStage = 208001;
            public const int EndlessStage = 209101;
        }
    }
}
