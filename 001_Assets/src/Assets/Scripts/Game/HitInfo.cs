/*
 * Carries everything about one hit: its source monster or bullet, damage, element, optional
 * position, crowd-control durations and immunity-bypass flags. Nullable fields mean the value is
 * not set.
 */
using GameCommon.Data;
using UnityEngine;

public class HitInfo
{
	public GameMonster Monster;
	public BulletBase Bullet;
	public float Damage;
	public CharacterElement Element;

	public Vector3? HitPosition;

	public float? FreezeDuration;

	public bool IsKnockBack;
	public float? KnockBackDuration;
	public float? KnockBackDistance;
	public Vector3? KnockBackVector;

	public bool SlowMoveSpeed;
	public float SlowMoveSpeedPercent;
	public float SlowMoveSpeedDuration;

	public float SilenceDuration;
	public float InvincibleDuration;
	public float FaintDuration;
	public float StunDuration;

	public bool IgnoreResist;
	public bool IgnoreInvincible;
	public bool IgnoreArmor;
	public bool CheckSkillImmune;
	public bool CheckKnockBackImmune;

	public MonsterDeathAnimation DeathAnimation;
	public string WeaponSoundType;

	/// <summary>
	/// A hit counts as near when the monster is within melee distance on z, or when neither a
	/// monster nor a bullet is set; bullet-only hits are never near.
	/// </summary>
	public bool IsNearDamage
	{
		get { return (Monster != null && Monster.Position.z <= G.GameSettings.MonsterMeleeAttackDistance) || (Monster == null && Bullet == null); }
	}
}
