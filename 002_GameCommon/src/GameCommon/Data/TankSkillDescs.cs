namespace GameCommon.Data
{
    // The tank skills of the tables; the per-level values are indexed by the skill level.
    public class HealTankSkillDesc : TankSkill
    {
        public float[] CoolTime;
        public float[] HealRate;

        public override string GetComponentName()
        {
            return "HealTankSkill";
        }
    }

    // Keeps the core alive once at 1 HP, then fires a fire wall and powers the party up.
    public class InvincibleTankSkillDesc : TankSkill
    {
        public float[] Duration;
        public float InitialDamage;
        public float DpsRate;
        public float AttackPowerMultiplier = 1f;
        public float FireSpeedMultiplier = 1f;
        public Vector2f Size;
        public int HitCount;
        public Vector3f StartPosition;
        public float Distance;
        public float Interval;
        public int FireCount;
        public float KnockbackDistance;
        public float KnockbackDuration;
        public bool CheckKnockBackImmune;
        public Vector3f[] EffectPositions = new Vector3f[0];

        public override string GetComponentName()
        {
            return "InvincibleTankSkill";
        }
    }

    public class PiraticalTankSkillDesc : TankSkill
    {
        public float[] KeyBonusProbability;

        public override string GetComponentName()
        {
            return "PiraticalTankSkill";
        }
    }

    // Charges the party's active skills at each wave start.
    public class BulldozerTankSkillDesc : TankSkill
    {
        public float[] ChargeTime;
        public string BonusEffect;

        public override string GetComponentName()
        {
            return "BulldozerTankSkill";
        }
    }

    // After the core took RequiredDamage (rate of max HP), knocks enemies back inside a box for Duration.
    public class ChargedAirWallTankSkillDesc : TankSkill
    {
        public float[] RequiredDamage;
        public float[] Duration;
        public Vector3f Position;
        public Vector2f Size;
        public float KnockBackDistance;
        public float KnockBackDuration;

        public override string GetComponentName()
        {
            return "ChargedAirWallTankSkill";
        }
    }

    // Cuts a hit of at least RequireDamage (rate of max HP) by ReduceRate, once per CoolDown.
    public class BigDamageReduceTankSkillDesc : TankSkill
    {
        public float[] CoolDown;
        public float RequireDamageRate;
        public float ReduceRate;

        public override string GetComponentName()
        {
            return "BigDamageReduceTankSkill";
        }
    }
}
