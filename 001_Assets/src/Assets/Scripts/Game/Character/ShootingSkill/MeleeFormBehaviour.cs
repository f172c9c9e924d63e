/*
 * Deals direct melee damage without bullets. OnEnable starts a loop that waits out the scaled
 * cooldown, then waits until the character can attack and an enemy is inside the detection box,
 * then hits every enemy returned for the attack box. Both boxes are placed from the form's
 * position plus _offset, which OnInit sets. An optional hit effect particle is loaded by Load and
 * spawned on each swing.
 */
using Core.Utility;
using GameCommon.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MeleeFormBehaviour : ShootingFormBase
{
    public ParticleSystem HitEffect;

    private GameObject _go;
    private Transform _tf;
    private GameCharacter _gameCharacter;
    private GameObject _gameCharacterGo;
    private MeleeForm _desc;
    /// <summary>
    /// Forward offset set in OnInit that moves the boxes to world z -2: at z 5 it is -7. It stays
    /// zero until OnInit runs.
    /// </summary>
    private Vector3 _offset;

    protected override void Load(IClassShootingForm desc, GameCharacter character)
    {
        _gameCharacter = character;
        _gameCharacterGo = character.gameObject;
        _desc = (MeleeForm)desc;

        // Without a hit effect name nothing is loaded, HitEffect stays null, and no preload entry
        // or particle is produced.
        if (_desc.HitEffect == null) return;

        var hitEffectPrefab = G.ResourceManager.LoadGameResource(_desc.HitEffect, "ShootingSkill");
        if (hitEffectPrefab == null)
        {
            G.Logger.ErrorFormat("슈팅 스킬 프리팹({0}) 로딩에 실패했습니다.", _desc.HitEffect);
            return;
        }

        HitEffect = hitEffectPrefab.GetComponent<ParticleSystem>();
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (HitEffect == null) return Enumerable.Empty<GameResourceEntry>();

        return new GameResourceEntry
        {
            PoolName = "Particle",
            ResourceName = HitEffect.name,
            Prefab = HitEffect.transform,
            Count = 1
        }.Yield();
    }

    public override float GetAttackRange()
    {
        // Far z edge of the attack box relative to the form: an offset of -7, AttackOffset.Y of 3
        // and AttackRange.Y of 4 give -7 + 3 + 2 = -2.
        return _offset.z + _desc.AttackOffset.Y + _desc.AttackRange.Y * 0.5f;
    }

    protected void Awake()
    {
        _go = gameObject;
        _tf = transform;
    }

    protected void OnEnable()
    {
        StartCoroutine(ProcessAttack());
    }

    protected void OnInit()
    {
        _offset = Vector3.forward * (-2.0f - transform.position.z);
    }

    private IEnumerator ProcessAttack()
    {
        while (_go.activeSelf)
        {
            // The wait comes before targeting, so the first swing after enabling comes no sooner
            // than one cooldown; a zero or negative cooldown still waits one fixed step.
            var cooldown = _desc.AttackCooldown * _gameCharacter.GetCooldownMultiplier();
            if (cooldown > 0.0f)
            {
                yield return StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(cooldown));
            }
            else
            {
                yield return CoroutineUtil.WaitForFixedUpdate;
            }

            while (!_gameCharacter.CanAttack || !AnyTargets())
            {
                yield return CoroutineUtil.WaitForFixedUpdate;
            }

            var center = _tf.position + _offset + new Vector3(_desc.AttackOffset.X, 0.0f, _desc.AttackOffset.Y);
            CollisionInfo[] results;
            int resultCount;
            // Passes -1 where AnyTargets passes 1, and every returned enemy is hit; the attack box
            // can differ from the detection box, so this query may return none.
            CollisionManager.QueryByBox(
                CollisionLayer.Enemy,
                center.x - _desc.AttackRange.X * 0.5f,
                center.z - _desc.AttackRange.Y * 0.5f,
                center.x + _desc.AttackRange.X * 0.5f,
                center.z + _desc.AttackRange.Y * 0.5f,
                -1, CollisionPredicate.TargetablePredicate,
                out results,
                out resultCount);

            // Damage is computed once per swing: 10 with a multiplier of 1.95 gives 19.5 to each
            // target, and three targets add 58.5 to ValidDamageCount.
            var damage = _desc.Damage * _gameCharacter.GetDamageMultiplier();
            for (var i = 0; i < resultCount; ++i)
            {
                var target = results[i].Targetable;
                // Knockback is rolled separately for each target, with KnockBackChance compared
                // against a random value from 0 to 1.
                target.OnHit(
                    _gameCharacterGo,
                    new HitInfo
                    {
                        Damage = damage,
                        Element = _gameCharacter.Element,
                        IsKnockBack = Random.value <= _desc.KnockBackChance
                    });

                _gameCharacter.ValidDamageCount += damage;
            }

            if (HitEffect != null)
            {
                ParticleUtil.Spawn(ParticleCategory.Default, HitEffect, transform, "Near", false, true);
            }

            // Counted once per swing, even when the attack box found no enemy.
            _gameCharacter.TotalShootCount++;
            _gameCharacter.ValidHitCount++;
        }
    }

    private bool AnyTargets()
    {
        var center = _tf.position + _offset + new Vector3(_desc.DetectOffset.X, 0.0f, _desc.DetectOffset.Y);
        CollisionInfo[] results;
        int resultCount;
        CollisionManager.QueryByBox(
            CollisionLayer.Enemy,
            center.x - _desc.DetectRange.X * 0.5f,
            center.z - _desc.DetectRange.Y * 0.5f,
            center.x + _desc.DetectRange.X * 0.5f,
            center.z + _desc.DetectRange.Y * 0.5f,
            1, CollisionPredicate.TargetablePredicate,
            out results,
            out resultCount);

        return resultCount > 0;
    }
}
