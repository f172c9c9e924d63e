using System;

namespace GameCommon.Data
{
    // Entity ids: the category in the leading digits, the data in the trailing ones. Six-digit ids
    // (categories below 100) keep 4 digits of data (stage 200101 = Stage 20, data 0101); eight-digit
    // ids (categories from 100) keep 5 (character 10003621 = Character 100, data 03621). A character's
    // last digit is its evolution step (from 1), the one before it its element.
    public static class EidHelper
    {
        public enum Category
        {
            None = 0,
            ActiveSkill = 11,
            ShootingSkill = 12,
            Awakening = 13,
            LeaderSkill = 14,
            Shooter = 15,
            UserLevel = 16,
            Tank = 18,
            Stage = 20,
            Region = 20,
            RewardBag = 21,
            FriendRaid = 22,
            Mission = 23,
            Npc = 24,
            ShopProduct = 30,
            Gacha = 31,
            CharacterPickTicket = 32,
            Character = 100,
            Monster = 200,
            SoulStone = 500,
        }

        const int SmallDataRange = 10000;
        const int LargeDataRange = 100000;
        const int LargeCategoryMin = 100;
        const int TestMissionDataMin = 9000;

        static int DataRange(int category)
        {
            return category >= LargeCategoryMin ? LargeDataRange : SmallDataRange;
        }

        static int DataRangeOfId(int id)
        {
            return id >= LargeCategoryMin * LargeDataRange ? LargeDataRange : SmallDataRange;
        }

        public static int MakeId(Category category, int data)
        {
            var range = DataRange((int)category);
            if (data < 0 || data >= range)
                throw new ArgumentOutOfRangeException("data", data, "out of the data range of " + category);
            return (int)category * range + data;
        }

        public static int GetData(this int id)
        {
            return id % DataRangeOfId(id);
        }

        public static int GetActiveSkillId(this int characterId)
        {
            var character = Character.Table == null ? null : Character.Table.TryGet(characterId);
            return character == null ? 0 : character.ActiveSkillId;
        }

        public static int MakeUserLevelId(int level)
        {
            return MakeId(Category.UserLevel, level);
        }

        // A stage's region: the stage id with its last two digits cleared (200101 -> 200100).
        public static int GetRegionId(this int stageId)
        {
            return stageId / 100 * 100;
        }

        // Test missions take the data block from 9000.
        public static bool IsTestMission(int missionId)
        {
            return GetData(missionId) >= TestMissionDataMin;
        }

        public static int GetElement(int characterId)
        {
            return characterId / 10 % 10;
        }

        public static int GetBaseCharacterId(int characterId)
        {
            return characterId - characterId % 10 + 1;
        }

        public static int GetPreviousCharacter(int characterId)
        {
            return characterId % 10 > 1 ? characterId - 1 : 0;
        }

        public static int GetElementConvertedCharacterId(int characterId, CharacterElement element)
        {
            return characterId - GetElement(characterId) * 10 + (int)element * 10;
        }

        public static int GetCharacterIdFromSoulStoneId(int soulStoneId)
        {
            return MakeId(Category.Character, GetData(soulStoneId));
        }
    }
}
