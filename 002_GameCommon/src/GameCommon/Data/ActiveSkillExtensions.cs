using System.Linq;
using Core.Utility;

namespace GameCommon.Data
{
    // An active skill's description with its parameters filled in ({0}, {1}, ... of ParameterDescription):
    // the parameters at ParameterDamageIndexes are damage rates of the attack power, shown as percents.
    public static class ActiveSkillExtensions
    {
        public static string GetParameterDescription(this ActiveSkill skill)
        {
            return Describe(skill, null);
        }

        // The same with the parameters in the highlight colour.
        public static string GetColoredParameterDescription(this ActiveSkill skill)
        {
            return Describe(skill, "[ffe400]{0}[-]");
        }

        static string Describe(ActiveSkill skill, string highlight)
        {
            var text = string.IsNullOrEmpty(skill.ParameterDescription) ? skill.Description : skill.ParameterDescription;
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            var parameters = (skill.ParameterBases ?? new float[0]).Select((value, i) =>
            {
                var isDamage = skill.ParameterDamageIndexes != null && skill.ParameterDamageIndexes.Contains(i);
                var shown = isDamage ? value.ToString("0.#%") : value.ToString("0.##");
                return (object)(highlight == null ? shown : string.Format(highlight, shown));
            }).ToArray();
            try
            {
                return Nls.Format(text, parameters);
            }
            catch (System.FormatException)
            {
                return Nls.Str(text);
            }
        }
    }
}
