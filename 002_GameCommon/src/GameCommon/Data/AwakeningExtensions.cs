/*
 * Builds the display text of an awakening. GetEffectString picks a label by SkillType, localizes
 * it through Nls, and then either appends GetEffectValueString or puts the label into a localized
 * increase format. GetEffectValueString scales SkillValue for each type before formatting it.
 * Unknown types give an empty string from both methods.
 */
using Core.Utility;

namespace GameCommon.Data
{
    // The text of an awakening's effect as GameRule applies it: a flat attack bonus, an attack multiplier
    // (x0.75), a skill power bonus (x0.03) or a leader skill bonus.
    public static class AwakeningExtensions
    {
        public static string GetEffectString(this Awakening awakening, bool withValue = true)
        {
            string text;
            switch (awakening.SkillType)
            {
                case AwakeningSkillType.AttackPowerUp: text = "공격력"; break;
                case AwakeningSkillType.AttackPowerMultiplyUp: text = "공격력 배율"; break;
                case AwakeningSkillType.SkillUp: text = "스킬 위력"; break;
                case AwakeningSkillType.LeaderSkillUp: text = "리더 스킬 효과"; break;
                default: return string.Empty;
            }
            // Without the value, the format text is itself looked up as a source text, so the
            // label and the format are translated separately.
            return withValue ? Nls.Str(text) + " " + awakening.GetEffectValueString() : Nls.Format("{0} 증가", Nls.Str(text));
        }

        public static string GetEffectValueString(this Awakening awakening)
        {
            switch (awakening.SkillType)
            {
                // The flat bonus is truncated toward zero, so 12.9 shows "+12".
                case AwakeningSkillType.AttackPowerUp: return string.Format("+{0}", (int)awakening.SkillValue);
                // The 0.#% format multiplies by 100 and keeps one decimal. A SkillValue of 0.2
                // becomes 0.15 and shows "+15%"; for SkillUp, 2 becomes 0.06 and shows "+6%".
                case AwakeningSkillType.AttackPowerMultiplyUp: return string.Format("+{0:0.#%}", awakening.SkillValue * 0.75f);
                case AwakeningSkillType.SkillUp: return string.Format("+{0:0.#%}", awakening.SkillValue * 0.03f);
                case AwakeningSkillType.LeaderSkillUp: return string.Format("+{0:0.#%}", awakening.SkillValue);
                default: return string.Empty;
            }
        }
    }
}
