/*
 * Runs a monster action that summons other monsters in timed steps. Each execution picks one
 * pattern per sequence step, drawing from shuffled pools where a step lists several, and fixes
 * every spawn position in advance. OnUpdate then alternates two timers: when a step's delay runs
 * out it may show spawn marks and starts the pattern's spawn delay, and when that runs out the
 * monsters appear and the next step's delay begins. Summoned instance ids are kept so that
 * FillBlanks can refill empty slots, a phase change can clear them, and the action can cancel once
 * they are all gone. The caster can also be held invincible while the action runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using PathologicalGames;

using GameCommon.Data;


/// <summary>
/// Names one spawn slot as a pattern index plus a spawn index within that pattern, and serves as
/// the FillBlanks dictionary key.
/// </summary>
public struct SummonLocation
{
    public readonly int PatternIndex;
    public readonly int Index;

    public SummonLocation(int patternIndex, int index)
    {
        PatternIndex = patternIndex;
        Index = index;
    }

    public override int GetHashCode()
    {
        // Puts the pattern index in the high 16 bits and the spawn index in the low bits, so
        // pattern 2, index 3 hashes to 0x20003.
        return (PatternIndex << 16) | Index;
    }
}

public class SummonActionBehaviour : MonsterActionBehaviour
{
    readonly SummonAction _desc;
    /// <summary>
    /// Current sequence step; without looping it climbs to Sequence.Length after the last spawn,
    /// which IsCancelState checks.
    /// </summary>
    int _sequenceIdx;
    /// <summary>
    /// Counts a step's Delay before its spawn marks; it is set to null once it fires, so it fires
    /// only once.
    /// </summary>
    ActiveTimer _sequenceTimer;
    /// <summary>
    /// Counts the pattern's SpawnDelay between the marks and the monsters appearing.
    /// </summary>
    ActiveTimer _spawnTimer;

    /// <summary>
    /// Survives across executions; OnExecute drops dead ids, and OnPhaseChanged empties it.
    /// </summary>
    List<long> _summonedMonsters = new List<long>();
    /// <summary>
    /// One list per sequence step, holding one resolved position per spawn of that step's chosen
    /// pattern.
    /// </summary>
    readonly List<List<Vector3>> _targetPositions = new List<List<Vector3>>();
    /// <summary>
    /// Holds the latest monster placed in each slot; it is written only when FillBlanks is on.
    /// </summary>
    readonly Dictionary<SummonLocation, long> _summonedMonstersByLocation = new Dictionary<SummonLocation, long>();

    ParticleSystem _invincibleEff;

    AudioObject _invincibleSound;
    
    /// <summary>
    /// Chosen pattern index for each sequence step, in the same order as _desc.Sequence.
    /// </summary>
    readonly List<int> _patterns = new List<int>();


    public SummonActionBehaviour(GameMonster monster, SummonAction desc)
        : base(monster)
    {
        _desc = desc;
    }

    /// <summary>
    /// Consecutive steps with equal RandomPattern arrays draw from one shuffled copy without
    /// repeats until it runs out, then it is reshuffled; three steps on [0,1,2] might get 2,0,1,
    /// and a fourth starts a new shuffle. A different array also starts over, and a fixed step in
    /// between does not reset prev.
    /// </summary>
    void PatternInit()
    {
        _patterns.Clear();

        var list = new List<int>();
        var count = 0;
        int[] prev = null;

        foreach (var seq in _desc.Sequence)
        {
            if (seq.RandomPattern != null)
            {
                if (count >= list.Count || (prev != null && (prev.SequenceEqual(seq.RandomPattern) == false)))
                {
                    count = 0;

                    list.Clear();

                    list.AddRange(seq.RandomPattern);

                    // Suffle
                    for (var i = 0; i < seq.RandomPattern.Length; i++)
                    {
                        var j = UnityEngine.Random.Range(0, seq.RandomPattern.Length);
                        var temp = list[i];
                        list[i] = list[j];
                        list[j] = temp;
                    }
                }

                _patterns.Add(list[count]);
                count++;

                prev = seq.RandomPattern;
            }
            else
            {
                _patterns.Add(seq.Pattern);
            }
        }
    }

    /// <summary>
    /// Needs _patterns filled first. A spawn with two points gets a random position between them,
    /// so the marks and the monsters later share the same point.
    /// </summary>
    void SequenceInit()
    {
        _targetPositions.Clear();

        // parse sequence
        for (int i = 0; i < _desc.Sequence.Length; i++)
        {
            _targetPositions.Add(new List<Vector3>());

            // parse spawns and calc position
            foreach (var spawn in _desc.Patterns[_patterns[i]].Spawns)
            {
                if (spawn.Length > 1)
                    _targetPositions.Last().Add(CommonUtil.RandomVector3Range(spawn[0].ToVector3(), spawn[1].ToVector3()));
                else
                    _targetPositions.Last().Add(spawn[0].ToVector3());
            }
        }
    }

    public override void OnExecute()
    {
        // Pruning here means only live summons count for cancelling and clearing.
        _summonedMonsters = _summonedMonsters.Where(i => Monster.Controller.WaveManager.GetMonster(i) != null).ToList();

        PatternInit();
        SequenceInit();

        _sequenceIdx = 0;
        // Expects at least one sequence step.
        _sequenceTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.Sequence[0].Delay);

        ShowSpawnEffect(_patterns[0], 0);

        if (_desc.Invincible)
        {
            var condition = Monster.GetCondition(MonsterCondition.Invincible);
            // Forced on until OnStop turns it off.
            condition.SetForceActive(true);

            if (string.IsNullOrEmpty(_desc.InvincibleEffect) == false)
                _invincibleEff = ParticleUtil.Spawn(ParticleCategory.Monster, _desc.InvincibleEffect, Transform, "Mid", true, true);

            _invincibleSound = CommonUtil.PlayAudio(_desc.InvincibleSound, 1f, 0f);
            if (_invincibleSound != null)
                _invincibleSound.completelyPlayedDelegate = (audioObject) => _invincibleSound = null;
        }
    }

    public override void OnUpdate()
    {
        // The body sets _sequenceTimer to null, so this runs at most once per update.
        while (_sequenceIdx < _desc.Sequence.Length && (_sequenceTimer != null && _sequenceTimer.Active == false))
        { 
            _sequenceTimer = null;

            int pIndex = _patterns[_sequenceIdx];
            ShowSpawnEffect(pIndex, _sequenceIdx);

            _spawnTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.Patterns[pIndex].SpawnDelay);
        }

        if (_spawnTimer != null && _spawnTimer.Active == false)
        {
            _spawnTimer = null;

            // Keeps the step and pattern before advancing, because SpawnMonster needs the
            // positions of the step that just finished.
            var prevIdx = _sequenceIdx;
            var pIndex = _patterns[_sequenceIdx];

            _sequenceIdx++;

            if (_desc.SequenceLoop)
            {
                // 처음을 맞추면 새로 초기화.
                if (_sequenceIdx == 0)
                {
                    PatternInit();
                    SequenceInit();
                }

                // Wraps a looped sequence back to step 0: with 3 steps, finishing step 2 gives 3 %
                // 3 = 0.
                _sequenceIdx %= _desc.Sequence.Length;
            }

            // Without looping, no timer follows the last step, so updates do nothing more and
            // IsCancelState can end the action.
            if (_sequenceIdx < _desc.Sequence.Length)
            {
                var nextSequence = _desc.Sequence[_sequenceIdx];
                _sequenceTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, nextSequence.Delay);
            }

            SpawnMonster(pIndex, prevIdx);
        }

        // Spawns the invincible effect again if its pooled object has been deactivated.
        if (_invincibleEff != null && _invincibleEff.gameObject.activeSelf == false)
            _invincibleEff = ParticleUtil.Spawn(ParticleCategory.Monster, _desc.InvincibleEffect, Transform, "Mid", true, true);
    }

    public override void OnStop()
    {
        if (_desc.Invincible)
        {
            var condition = Monster.GetCondition(MonsterCondition.Invincible);
            condition.SetForceActive(false);

            if (_invincibleEff != null)
            {
                ParticleUtil.Despawn(_invincibleEff);
                _invincibleEff = null;
            }

            // 죽긴 했지만, 소리가 남아 있는 경우는 Stop 한다.
            if (_invincibleSound != null && _invincibleSound.IsPlaying())
            {
                _invincibleSound.Stop();
                _invincibleSound = null;
            }
        }
    }

    void SpawnMonster(int patternIdx, int sequenceIdx)
    {
        var pattern = _desc.Patterns[patternIdx];

        if (pattern.MonsterId == G.GameSettings.MeteorMonsterId)
        {
            // Meteors go through a coroutine with a fixed origin at world zero and the resolved
            // targets as destinations, not through pooled prefabs.
            var spawnMeteorPos = new[] { new Vector3(0f, 0f, 0f) };

            var destMeteorPos = new List<Vector3>();
            for (var i = 0; i < pattern.Spawns.Length; i++)
            {
                var pos = _targetPositions[sequenceIdx][i];
                if (pattern.Relative) pos += Transform.position;
                destMeteorPos.Add(pos);
            }
            
            Monster.Controller.StartCoroutine(SpawnExtension.ProcessMeteorSpawn(Monster.Controller, spawnMeteorPos, destMeteorPos.ToArray(), Monster.DamageMultiplier, 1.0f));
            return;
        }

        if (GameCommon.Data.Monster.Table.ContainsKey(pattern.MonsterId) == false)
        {
            G.Logger.ErrorFormat("몬스터 정의를 찾을 수 없습니다, {0}", pattern.MonsterId);
            return;
        }

        var pool = PoolManager.Pools["InGameObject"];
        Transform resource;
        if (pool.prefabs.TryGetValue(pattern.MonsterId.ToString(), out resource) == false)
        {
            G.Logger.ErrorFormat("몬스터 Prefab을 찾을 수 없습니다, {0}", pattern.MonsterId);
            return;
        }

        for (int i = 0; i < pattern.Spawns.Length; i++)
        {
            // FillBlanks
            long summoned;
            // Skips a slot whose earlier occupant is still alive. Slots are keyed by pattern, so
            // steps that reuse a pattern share its slots.
            if (_desc.FillBlanks && _summonedMonstersByLocation.TryGetValue(new SummonLocation(patternIdx, i), out summoned))
            {
                if (Monster.Controller.WaveManager.GetMonster(summoned) != null) continue;
            }

            // change position
            var spawn = pattern.Spawns[i];

            // Ranged spawns reuse the position chosen in SequenceInit, and single points are read
            // straight from the data.
            var destPos = spawn.Length > 1 ? _targetPositions[sequenceIdx][i] : spawn[0].ToVector3();

            if (pattern.Relative)
                destPos += Transform.position;

            // Measured from the summoner to the final spot, and used as the follow offset.
            var moveDir = destPos - Monster.Position;

            // With SpawnAppear, the monster starts at an offset and StartSpawnAppear moves it onto
            // destPos over Duration.
            var spawnPos = pattern.SpawnAppear == null ? destPos :
                destPos + pattern.SpawnAppear.PositionBase.ToVector3();

            var monster = GameMonster.Spawn(Monster.Controller, resource, spawnPos);
            if (pattern.IsFollow)
                monster.Movement.StartFollowPattern(Monster, moveDir, pattern.FollowingMoveSpeed);
            if (pattern.CircularMove != null)
                monster.Movement.StartCircularPattern(pattern.CircularMove.Direction.ToVector3(), pattern.CircularMove.Duration);
            if (pattern.SpawnAppear != null)
                monster.Movement.StartSpawnAppear(destPos, pattern.SpawnAppear.Duration);

            monster.Movement.StartMovePattern(pattern.MovePattern);
            // Silence holds the summon back from acting for ActionDelay.
            monster.GetCondition(MonsterCondition.Silence).Set(pattern.ActionDelay);

            _summonedMonsters.Add(monster.InstanceId);

            if (_desc.FillBlanks)
            {
                var location = new SummonLocation(patternIdx, i);
                _summonedMonstersByLocation[location] = monster.InstanceId;
            }
        }
    }

    public void ShowSpawnEffect(int patternIdx, int sequenceIdx)
    {
        var pattern = _desc.Patterns[patternIdx];

        // With no spawn delay there is no gap for a mark, so none is shown.
        if (pattern.SpawnDelay <= 0)
            return;

        for (int i = 0; i < pattern.Spawns.Length; i++)
        {
            Vector3 destPos = _targetPositions[sequenceIdx][i];
            if (pattern.Relative)
                destPos += Transform.position;

            var spawnPos = pattern.SpawnAppear == null ? destPos :
                destPos + pattern.SpawnAppear.PositionBase.ToVector3();

            var poolParticle = PoolManager.Pools["Particle"];
            var resource = poolParticle.prefabs["Monster_SpawnMark"].GetComponent<ParticleSystem>();
            
            // 맵 Y 위치 없이 Monster Y 위치가 Map 좌표계 상 Y 값에 있으니, 일단 0으로 떄려넣음. 큰 문제 없을듯..
            var ps = ParticleUtil.Spawn(ParticleCategory.Monster, resource, new Vector3(spawnPos.x, 0f, spawnPos.z), Quaternion.identity, null);
            ParticleUtil.SetSizeScale(ps, resource, _desc.Patterns[patternIdx].SpawnDelayEffectScale);
        }
    }

    /// <summary>
    /// Live summons are destroyed only when MonsterClear is set, but tracking is always emptied, so
    /// the next phase neither refills nor clears them.
    /// </summary>
    public override void OnPhaseChanged()
    {
        if (_desc.MonsterClear)
        {
            var waveManager = Monster.Controller.WaveManager;
            foreach (var id in _summonedMonsters)
            {
                var monster = waveManager.GetMonster(id);
                if (monster != null)
                    monster.TryDestroy(true, true);
            }
        }

        _summonedMonsters.Clear();
        _summonedMonstersByLocation.Clear();
    }

    /// <summary>
    /// Only a non-looping ChangePattern action cancels, and only after every step has spawned and
    /// none of its tracked summons is still alive.
    /// </summary>
    public override bool IsCancelState()
    {
        if (_desc.SequenceLoop == false)
        {
            if (_desc.ChangePattern && _sequenceIdx >= _desc.Sequence.Length)
            {
                return _summonedMonsters.Any(i => Monster.Controller.WaveManager.GetMonster(i) != null) == false;
            }
        }

        return false;
    }
}
