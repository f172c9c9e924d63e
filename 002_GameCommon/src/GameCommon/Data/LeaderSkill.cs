using System.Linq;
using Newtonsoft.Json;

namespace GameCommon.Data
{
    // A leader skill of a character row: an attack bonus for the team members it targets and buffs.
    // Normal skills target members of the listed classes and elements (none listed: all); harmony
    // skills target the whole team once the team holds every listed class or element.
    public class LeaderSkill
    {
        public LeaderSkillType SkillType;
        public CharacterClass[] TargetClasses;
        public CharacterElement[] TargetElements;
        public float AttackBonus;
        public LeaderBuffItem[] Buffs;

        public bool IsHarmonicLeaderSkill()
        {
            return SkillType == LeaderSkillType.ClassHarmony ||
                   SkillType == LeaderSkillType.SkillHarmony ||
                   SkillType == LeaderSkillType.ElementHarmony;
        }

        bool IsTarget(Character c)
        {
            return c != null &&
                   (TargetClasses == null || TargetClasses.Length == 0 || TargetClasses.Contains(c.Class) || TargetClasses.Contains(c.SubClass)) &&
                   (TargetElements == null || TargetElements.Length == 0 || TargetElements.Contains(c.Element));
        }

        public bool[] AreTargets(Character[] characters)
        {
            if (!IsHarmonicLeaderSkill())
                return characters.Select(IsTarget).ToArray();

            var members = characters.Where(c => c != null).ToArray();
            var met = (TargetClasses ?? new CharacterClass[0]).All(cl => members.Any(c => c.Class == cl || c.SubClass == cl)) &&
                      (TargetElements ?? new CharacterElement[0]).All(el => members.Any(c => c.Element == el));
            return characters.Select(c => met && c != null).ToArray();
        }

        public LeaderBuffItem GetBuffItem(LeaderBuffType type)
        {
            return Buffs == null ? null : Buffs.FirstOrDefault(b => b != null && b.Type == type);
        }
    }

    public class LeaderBuffItem
    {
        public LeaderBuffType Type;
        public float Value;
    }

    // A leader skill as one team member brings it, raised by that member's awakening.
    public class LeaderSkillItem
    {
        public LeaderSkill LeaderSkill;
        public float AwakeningFactor;

        [JsonIgnore]
        public float AttackBonusFactor
        {
            get { return LeaderSkill == null || LeaderSkill.AttackBonus == 0 ? 0f : LeaderSkill.AttackBonus + AwakeningFactor; }
        }
    }
}
