/*
 * Moves the monster through a looping series of target positions. Each pattern sets a duration and
 * a target. The target is random between two corners or a fixed point, can be relative to the
 * current position, and can have its X taken from a random party character. Each fixed step moves
 * the monster so it arrives just as the duration timer ends, after which the next pattern is
 * chosen.
 */
using System;
using System.Linq;

using UnityEngine;

using GameCommon.Data;


public class SimpleMoveActionBehaviour : MonsterActionBehaviour
{
    readonly SimpleMoveAction _desc;
    int _idx;
    readonly ActiveTimer _durationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    Vector3 _targetPos;

    public SimpleMoveActionBehaviour(GameMonster monster, SimpleMoveAction desc)
        : base(monster)
    {
        _desc = desc;
    }

    public override void OnExecute()
    {
        _idx = 0;
        CalcTargetPos();
    }

    public override void OnUpdate()
    {
        // Sequence
        if (_durationTimer.Active == false)
        {
            _idx++;
            // The modulo wraps the index back to the first pattern, so movement repeats for as
            // long as the action runs.
            _idx = _idx % _desc.Patterns.Length;

            CalcTargetPos();
        }

        var distance = _targetPos - Monster.Position;
        // Speed is the remaining distance over the remaining time. For example, 4 units left with
        // 2 s remaining is 2 units/s, which moves 0.04 in a 0.02 s step.
        var speed = distance.magnitude / _durationTimer.RemainTime;

        // Clamping to the remaining time keeps the final step from overshooting the target.
        var moveDuration = Mathf.Min(_durationTimer.RemainTime, Time.fixedDeltaTime);
        var newPos = distance.normalized * speed * moveDuration;

        Monster.Position += newPos;
    }

    void CalcTargetPos()
    {
        var current = _desc.Patterns[_idx];

        _durationTimer.Start(current.Duration);

        var positionRange = current.PositionRange;
        if (positionRange.Length > 1)
            _targetPos = CommonUtil.RandomVector3Range(positionRange[0].ToVector3(), positionRange[1].ToVector3());
        else
            _targetPos = positionRange[0].ToVector3();

        if (current.Relative)
            _targetPos += Monster.Position;

        if (current.AlignRandomPlayer)
        {
            var characters = Monster.Controller.Party.GetCharacters().ToArray();
            // Only X is replaced, so the party must have at least one character.
            _targetPos.x = characters[UnityEngine.Random.Range(0, characters.Length)].transform.position.x;
        }
    }
}
