// The conditions a ConditionItemSet keeps, one item per value (values run from 0 without gaps).
public enum MonsterCondition
{
	Stun,
	Silence,
	Sleep,
	Freeze,
	Invincible,
	Defense,
	SkillImmune,
	Rage,
	ArmorBreak,
	ArmorPlus,
	DamageUp,
	SlowMoveSpeed,
}

public enum CharacterCondition
{
	AttackPower,
	AttackSpeed,
	Invincible,
	Silence,
	SiegeModeSkill,
	SpearThrowSkill,
}

public enum CoreCondition
{
	Invincible,
	Defense,
}

public enum PartyCondition
{
	TransformClass,
	DrainLife,
}
