/*
 * The single-item method joins the localized element targets and then the class targets, and then
 * adds the color, the harmonic wording and the rounded bonus. The array overloads skip null
 * entries, format each remaining item and join the results. The LeaderSkill[] overload wraps each
 * skill in a new LeaderSkillItem before it does so. withLineFeed only picks the separator used
 * between skills.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using UnityEngine;

// The text of leader skills: whom each targets and by how much it raises their attack, e.g.
// "[ffe400]Red, Warrior[-] attack +30%". showAwakeningFactor adds the awakening part to the bonus; withLineFeed puts
// each skill on its own line; shortenColorSuffix closes the target color with "[-]" instead of leaving it uncolored.
public static class LeaderSkillExtensions
{
    private const string TargetColor = "[ffe400]";

    public static string GetTargetEffectString(this LeaderSkillItem item, bool shortenColorSuffix = false,
        bool showAwakeningFactor = true, bool withLineFeed = false)
    {
        // A missing item or skill gives the localized "none" text.
        if (item == null || item.LeaderSkill == null)
        {
            return Nls.Str("없음");
        }

        var skill = item.LeaderSkill;
        var targets = new List<string>();
        if (skill.TargetElements != null)
        {
            targets.AddRange(skill.TargetElements.Select(e => Nls.Str(e)));
        }
        if (skill.TargetClasses != null)
        {
            targets.AddRange(skill.TargetClasses.Select(c => Nls.Str(c)));
        }

        // With no element or class targets, the text names all characters.
        var target = targets.Count > 0 ? string.Join(", ", targets.ToArray()) : Nls.Str("모든 캐릭터");
        if (shortenColorSuffix)
        {
            target = TargetColor + target + "[-]";
        }
        if (skill.IsHarmonicLeaderSkill())
        {
            // This wraps the target after the color is added, so the color covers only the target
            // names.
            target = Nls.Format("{0} 조합 시 팀 전체", target);
        }

        var bonus = showAwakeningFactor ? item.AttackBonusFactor : skill.AttackBonus;
        // The bonus is a fraction, so 0.3 shows as "+30%".
        return Nls.Format("{0} 공격력 +{1}%", target, Mathf.RoundToInt(bonus * 100f));
    }

    public static string GetTargetEffectString(this LeaderSkillItem[] items, bool shortenColorSuffix = false,
        bool showAwakeningFactor = true, bool withLineFeed = false)
    {
        var texts = items == null
            ? new string[0]
            : items.Where(i => i != null && i.LeaderSkill != null)
                .Select(i => i.GetTargetEffectString(shortenColorSuffix, showAwakeningFactor, withLineFeed))
                .ToArray();
        // A null array, or one with no usable items, also gives the "none" text rather than an
        // empty string.
        return texts.Length > 0 ? string.Join(withLineFeed ? "\n" : ", ", texts) : Nls.Str("없음");
    }

    public static string GetTargetEffectString(this LeaderSkill[] skills, bool shortenColorSuffix = false,
        bool showAwakeningFactor = true, bool withLineFeed = false)
    {
        var items = skills == null
            ? null
            : skills.Select(s => new LeaderSkillItem { LeaderSkill = s }).ToArray();
        // Null skills reach here as a null array, which gives the "none" text.
        return items.GetTargetEffectString(shortenColorSuffix, showAwakeningFactor, withLineFeed);
    }
}
