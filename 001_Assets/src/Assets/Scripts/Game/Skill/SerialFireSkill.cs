/*
 * Fires Bullet from each FirePositions entry in turn for FireLoopCount rounds. After every shot it
 * waits FireInterval in fixed-update time. Each shot aims at the nearest monster that is alive,
 * not skill-immune and has a z inside MonsterTargetZRange. If no monster qualifies, the shot aims
 * at a random point offset from the muzzle. Damage is recomputed per shot as the first parameter
 * times the caster's current skill attack power.
 */
using System.Collections;
using System.Linq;
using GameCommon.Data;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/SerialFireSkill")]
public class SerialFireSkill : SkillBase
{
    public Vector3[] FirePositions;
    
    public float FireInterval;

    /// <summary>
    /// Compared against an int counter, so a fractional count rounds up: 2.5 gives three rounds.
    /// </summary>
    public float FireLoopCount;

    public Vector2 MonsterTargetZRange;

    public Vector2 RandomTargetXRange;

    public Vector2 RandomTargetZRange;

    public Transform Bullet;

    /// <summary>
    /// Returns 0 without a parameter. Example: parameter 1.5 with attack power 200 gives a
    /// DamageMultiplier of 300.
    /// </summary>
    private float Damage
    {
        get
        {
            if (Parameters.Length > 0)
            { 
                return Parameters[0] * GetAttackPower();
            }
            return 0;
        }
    }
    
    public override System.Collections.Generic.IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        // Preloads one bullet per fire position together with the bullet's own child resources for
        // the caster's element.
        yield return new GameResourceEntry
        {
            PoolName = "InGameObject",
            ResourceName = Bullet.name,
            Prefab = Bullet.transform,
            Count = FirePositions.Length,
            ChildEntries = Bullet.GetComponent<BulletBase>().GetPreloadEntries(Character.Element).ToList()
        };
    }
    
    protected override void Executed()
    {
        StartCoroutine(ProcessFire());
    }
    
    private System.Collections.IEnumerator ProcessFire()
    {
        for (var i = 0; i < FireLoopCount; ++i)
        {
            foreach (var pos in FirePositions)
            {
                // The target is picked per shot, so later shots follow monsters that moved or
                // died.
                var targetPos = GetClosestTargetPos(pos);
                
                BulletBase.Spawn(Controller, Bullet,
                    pos, Quaternion.LookRotation(targetPos - pos),
                    new BulletProperty(null, CollisionLayer.Player, CollisionLayer.Enemy)
                    {
                        DamageMultiplier = Damage, Element = CharacterElement.Dark, CheckSkillImmune = true, TargetPosition = targetPos, SkillDamageLabelType = SkillDamageLabelType
                    });

                // The wait also follows the last shot, so the coroutine ends FireInterval after
                // the final bullet.
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(FireInterval));
            }
        }
    }
    
    private Vector3 GetClosestTargetPos(Vector3 pos)
    {
        // OrderBy is stable, so monsters at equal distance keep the order WaveManager returns them
        // in.
        var target = Controller.WaveManager.GetSpawnedMonsters()
                .Where(m => m.IsDead == false && MonsterConditionExtension.IsImmuneSkill(m) == false && m.Position.z >= MonsterTargetZRange.x && m.Position.z <= MonsterTargetZRange.y)
                .OrderBy(sm => Vector3.Distance(pos, sm.transform.position))
                .FirstOrDefault();

        if (target != null)
        {
            return target.Position;
        }
        
        // Example: RandomTargetXRange (-2,2) aims up to 2 units left or right of the muzzle, at
        // muzzle height.
        var xRandom = Random.Range(RandomTargetXRange.x, RandomTargetXRange.y);
        var zRandom = Random.Range(RandomTargetZRange.x, RandomTargetZRange.y);
        
        return new Vector3(pos.x + xRandom, pos.y, pos.z + zRandom);
    }
}
