using System.Linq;
using Core.Utility;
using Newtonsoft.Json;

namespace GameCommon.Data
{
    // A leader skill of a character row: an attack bonus for the team members it targets and buffs.
    // Normal skills target members of the listed classes and elements (none listed: all); harmony
    // skills target the whole team once the team holds every listed class, element or active skill
    // type. SkillPlus adds uses of the active skill to members whose attack the skill raises.
    public class LeaderSkill
    {
        public LeaderSkillType SkillType;
        public CharacterClass[] TargetClasses;
        public CharacterElement[] TargetElements;
        public ActiveSkillType[] TargetSkillTypes;
        public float AttackBonus;
        public int SkillPlus;
        public LeaderBuffItem[] Buffs;

        public bool IsHarmonicLeaderSkill()
        {
            return SkillType == LeaderSkillType.ClassHarmony ||
                   SkillType == LeaderSkillType.SkillHarmony ||
                   SkillType == LeaderSkillType.ElementHarmony;
        }

        public bool IsNormalLeaderSkill()
        {
            return SkillType == LeaderSkillType.Normal;
        }

        public bool IsNormalTarget(Character c)
        {
            return IsTarget(c);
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

            var met = GetRequirements(characters).Length == 0;
            return characters.Select(c => met && c != null).ToArray();
        }

        // What a harmony skill still misses in the team: the numbers of the listed classes, active skill
        // types or elements that no member has. A normal skill misses nothing.
        public int[] GetRequirements(Character[] characters)
        {
            var members = characters.Where(c => c != null).ToArray();
            switch (SkillType)
            {
                case LeaderSkillType.ClassHarmony:
                    return (TargetClasses ?? new CharacterClass[0]).Where(cl => !members.Any(c => c.Class == cl || c.SubClass == cl)).Select(cl => (int)cl).ToArray();
                case LeaderSkillType.SkillHarmony:
                    return (TargetSkillTypes ?? new ActiveSkillType[0]).Where(t => !members.Any(c => c.ActiveSkill != null && c.ActiveSkill.Type == t)).Select(t => (int)t).ToArray();
                case LeaderSkillType.ElementHarmony:
                    return (TargetElements ?? new CharacterElement[0]).Where(el => !members.Any(c => c.Element == el)).Select(el => (int)el).ToArray();
                default:
                    return new int[0];
            }
        }

        // The targets named: the listed classes, elements and skill types ("all characters" when none),
        // in the leader skill colour unless withColorSuffix is false.
        public string GetTargetString(bool withColorSuffix = true)
        {
            var names = (TargetClasses ?? new CharacterClass[0]).Select(v => Nls.Str(v))
                .Concat((TargetElements ?? new CharacterElement[0]).Select(v => Nls.Str(v)))
                .Concat((TargetSkillTypes ?? new ActiveSkillType[0]).Select(v => Nls.Str(v))).ToArray();
            var text = names.Length > 0 ? string.Join(", ", names) : Nls.Str("모든 캐릭터");
            return withColorSuffix ? "[ffe400]" + text + "[-]" : text;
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
