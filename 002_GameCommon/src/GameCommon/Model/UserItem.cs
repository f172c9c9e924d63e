// A character card the user owns. Values in the user context are not changed in place: the Set/Gain
// methods return a changed copy, which the caller stores back so that the dictionary tracks it.
using System;
using GameCommon.Data;
using ProtoBuf;

namespace GameCommon.Model
{
    /// <summary>
    /// Protobuf writes the numbered properties. Record equality compares all of them, so two items
    /// that differ only in Time are not equal.
    /// </summary>
    [ProtoContract]
    public record UserItem
    {
        /// <summary>
        /// Bit 0 of Flag marks a protected card. SetProtected leaves the other Flag bits untouched.
        /// </summary>
        private const byte ProtectedFlag = 1 << 0;

        [ProtoMember(1)] public DateTime Time { get; set; }
        [ProtoMember(2)] public int CharacterId { get; set; }
        [ProtoMember(3)] public byte Flag { get; set; }
        [ProtoMember(4)] public short Level { get; set; }
        [ProtoMember(5)] public int Exp { get; set; }
        [ProtoMember(6)] public short PowerLevel { get; set; }
        [ProtoMember(7)] public byte Transcendence { get; set; }
        [ProtoMember(8)] public int TranscendenceExp { get; set; }
        [ProtoMember(9)] public int AwakeningData { get; set; }

        /// <summary>
        /// This gives the serializer an empty instance whose properties it then sets.
        /// </summary>
        public UserItem()
        {
        }

        public UserItem(DateTime time, int characterId, byte flag, short level, int exp, short powerLevel,
                        byte transcendence, int transcendenceExp, int awakeningData)
        {
            Time = time;
            CharacterId = characterId;
            Flag = flag;
            Level = level;
            Exp = exp;
            PowerLevel = powerLevel;
            Transcendence = transcendence;
            TranscendenceExp = transcendenceExp;
            AwakeningData = awakeningData;
        }

        public Character Character
        {
            // This is null when the character table is not loaded. The properties below check for
            // null before using it.
            get { return Character.Table != null ? Character.Table.TryGet(CharacterId) : null; }
        }

        // Each transcendence raises the level cap.
        public short MaxLevel
        {
            get
            {
                var c = Character;
                // For example, a base max of 50, transcendence 2 and factor 5 give 60. Without a
                // character row, only the transcendence part remains. The cast to short truncates
                // any sum above 32767.
                return (short)((c != null ? c.MaxLevel : 0) + Transcendence * GameRule.Data.TranscendenceLevelFactor);
            }
        }

        public bool IsProtected
        {
            get { return (Flag & ProtectedFlag) != 0; }
        }

        public LeaderSkillItem[] LeaderSkillItems
        {
            get
            {
                var c = Character;
                return c != null ? c.GetLeaderSkillItems(AwakeningData) : null;
            }
        }

        public int AwakeningCount
        {
            // AwakeningData is one packed int that GameRule reads and writes. This type never
            // touches its bits itself.
            get { return GameRule.Data.GetAwakeningCount(AwakeningData); }
        }

        public int GetAwakeningId(int slotId)
        {
            return GameRule.Data.GetAwakeningId(AwakeningData, slotId);
        }

        public float GetAwakeningValue(AwakeningSkillType skillType)
        {
            return GameRule.Data.GetAwakeningValue(AwakeningData, skillType);
        }

        public UserItem SetTime(DateTime time)
        {
            return this with { Time = time };
        }

        public UserItem SetProtected(bool protect)
        {
            // For example, Flag 0b110 with protect set to true gives 0b111, and clearing it from
            // 0b111 gives 0b110. The bit operations widen to int, hence the cast back to byte.
            return this with { Flag = (byte)(protect ? Flag | ProtectedFlag : Flag & ~ProtectedFlag) };
        }

        public UserItem SetLevelAndExp(int level, int exp)
        {
            // The level is cast to short with no range check.
            return this with { Level = (short)level, Exp = exp };
        }

        public UserItem SetAwakeningId(int slotId, int awakeningId)
        {
            int data = AwakeningData;
            // The packed int is copied into a local so GameRule can change it by ref. The copy
            // then goes into a new record, and this instance keeps its old value.
            GameRule.Data.SetAwakeningId(ref data, slotId, awakeningId);
            return this with { AwakeningData = data };
        }

        // Levels up while the experience covers the next level, up to the level cap; at the cap no experience is kept.
        public UserItem GainExp(int exp)
        {
            var c = Character;
            short maxLevel = MaxLevel;
            short level = Level;
            int total = Exp + exp;
            // Each pass spends the requirement of the current level. For example, level 1 with 30
            // exp gains 100 for a total of 130, and requirements are 80 then 60. 130 - 80 = 50 at
            // level 2, and since 50 < 60 the loop stops, giving level 2 with 50 exp.
            while (c != null && level < maxLevel)
            {
                int required = GameRule.Data.GetCharacterLevelExp(c.ExpTableId, level);
                // A requirement of zero or less ends the loop, so a zero table entry cannot raise
                // the level without end.
                if (required <= 0 || total < required)
                    break;
                total -= required;
                level++;
            }
            // At or above the cap, leftover experience is dropped. With no character row the loop
            // never runs, and the cap is just the transcendence part.
            if (level >= maxLevel)
                total = 0;
            return this with { Level = level, Exp = total };
        }

        public UserItem GainPowerLevel(int powerLevel)
        {
            // Only the upper bound is applied, so a negative gain lowers PowerLevel with no floor.
            return this with { PowerLevel = (short)Math.Min(PowerLevel + powerLevel, GameRule.Data.CharacterPowerLevelMax) };
        }

        // Every TranscendenceLevelExp points give one transcendence, up to TranscendenceMax.
        public UserItem GainTranscendenceExp(int exp)
        {
            int levelExp = GameRule.Data.TranscendenceLevelExp;
            int transcendence = Transcendence;
            int total = TranscendenceExp + exp;
            // For example, with levelExp 100, transcendence 0, and 30 stored plus 250 gained for a
            // total of 280, two passes leave 80 and transcendence 2, provided TranscendenceMax is
            // above 2.
            while (levelExp > 0 && transcendence < GameRule.Data.TranscendenceMax && total >= levelExp)
            {
                total -= levelExp;
                transcendence++;
            }
            // Once at the max, the loop never runs and the total is reset here, so
            // TranscendenceExp stays 0 after every later gain.
            if (transcendence >= GameRule.Data.TranscendenceMax)
                total = 0;
            return this with { Transcendence = (byte)transcendence, TranscendenceExp = total };
        }

        public override string ToString()
        {
            // Time, Flag and TranscendenceExp are left out of the text.
            return string.Format("UserItem {{ CharacterId = {0}, Level = {1}, Exp = {2}, PowerLevel = {3}, Transcendence = {4}, AwakeningData = {5} }}",
                                 CharacterId, Level, Exp, PowerLevel, Transcendence, AwakeningData);
        }
    }
}
