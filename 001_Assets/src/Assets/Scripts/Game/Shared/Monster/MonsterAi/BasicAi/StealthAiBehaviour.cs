/*
 * Makes a monster burrow out of reach after it has taken enough damage. OnDamaged, subscribed in
 * the constructor, adds up the damage. Once the total reaches a share of max HP, ProcessAction
 * waits the cast time, then turns off collision, forces invincibility and hides the shadow for
 * Duration, and restores them afterwards.
 */
using System.Collections;
using UnityEngine;

public class StealthAiBehaviour : MonsterAiBehaviour
{
    readonly GameCommon.Data.StealthBehaviour _desc;
    int _accumHp;

    public StealthAiBehaviour(GameMonster monster, GameCommon.Data.StealthBehaviour desc)
        : base(monster)
    {
        _desc = desc;

        Monster.OnDamagedEvent += OnDamaged;
    }

    public override void OnSpawned()
    {
        _accumHp = 0;
    }

    public void OnDamaged(float damaged)
    {
        // Fractions are dropped per hit: 12.7 damage adds 12.
        _accumHp += Mathf.FloorToInt(damaged);
    }

    public override bool ReadyToAction()
    {
        // Example: MaxHp 1000 and CastHpPercent 0.2 need 200 accumulated damage.
        return _accumHp >= Mathf.FloorToInt(Monster.MaxHp * _desc.CastHpPercent);
    }

    public override IEnumerator ProcessAction()
    {
        yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.CastTime, Monster.CanAction));

        if (!Monster.CanAction())
            yield break;

        // Reset only after a completed cast; an interrupted cast keeps the damage, so it is ready
        // again at once.
        _accumHp = 0;

        SpawnEffect();
        Monster.Collision.SetEnable(false);
        Monster.GetCondition(MonsterCondition.Invincible).SetForceActive(true);

        if (!Monster.IsBoss)
            Monster.Controller.OnHideHpBar(Transform);

        yield return CoroutineUtil.WaitForFixedUpdate;

        Animator.PlayAnimation("Burrow", false);
        Monster.Shadow.gameObject.SetActive(false);

        // Unlike the cast wait, no CanAction predicate is passed here.
        yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.Duration));

        SpawnEffect();
        Monster.Collision.SetEnable(true);
        Monster.GetCondition(MonsterCondition.Invincible).SetForceActive(false);
        Monster.Shadow.gameObject.SetActive(true);
    }

    private void SpawnEffect()
    {
        var particlePool = PathologicalGames.PoolManager.Pools["Particle"];
        var particlePrefab = particlePool.prefabs["Monster_Spawn"].GetComponent<ParticleSystem>();
        var particle = ParticleUtil.Spawn(ParticleCategory.Monster, particlePrefab, Monster.Position, Quaternion.identity, "Mid", true);
        ParticleUtil.SetSizeScale(particle, particlePrefab, Monster.Descriptor.GetEffectScale());
    }
}
