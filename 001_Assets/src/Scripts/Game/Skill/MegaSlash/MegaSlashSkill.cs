/*
 * Skill that plays a slash effect immediately, then after SlashDelay wipes enemy bullets around
 * the target and hits everything targetable in a box there. ProcessMegaSlash runs ClearBullet
 * first and the box query second, so the query loop only handles bullets that the sweep did not
 * take; the damage label is shown only when the query found something.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon;
using GameCommon.Data;
using UnityEngine;

/// <summary>
/// 메가 스레시(slash) 스킬.
/// </summary>
[AddComponentMenu("Scripts/Game/Skill/MegaSlashSkill")]
public class MegaSlashSkill : SkillBase
{
    /// <summary>
    /// 타겟 위치.
    /// </summary>
    public Vector2 TargetPosition;

    /// <summary>
    /// 타겟 사이즈.
    /// </summary>
    public Vector2 Size;

    /// <summary>
    /// 공격 딜레이.
    /// </summary>
    public float SlashDelay;
    
    /// <summary>
    /// 이펙트 위치.
    /// </summary>
    public Vector3 EffectPosition;
    
    /// <summary>
    /// 히트 이펙트.
    /// </summary>
    public ParticleSystem HitEffect;

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1,
            };
        }
    }

    /// <summary>
    /// 스킬 데미지.
    /// </summary>
    private float Damage
    {
        get
        {
            if (Parameters.Length > 0)
                return Parameters[0] * GetAttackPower();
            
            return 0.0f;
        }
    }

    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, EffectPosition, Quaternion.identity, "Near");
        }
        
        StartCoroutine(ProcessMegaSlash());
    }

    private IEnumerator ProcessMegaSlash()
    {
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(SlashDelay));

        ClearBullet();
        
        CollisionInfo[] results;
        int resultCount;
        // The box is centred on TargetPosition; with (0, 10) and Size (4, 6) it spans x -2..2 and
        // z 7..13.
        CollisionManager.QueryByBox(
            CollisionLayer.Enemy,
            TargetPosition.x - Size.x * 0.5f,
            TargetPosition.y - Size.y * 0.5f,
            TargetPosition.x + Size.x * 0.5f,
            TargetPosition.y + Size.y * 0.5f,
            -1, condition: CollisionPredicate.TargetablePredicate,
            results: out results,
            resultCount: out resultCount);

        if (resultCount <= 0)
            yield break;

        for (int i = 0; i < resultCount; ++i)
        {
            GameMonster monster = results[i].Go.GetComponent<GameMonster>();
            if (monster != null && monster.IsImmuneSkill())
            {
                monster.SpawnImmuneEffect();
            }
            else
            {
                // A non-monster result that is a bullet is destroyed and skips OnHit; any other
                // non-monster target still receives the hit below.
                if (monster == null)
                {
                    var bullet = results[i].Go.GetComponent<BulletBase>();
                    if (bullet != null)
                    {
                        bullet.OnHitEvent(true);
                        bullet.Despawn(true);
                        continue;
                    }
                }
                else if (HitEffect)
                {
                    ParticleUtil.Spawn(ParticleCategory.Skill, HitEffect, monster.Position, Quaternion.identity, "Mid");
                }
                
                // Non-immune monsters and non-bullet targets both take Damage here, with the hit
                // effect only for monsters.
                results[i].Targetable.OnHit(gameObject, new HitInfo { Damage = Damage, Element = CharacterElement.SpecialBullet });
            }
        }
        
        // The label shows Damage truncated to int at the box centre, once per cast, and is skipped
        // when the query is empty.
        Controller.OnSkillHit(new Vector3(TargetPosition.x, 0.0f, TargetPosition.y), (int) Damage, SkillDamageLabelType);
    }

    private void ClearBullet()
    {
        // Unlike the query box, this sweep reaches a full Size from the centre, so the example
        // above clears bullets over x -4..4 and z 4..16.
        var min = TargetPosition - Size;
        var max = TargetPosition + Size;
        
        // ToArray copies the matches first, so despawning inside the loop does not change what is
        // being enumerated.
        var bullets = Controller.WaveManager.GetSpawnedBullets().Where(
            b => b.Collision.Layer == CollisionLayer.Enemy &&
                 b.transform.position.x >= min.x &&
                 b.transform.position.x <= max.x && 
                 b.transform.position.z >= min.y &&
                 b.transform.position.z <= max.y).ToArray();

        foreach (var bullet in bullets)
        {
            bullet.OnHitEvent(true);
            bullet.Despawn(true);
        }
    }
}
