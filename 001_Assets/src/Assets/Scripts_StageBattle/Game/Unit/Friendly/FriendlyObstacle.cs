/*
 * A pooled allied obstacle that claims a box on the player collision layer and knocks back enemies
 * overlapping it when placed. It strikes back at whatever hits it and despawns once its health
 * reaches zero. Awake must run before Init, because Init uses the Targetable found there. Each hit
 * goes from Targetable.OnHitEvent to OnDamaged, which counterattacks at once. The damage itself is
 * applied a fixed step later, in ProcessDamaged. OnDespawned removes the collision box and health
 * bar that Init created.
 */
using UnityEngine;
using System.Collections;
using GameCommon.Data;
using System.Linq;
using PathologicalGames;

public class FriendlyObstacle : GameControlObject
{
    private CharacterElement _element;

    private Vector2 _size;

    private float _maxHp;
    private float _hp;

    private float _attackDamage;

    private CollisionInstance _collision;

    private Targetable _targetable;

    public void Init(CharacterElement element, Vector2 size, float maxHp, float hpPercent, float attackDamage)
    {
        _element = element;
        _size = size;
        _maxHp = maxHp;
        // Starting health is a fraction of the maximum: maxHp 200 with hpPercent 0.5 gives 100.
        _hp = maxHp * hpPercent;
        _attackDamage = attackDamage;

        // The bar clamps health at zero, so an overkill shows an empty bar. For example, 100 of
        // 200 shows 0.5.
        Controller.OnShowHpBar(transform, () => Mathf.Max(_hp, 0) / _maxHp, GameHpBar.AllyColor);
        _targetable.CollisionSize = _size;

        _collision = CollisionManager.CreateInstance(CollisionLayer.Player, gameObject, transform.position.x, transform.position.z, _size.x, _size.y, _targetable);

        // 결계와 충돌할 때 앞으로 튕겨나감
        CollisionInfo[] results;
        int count;

        CollisionManager.QueryByBox(
            CollisionLayer.Enemy,
            _collision.Bounds,
            -1,
            CollisionPredicate.TargetablePredicate,
            out results,
            out count);

        if (count > 0)
        {
            // Only the first count entries of results hold valid hits.
            var targets = results.Take(count).Select(result => result.Targetable);

            foreach (var target in targets)
            {
                target.OnHit(
                    gameObject,
                    new HitInfo
                    {
                        Element = _element,
                        IsKnockBack = true,
                        KnockBackDistance = _size.y,
                        CheckSkillImmune = true
                    });
            }
        }
    }

    protected void Awake()
    {
        CommonUtil.SetLayerInChildren(gameObject, LayerMask.NameToLayer("Mid"));

        _targetable = GetComponent<Targetable>();
        // Awake runs once per instance, so reusing a pooled obstacle does not add this handler
        // again.
        _targetable.OnHitEvent += OnDamaged;
    }

    protected void OnSpawned()
    {
        var prefab = PoolManager.Pools["Particle"].prefabs["Monster_Spawn"].GetComponent<ParticleSystem>();
        var particle = ParticleUtil.Spawn(ParticleCategory.Skill, prefab, transform, "Mid", false, true);
        ParticleUtil.SetSizeScale(particle, prefab, 1);
    }

    protected void OnDespawned()
    {
        Controller.OnHideHpBar(transform);
        CollisionManager.DeleteInstance(_collision);
        _collision = null;
    }

    private void CounterAttack(GameObject source)
    {
        if (!gameObject.activeSelf)
            return;

        if (_hp <= 0)
            return;

        if (_targetable == null)
            return;

        var sourceTargetable = source != null ? source.GetComponent<Targetable>() : null;
        // A zero attackDamage turns off the counterattack, as does an attacker without a
        // Targetable.
        if (_attackDamage > 0 && sourceTargetable != null)
        {
            sourceTargetable.OnHit(
                gameObject,
                new HitInfo
                {
                    Damage = _attackDamage,
                    Element = _element,
                    IsKnockBack = true,
                    CheckSkillImmune = true
                });
        }
    }

    private void OnDamaged(GameObject source, HitInfo info)
    {
        CounterAttack(source);

        if (!gameObject.activeSelf)
            return;

        StartCoroutine(ProcessDamaged(info));
    }

    IEnumerator ProcessDamaged(HitInfo info)
    {
        yield return CoroutineUtil.WaitForFixedUpdate;

        // If two hits arrive in the same step, the first can bring health to zero and despawn the
        // obstacle. This guard stops the second hit from despawning it again.
        if (_hp <= 0)
            yield break;
        
        _hp -= info.Damage;
        if (_hp <= 0)
            SpawnPoolUtil.Despawn("InGameObject", transform);
    }
}
