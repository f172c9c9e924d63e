/*
 * Makes a monster cast skill immunity on nearby monsters on a cooldown. ProcessAction starts the
 * cooldown and waits out the cast time. It then gives every monster found in a circle around the
 * caster immunity for ImmuneTime. A repeated shield effect and a repeated sound cover the same
 * span.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class SkillImmuneCasterAiBehaviour : MonsterAiBehaviour
{
    readonly GameCommon.Data.SkillImmuneCasterBehaviour _desc;
    readonly ActiveTimer _castTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    public SkillImmuneCasterAiBehaviour(GameMonster monster, GameCommon.Data.SkillImmuneCasterBehaviour desc)
        : base(monster)
    {
        _desc = desc;
    }

    public override void OnSpawned()
    {
        _castTimer.Stop();
    }

    public override bool ReadyToAction()
    {
        return _castTimer.Active == false;
    }

    public override IEnumerator ProcessAction()
    {
        // The cooldown starts when the cast begins, so it includes the cast time.
        _castTimer.Start(_desc.CastCoolDown);
        Monster.OnAttackEvent();

        // The wait ends early if the monster can't act, and the check below then cancels the cast
        // before any immunity is given.
        yield return Monster.StartCoroutine(CoroutineUtil.WaitForSecondsOnFixedUpdate(_desc.CastTime, Monster.CanAction));

        if (!Monster.CanAction())
            yield break;

        // 몬스터 주변의 몬스터들에게 스킬 면역을 부여한다
        CollisionInfo[] results;
        int resultCount;
        CollisionManager.QueryByCircle(CollisionLayer.Enemy, Transform.position.x, Transform.position.z, _desc.CastRadius, -1, CollisionPredicate.MonsterPredicate, out results, out resultCount);
        // Only the first resultCount entries of the results array are used as hits.
        foreach (var monster in results.Take(resultCount).Select(t => t.Go.GetComponent<GameMonster>()))
            monster.GetCondition(MonsterCondition.SkillImmune).SetIfLongerThan(_desc.ImmuneTime);

        // 이펙트를 구체 크기에 맞게 생성해준다. 이펙트가 루프되지 않는 경우 반복해서 출력한다.
        var particlePool = PathologicalGames.PoolManager.Pools["Particle"];
        var particlePrefab = particlePool.prefabs["Monster_SkillImmuneShield"].GetComponent<ParticleSystem>();
        Monster.StartCoroutine(ParticleUtil.ProcessEveryEmitDuration(particlePrefab, _desc.ImmuneTime, () =>
            {
                var particle = ParticleUtil.Spawn(ParticleCategory.Monster, particlePrefab, Transform, "Mid", true, true);
                ParticleUtil.SetSizeScale(particle, "Monster_SkillImmuneShield", _desc.EffectScale);
                return particle;
            }
        ));

        Monster.StartCoroutine(ProcessSoundEffect());

        Monster.OnAttackedEvent();
    }

    IEnumerator ProcessSoundEffect()
    {
        var duration = AudioController.GetAudioItem("Monster_Blocker").subItems.First().Clip.length;
        var count = 0;
        if (duration > 0)
            count = Mathf.CeilToInt(_desc.ImmuneTime / duration);

        for (var i = 0; i < count; ++i)
        {
            AudioController.Play("Monster_Blocker");
            yield return new WaitForSeconds(duration);
        }
    }
}
