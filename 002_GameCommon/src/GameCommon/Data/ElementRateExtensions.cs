namespace GameCommon.Data
{
    // Element advantage in battle: an element controls another (CharacterElementExtension); a hit of the
    // controlling element does GameRule.ElementAdvantageDamage times the damage, a hit on the element
    // that controls the attacker's one that much less. Neutral and no element take and give plain damage.
    public static class ElementRateExtensions
    {
        public static float GetTakenRate(this CharacterElement target, CharacterElement attack)
        {
            if (target == attack || target <= CharacterElement.Neutral || attack <= CharacterElement.Neutral)
                return 1f;
            var advantage = GameRule.Data == null || GameRule.Data.ElementAdvantageDamage <= 0 ? 1f : GameRule.Data.ElementAdvantageDamage;
            if (attack.GetControllingElement() == target)
                return advantage;
            if (target.GetControllingElement() == attack)
                return 1f / advantage;
            return 1f;
        }
    }
}
