namespace GameCommon.Data
{
    // Fires BulletResource from each BulletSpawns entry ([position, rotation]) every AttackCooldDown.
    public class BasicShootingForm : IClassShootingForm
    {
        public string BulletResource;
        public Vector3f[][] BulletSpawns;
        public float AttackCooldDown;
        public float AttackInterval;
        public float AngleRandomVariation;
        public bool AttachWithBullet;
        public int HealDropPointIncrease;
    }

    // Fires like the basic form, but only while an enemy is inside the DetectRange box at DetectOffset.
    public class DetectShootingForm : IClassShootingForm
    {
        public string BulletResource;
        public Vector3f[][] BulletSpawns;
        public float AttackCooldDown;
        public Vector2f DetectOffset;
        public Vector2f DetectRange;
        public int HealDropPointIncrease;
    }

    // Hits every enemy inside the AttackRange box at AttackOffset once one is inside the detect box.
    public class MeleeForm : IClassShootingForm
    {
        public string HitEffect;
        public float Damage;
        public float AttackCooldown;
        public float KnockBackChance;
        public Vector2f AttackOffset;
        public Vector2f AttackRange;
        public Vector2f DetectOffset;
        public Vector2f DetectRange;
    }
}
