/*
 * Skill that spawns a hurricane effect at a random point, drives it along one randomly chosen move
 * pattern, and for Duration seconds strikes monsters inside its radius. Executed only starts
 * ProcessMoveHurricate, which queries every fixed step, throttles each monster by DamageInterval,
 * hits bosses directly and hands other monsters to ProcessFloatAndDrop, which lifts them, damages
 * them twice and drops them again. Damage is Parameters[0] times attack power, or 0 without
 * parameters.
 */
using System.Collections;
using System.Collections.Generic;
using GameCommon;
using GameCommon.Data;
using UnityEngine;
using Easing = Holoville.HOTween.Core.Easing;

/// <summary>
/// 허리케인 스폰 스킬.
/// </summary>
[AddComponentMenu("Scripts/Game/Skill/HurricaneSpawnSkill")]
public class HurricaneSpawnSkill : SkillBase
{
    /// <summary>
    /// 스폰 위치 최소 범위.
    /// </summary>
    public Vector3 SpawnRangeMin;

    /// <summary>
    /// 스폰 위치 최대 범위.
    /// </summary>
    public Vector3 SpawnRangeMax;

    /// <summary>
    /// 이동 패턴(문자열).
    /// </summary>
    public string[] MovePattern;

    /// <summary>
    /// 지속시간.
    /// </summary>
    public float Duration;

    /// <summary>
    /// 데미지 적용 간격.
    /// </summary>
    public float DamageInterval;

    /// <summary>
    /// 반지름.
    /// </summary>
    public float Radius;

    /// <summary>
    /// 최저 pop(팝) 높이.
    /// </summary>
    public float MinPushPosY;

    /// <summary>
    /// 최고 pop(팝) 높이.
    /// </summary>
    public float MaxPushPosY;

    /// <summary>
    /// 상승 시간.
    /// </summary>
    public float RiseTime;

    /// <summary>
    /// 하강 시간.
    /// </summary>
    public float FallTime;

    /// <summary>
    /// 사망 애니메이션 지속시간.
    /// </summary>
    public float DeathAnimationDuration;

    /// <summary>
    /// 사망 애니메이션 거리.
    /// </summary>
    public Vector3 DeathAnimationDistance;

    /// <summary>
    /// 허리케인 이펙트.
    /// </summary>
    public ParticleSystem HurricaneEffect;

    /// <summary>
    /// 데미지.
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
        StartCoroutine(ProcessMoveHurricate());
    }
    
    /// <summary>
    /// 허리케인 이동.
    /// </summary>
    private IEnumerator ProcessMoveHurricate()
    {
        // 초기 위치.
        var initPos = CommonUtil.RandomVector3Range(SpawnRangeMin, SpawnRangeMax);
        var eff = ParticleUtil.Spawn(ParticleCategory.Skill, HurricaneEffect, initPos, Quaternion.identity, "Mid", false);
        var effTf = eff.transform;
        ActiveTimer durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, Duration);
        var hitMap = new Dictionary<long, float>();
        var pattern = MovePattern[Random.Range(0, MovePattern.Length)];

        // The pattern moves the effect by adding each delta it reports, so the circle query below
        // follows the effect's current position.
        MovePatternHelper.StartMovePattern(Controller.Party, pattern, d =>
        {
            effTf.position += d;
        });

        // 지속 시간 동안 이동.
        while (durationTimer.Active)
        {
            // Monster Layer.
            const int layer = 4;
            CollisionInfo[] results;
            int resultCount;
            CollisionManager.QueryByCircle(
                (CollisionLayer) layer,
                effTf.position.x,
                effTf.position.z,
                Radius,
                -1,
                CollisionPredicate.MonsterPredicate,
                out results,
                out resultCount);

            for (var i = 0; i < resultCount; ++i)
            {
                var monster = results[i].Go.GetComponent<GameMonster>();

                // Immune monsters are not recorded in hitMap, so the immune effect spawns on every
                // fixed step they stay inside the radius.
                if (monster.IsImmuneSkill())
                {
                    monster.SpawnImmuneEffect();
                    continue;
                }

                float lastHitTime;
                // hitMap keys on InstanceId with the last hit time; with DamageInterval 0.5, a
                // monster hit at 2.0 is skipped until fixedTime 2.5.
                if (hitMap.TryGetValue(monster.InstanceId, out lastHitTime) &&
                    lastHitTime + DamageInterval > Time.fixedTime)
                    continue;

                // Recorded before the boss and cancel checks, so monsters skipped below also wait
                // a full interval.
                hitMap[monster.InstanceId] = Time.fixedTime;
                
                if (monster.IsBoss)
                {
                    monster.OnDamaged(gameObject, new HitInfo { Damage = Damage, Element = CharacterElement.SpecialBullet });
                    continue;
                }

                monster.TryCancelingAction();

                // A monster immune to canceling takes no damage from this pass at all.
                if (monster.ImmuneCancelingAction)
                    continue;

                StartCoroutine(ProcessFloatAndDrop(monster));
            }

            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        ParticleUtil.Despawn(eff);
    }
    
    private IEnumerator ProcessFloatAndDrop(GameMonster monster)
    {
        // Kept so later steps can tell whether the pooled monster was reused as another instance
        // while waiting.
        long instanceId = monster.InstanceId;
        monster.SetStun(RiseTime + FallTime);
        // Collision is off for the whole flight and switched back on only after a landing where
        // the same instance is still alive.
        monster.Collision.SetEnable(false);
        var upDir = Vector3.up;
        float posY = Random.Range(MinPushPosY, MaxPushPosY);
        var monsterPos = monster.Position;
        
        // Vertical offset to a random target height; a monster at y 0 with a height of 4 gets gap
        // (0, 4, 0), and -gap brings it back down.
        Vector3 gap = (upDir * (posY - monsterPos.y));
        monster.Movement.StartForceMove(RiseTime, Easing.Cubic.EaseIn, gap);
        
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(RiseTime * 0.5f));
        
        // Both hits carry this death animation, so a kill at either point uses the given duration
        // and distance with random X and Z directions.
        var deathAnimation = new MonsterDeathAnimation
        {
            Duration = DeathAnimationDuration,
            OverrideDuration = true,
            Distance = DeathAnimationDistance.ToVector3f(),
            RandomXDirection = true,
            RandomZDirection = true
        };
        
        monster.OnDamaged(gameObject, new HitInfo
        {
            Damage = Damage,
            Element = CharacterElement.SpecialBullet,
            DeathAnimation = deathAnimation
        });
        
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(RiseTime * 0.5f));
        
        // The second hit and the fall happen only if the monster survived the first hit and was
        // not reused.
        if (instanceId != monster.InstanceId || monster.BasicState == GameMonster.BasicStateType.Dead)
        {
            yield break;
        }
        monster.OnDamaged(gameObject, new HitInfo
        {
            Damage = Damage,
            Element = CharacterElement.SpecialBullet,
            DeathAnimation = deathAnimation
        });
        
        // 낙하
        monster.Movement.StartForceMove(FallTime, Easing.Elastic.EaseIn, -gap);
        yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(FallTime));
        
        if (instanceId != monster.InstanceId || monster.BasicState == GameMonster.BasicStateType.Dead)
        {
            yield break;
        }
        monster.Collision.SetEnable(true);
    }
}
