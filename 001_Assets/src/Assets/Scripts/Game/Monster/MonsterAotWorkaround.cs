using System;
using System.Collections.Generic;

// Like TankSkillAotWorkaround: GameMonster makes its behaviours by name through reflection, so an
// ahead-of-time build must see their constructors named somewhere (G.LoadGameSettings calls it on a path that never runs).
public static class MonsterAotWorkaround
{
	public static void TryAotWorkaround()
	{
		var types = new List<Type>
		{
			typeof(BombAiBehaviour), typeof(ChargeRushAiBehaviour), typeof(DeadExplosionAiBehaviour), typeof(DeadSpawnAiBehaviour),
			typeof(DefenseAiBehaviour), typeof(HealCasterAiBehaviour), typeof(InvincibleCasterAiBehaviour), typeof(MeleeAiBehaviour),
			typeof(PatternAiBehaviour), typeof(PenetrationResistAiBehaviour), typeof(RushAiBehaviour), typeof(ShieldAiBehaviour),
			typeof(ShooterAiBehaviour), typeof(SkillImmuneCasterAiBehaviour), typeof(StealthAiBehaviour), typeof(SummonerAiBehaviour),
			typeof(TreasureAiBehaviour),
			typeof(AoeActionBehaviour), typeof(BalloonTextActionBehaviour), typeof(DamageBuffActionBehaviour), typeof(DefenseBuffActionBehaviour),
			typeof(DirectAttackActionBehaviour), typeof(NonTargetableActionBehaviour), typeof(PatternShootActionBehaviour),
			typeof(ScrollScaleActionBehaviour), typeof(SelfHealActionBehaviour), typeof(SimpleAlphaActionBehaviour),
			typeof(SimpleMoveActionBehaviour), typeof(SimpleScaleActionBehaviour), typeof(SummonActionBehaviour),
			typeof(WarningSplashActionBehaviour),
			typeof(SequencePatternBehaviour),
		};
		foreach (var type in types)
		{
			type.GetConstructors();
		}
	}
}
