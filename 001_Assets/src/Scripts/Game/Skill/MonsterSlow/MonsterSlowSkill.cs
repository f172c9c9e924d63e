/*
 * Slows every monster the wave manager reports as spawned, plus any that spawn meanwhile, until
 * the shared timer expires, then restores animation speed and cooldowns. The first cast starts the
 * ProcessSkill coroutine, which subscribes to spawn events, polls the timer each fixed update and
 * unsubscribes afterwards; a recast while active reapplies the slow with the remaining time
 * instead.
 */
using System.Collections;
using System.Collections.Generic;
using GameCommon;
using UnityEngine;

/// <summary>
/// 몬스터 슬로우 스킬.
/// </summary>
[AddComponentMenu("Scripts/Game/Skill/MonsterSlowSkill")]
public class MonsterSlowSkill : SkillBase
{
    /// <summary>
    /// Duration.
    /// </summary>
    public float Duration;

    /// <summary>
    /// 이펙트 위치.
    /// </summary>
    public Vector3 EffectPosition;

    /// <summary>
    /// 슬로우 퍼센트
    /// </summary>
    private float _slowPercent;

    /// <summary>
    /// 몬스터 증감 체크
    /// </summary>
    private readonly List<GameMonster> _monsterList = new List<GameMonster>();
    
    /// <summary>
    /// 타이머.
    /// </summary>
    private readonly ActiveTimer _durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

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
    /// Parameters[0] is the slow fraction; with no parameters _slowPercent stays unchanged, zero
    /// initially.
    /// </summary>
    protected override void OnInit()
    {
        if (Parameters.Length > 0)
            _slowPercent = Parameters[0];
    }

    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, EffectPosition, Quaternion.identity, "Mid");
        }
        
        // Read Active before Start so a recast can tell whether a ProcessSkill loop is already
        // polling the timer; a second coroutine would subscribe OnMonsterSpawned twice.
        var alreadyRunning = _durationTimer.Active;
        _durationTimer.Start(Duration);
        
        if (!alreadyRunning)
        {
            StartCoroutine(ProcessSkill());
        }
        else
        {
            foreach (var monster in Controller.WaveManager.GetSpawnedMonsters())
            {
                SlowMonster(monster, _durationTimer.RemainTime);
            }
        }
    }
    
    private IEnumerator ProcessSkill()
    {
        Controller.WaveManager.OnMonsterSpawnedEvent += OnMonsterSpawned;
        
        _monsterList.Clear();
        
        foreach (var monster in Controller.WaveManager.GetSpawnedMonsters())
        {
            SlowMonster(monster,_durationTimer.RemainTime);
            _monsterList.Add(monster);
        }
        
        while (_durationTimer.Active)
        {
            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        // Recovery walks the wave manager's current monsters, so it reaches whatever is spawned
        // when the timer ends.
        foreach (var monster in Controller.WaveManager.GetSpawnedMonsters())
        {
            RecoverMonster(monster);
        }

        Controller.WaveManager.OnMonsterSpawnedEvent -= OnMonsterSpawned;
        _monsterList.Clear();
    }

    /// <summary>
    /// Monsters spawned mid-slow get only the timer's remaining time.
    /// </summary>
    private void OnMonsterSpawned(GameMonster monster)
    {
        SlowMonster(monster, _durationTimer.RemainTime);
        _monsterList.Add(monster);
    }

    private void SlowMonster(GameMonster monster, float duration)
    {
        monster.GetCondition(MonsterCondition.SlowMoveSpeed).Set(_slowPercent, duration);

        // E.g. _slowPercent 0.3 gives animation scale 0.7 and cooldown multiplier 1/0.7 ≈ 1.43.
        float timeScale = 1.0f - _slowPercent;
        monster.SetAnimationTimeScale(timeScale);
        // The animation still receives the unclamped value; the clamp only keeps the division
        // finite when _slowPercent is 1 or more.
        if (timeScale <= 0.0f)
        {
            timeScale = Mathf.Epsilon;
        }
        monster.SetCoolDownMultiplier(1.0f / timeScale);
    }

    private void RecoverMonster(GameMonster monster)
    {
        monster.SetAnimationTimeScale(1.0f);
        monster.SetCoolDownMultiplier(1.0f);
    }
}
