/*
 * A tank skill that stores the final damage the core takes and raises an air wall once enough is
 * stored. While it lasts, the wall knocks back enemies inside a fixed box once per second. A
 * second coroutine respawns the core effect each emit cycle for the same duration.
 */
using GameCommon.Data;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChargedAirWallTankSkill : TankSkillBase
{
    private readonly ChargedAirWallTankSkillDesc _desc;

    /// <summary>
    /// Final damage stored so far. OnDamaged adds to it and CanExecute spends it.
    /// </summary>
    private float _damage;

    private readonly ActiveTimer _durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    private readonly ActiveTimer _emitTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    public ChargedAirWallTankSkill(GameCore core, ChargedAirWallTankSkillDesc desc, short level) : base(core, desc, level)
    {
        _desc = desc;
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (!string.IsNullOrEmpty(base.TankSkill.CoreEffect))
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = base.TankSkill.CoreEffect,
                Prefab = G.ResourceManager.LoadGameResource(base.TankSkill.CoreEffect, "GameParticle"),
                Count = 2
            };
        }
    }

    public override bool CanExecute()
    {
        // The threshold is MaxHp times the level's rate, and only the threshold is subtracted, so
        // any extra carries over. For example, MaxHp 1000 and rate 0.3 give 300. A stored 350
        // fires the skill and leaves 50.
        float requiredDamage = (int)base.Core.MaxHp * _desc.RequiredDamage[Level];
        if (_damage >= requiredDamage)
        {
            _damage -= requiredDamage;
            return true;
        }
        return false;
    }

    public override void OnExecute()
    {
        if (base.Core.Hp <= 0)
        {
            return;
        }
        base.Core.StartCoroutine(ProcessAirWall());
    }

    private IEnumerator ProcessAirWall()
    {
        Vector3 pos = _desc.Position.ToVector3();
        Vector2 size = _desc.Size.ToVector2();
        // Both loops stop on the same duration timer, so the wall and its effect end together.
        _durationTimer.Start(_desc.Duration[Level]);
        base.Core.StartCoroutine(ProcessEmitAirWall());
        while (_durationTimer.Active)
        {
            CollisionInfo[] results;
            int resultCount;
            CollisionManager.QueryByBox(CollisionLayer.Enemy, pos.x - size.x * 0.5f, pos.z - size.y * 0.5f, pos.x + size.x * 0.5f, pos.z + size.y * 0.5f, -1, CollisionPredicate.TargetablePredicate, out results, out resultCount);
            for (int i = 0; i < resultCount; i++)
            {
                Targetable targetable = results[i].Targetable;
                targetable.OnHit(base.Core.gameObject, new HitInfo
                {
                    Element = CharacterElement.FIRE,
                    IsKnockBack = true,
                    KnockBackDistance = _desc.KnockBackDistance,
                    KnockBackDuration = _desc.KnockBackDuration,
                    CheckSkillImmune = true
                });
            }
            yield return base.Core.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(1f));
        }
    }

    public override int? OnDamaged(HitInfo info, int finalDamage)
    {
        // Stores the damage and returns null, so it never changes the damage passed to later
        // skills.
        _damage += finalDamage;
        return null;
    }

    private IEnumerator ProcessEmitAirWall()
    {
        SpawnPool particlePool = PoolManager.Pools["Particle"];
        ParticleSystem particlePrefab = particlePool.prefabs[base.TankSkill.CoreEffect].GetComponent<ParticleSystem>();
        float emitDuration = ParticleUtil.GetMaxEmitDuration(particlePrefab);
        while (_durationTimer.Active)
        {
            ParticleSystem eff = ParticleUtil.Spawn(ParticleCategory.Skill, particlePrefab, base.Core.transform, "Mid", false, false);
            _emitTimer.Start(emitDuration);
            // The effect is despawned and respawned after each emit duration, or removed early
            // when the wall's duration runs out.
            while (_emitTimer.Active && _durationTimer.Active)
            {
                yield return null;
            }
            ParticleUtil.Despawn(eff);
        }
    }
}
