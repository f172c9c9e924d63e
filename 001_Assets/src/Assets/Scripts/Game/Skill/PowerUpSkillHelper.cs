/*
 * Applies a timed buff to every character in a Desc. Each character gets its attack-speed and
 * attack-power conditions set to the Desc multipliers for Duration and plays a buff animation.
 * Optional particles follow: the use effect is spawned once per character, and the duration effect
 * is handed to a coroutine that re-spawns it on each character's transform for the whole Duration.
 * The controller only hosts that coroutine.
 */
using System.Linq;
using GameCommon.Data;
using UnityEngine;

public static class PowerUpSkillHelper
{
    public class Desc
    {
        public GameCharacter[] Characters;
        public float Duration;
        /// <summary>
        /// Both conditions are always set, so a caller that leaves a multiplier alone passes its
        /// default of 1.0.
        /// </summary>
        public float FireSpeedMultiplier = 1.0f;
        public float AttackPowerMultiplier = 1.0f;
        public ParticleSystem UseEffect;
        public ParticleSystem DurationEffect;
    }
    
    public static void ExecutePowerUpSkill(this GameController controller, Desc desc)
    {
        foreach (var c in desc.Characters)
        {
            var fireSpeedCondition = c.GetCondition(CharacterCondition.AttackSpeed);
            fireSpeedCondition.Set(desc.FireSpeedMultiplier, desc.Duration);
                
            var attackPowerCondition = c.GetCondition(CharacterCondition.AttackPower);
            attackPowerCondition.Set(desc.AttackPowerMultiplier, desc.Duration);
            
            c.Animator.PlayBuff(desc.Duration);
        }
        
        if (desc.UseEffect != null)
        {
            foreach (var c in desc.Characters)
            {
                ParticleUtil.Spawn(
                    ParticleCategory.Skill, desc.UseEffect,
                    c.transform, "Near", true, true);
            }
        }

        if (desc.DurationEffect != null)
        {
            // The transforms come from a deferred Select over desc.Characters.
            controller.StartCoroutine(
                ParticleUtil.ProcessEveryEmitDuration(
                    desc.DurationEffect,
                    desc.Duration,
                    desc.Characters.Select(c => c.transform),
                    t => ParticleUtil.Spawn(ParticleCategory.Skill, desc.DurationEffect, t, "Near", true, true)));
        }
    }
}
