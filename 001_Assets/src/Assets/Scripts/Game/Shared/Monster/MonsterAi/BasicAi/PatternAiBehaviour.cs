/*
 * Runs a monster's phased attack pattern by driving child AI behaviours built from data. The
 * constructor creates one child per described behaviour by reflection, and each phase lists a
 * sequence of steps that point into those children by index. Only the children named by the
 * current phase are enabled and get FixedUpdate. UpdateAction moves to the next phase on an HP
 * threshold or a phase timer, while ReadyToAction and ProcessAction walk the step sequence. One
 * cooldown timer is shared by all steps, so after any step the whole pattern waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class PatternAiBehaviour : MonsterAiBehaviour
{
    readonly GameCommon.Data.PatternBehaviour _desc;
    /// <summary>
    /// Kept in the same order as the descriptor's behaviours, because sequence steps address
    /// children by BehaviourIndex.
    /// </summary>
    readonly List<MonsterAiBehaviour> _aiBehaviours = new List<MonsterAiBehaviour>();
    readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    readonly ActiveTimer _phaseTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);

    /// <summary>
    /// Current phase, and below it the current step in that phase's sequence; both reset on spawn,
    /// and the step goes back to 0 on every phase change.
    /// </summary>
    int _phaseIdx;
    int _seqIdx;

    public PatternAiBehaviour(GameMonster monster, GameCommon.Data.PatternBehaviour desc)
        : base(monster)
    {
        _desc = desc;

        var executingAssembly = Assembly.GetExecutingAssembly();
        foreach (var behaviourDesc in _desc.Behaviours)
        {
            // The type is looked up by name in this assembly and constructed with (monster,
            // descriptor); children start disabled until a phase enables them.
            var type = executingAssembly.GetType(behaviourDesc.GetComponentName());
            var behaviour = Activator.CreateInstance(type, Monster, behaviourDesc) as MonsterAiBehaviour;
            if (behaviour == null)
            {
                G.Logger.Error("Behaviour Class 생성에 실패했습니다, " + behaviourDesc.GetComponentName());
                continue;
            }

            behaviour.Enabled = false;
            _aiBehaviours.Add(behaviour);
        }
    }

    public override void OnSpawned()
    {
        _phaseIdx = 0;
        _seqIdx = 0;
        _coolDownTimer.Stop();

        _phaseTimer.Start(_desc.Phases[_phaseIdx].NextTime);

        foreach (var behavior in _aiBehaviours)
            behavior.Enabled = false;

        // After every child is disabled above, only the children used by phase 0 are turned back
        // on.
        SetBehaviourEnable(0, true);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        foreach (var behaviour in _aiBehaviours.Where(aiBehaviour => aiBehaviour.Enabled))
            behaviour.FixedUpdate();
    }

    protected override void UpdateAction()
    {
        // The last phase has no successor, so once it is reached no transition is checked.
        if (_phaseIdx >= _desc.Phases.Length - 1)
            return;

        var currentPhase = _desc.Phases[_phaseIdx];
        // Example: NextHpPercent 0.5 with Hp 49 of MaxHp 100 gives 0.49 ≤ 0.5 and advances; a zero
        // value turns that condition off, so a phase with both values zero never advances.
        if ((currentPhase.NextHpPercent > 0f && currentPhase.NextHpPercent >= (float)Monster.Hp / Monster.MaxHp) ||
            (currentPhase.NextTime > 0f && !_phaseTimer.Active))
        {
            SetBehaviourEnable(_phaseIdx, false);
            ++_phaseIdx;
            _seqIdx = 0;

            // The timer is only restarted when the new phase is not the last, since the last phase
            // is never checked.
            if (_phaseIdx < _desc.Phases.Length - 1)
                _phaseTimer.Start(_desc.Phases[_phaseIdx].NextTime);

            SetBehaviourEnable(_phaseIdx, true);

            // The move pattern and the effect come from the phase being left, not from the new
            // one.
            Monster.Movement.StartMovePattern(currentPhase.NextMovePattern);

            if (!String.IsNullOrEmpty(currentPhase.NextPhaseEffect))
                ParticleUtil.Spawn(ParticleCategory.Monster, currentPhase.NextPhaseEffect, Transform, "Mid", true);
        }
    }

    void SetBehaviourEnable(int phase, bool enable)
    {
        foreach (var sequence in _desc.Phases[phase].Sequence)
            _aiBehaviours[sequence.BehaviourIndex].Enabled = enable;
    }

    public override bool IsActionRange()
    {
        var seq = _desc.Phases[_phaseIdx].Sequence[_seqIdx];
        var behaviour = _aiBehaviours[seq.BehaviourIndex];

        return behaviour.IsActionRange();
    }

    public override bool ReadyToAction()
    {
        // 쿨다운은 행동단위가 아닌 전체가 기다려야 하므로, 여기서 쿨다운 검사
        if (_coolDownTimer.Active)
            return false;

        var seq = _desc.Phases[_phaseIdx].Sequence[_seqIdx];
        var behaviour = _aiBehaviours[seq.BehaviourIndex];
        var ready = behaviour.ReadyToAction();
        // A step that is not ready is skipped: the index moves on so the next poll tries the
        // following step, while false is still returned this time.
        if (!ready)
            ProgressNextSequence();

        return ready;
    }

    public override IEnumerator ProcessAction()
    {
        var action = _desc.Phases[_phaseIdx].Sequence[_seqIdx];
        var behaviour = _aiBehaviours[action.BehaviourIndex];

        // code에서 yield 를 돌린다고 해서 CoroutineVariable로 전환하는것이 아니므로 자체적으로 돌려주면 됨.
        // 따라서 대상 Behaviour에 Enabled 속성을 사용하는 것이 아니라, 
        // 몬스터 CoroutineEnabled 속성을 활용하여 상위에서 처리되도록 유도한다.
        yield return Monster.StartCoroutine(behaviour.ProcessAction());

        // The cooldown comes from the step just run and blocks every step through ReadyToAction.
        _coolDownTimer.Start(action.CoolDown);

        // If the monster can no longer act, the index stays put, so the same step is tried again
        // after the cooldown.
        if (!Monster.CanAction())
            yield break;

        ProgressNextSequence();
    }

    void ProgressNextSequence()
    {
        ++_seqIdx;
        // Wraps around, e.g. with three steps index 2 advances to 0.
        _seqIdx = _seqIdx % _desc.Phases[_phaseIdx].Sequence.Length;
    }
}
