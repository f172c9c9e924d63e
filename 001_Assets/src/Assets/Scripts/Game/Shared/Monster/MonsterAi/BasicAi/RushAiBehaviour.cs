/*
 * Makes a monster rush a target in front of it. A box-shaped TargetTracker added at construction
 * reports targets in range. Each attack dashes away, dashes back to the target's edge, hits it and
 * returns to where it started. The action runs as a chain of dash coroutines on the monster, and
 * each of them stops early if the monster can no longer act. The cooldown starts before the first
 * dash.
 */
using System.Collections;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

public class RushAiBehaviour : MonsterAiBehaviour
{
    readonly GameCommon.Data.RushBehaviour _desc;
    readonly TargetTracker _targetTracker;
    readonly Targetable _target;
    readonly ActiveTimer _coolDownTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    bool _isActionRange = false;

    public RushAiBehaviour(GameMonster monster, GameCommon.Data.RushBehaviour desc)
        : base(monster)
    {
        _desc = desc;

        var range = _desc.Range.ToVector2();
        var offset = _desc.Offset.ToVector2();
        var layers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Targets);

        _targetTracker = Go.AddComponent<TargetTracker>();
        _targetTracker.NumberOfTargets = -1;
        _targetTracker.PerimeterShape = TargetTracker.PerimeterShapes.Box;
        _targetTracker.TargetLayers = layers;
        // The descriptor's 2D x/y values are mapped onto the x/z plane, with y set to 0.
        _targetTracker.Range = new Vector3(range.x, 0, range.y);
        _targetTracker.PerimeterPositionOffset = new Vector3(offset.x, 0, offset.y);

        _target = Monster.GetComponent<Targetable>();

    }

    protected override void UpdateAction()
    {
        // Cached each update and read by IsActionRange and ReadyToAction.
        _isActionRange = _targetTracker.AnyTargets();
    }

    public override bool IsActionRange()
    {
        return _isActionRange;
    }

    public override bool ReadyToAction()
    {
        return IsActionRange() && _coolDownTimer.Active == false;
    }

    public override IEnumerator ProcessAction()
    {
        var targets = _targetTracker.Targets.ToArray();
        if (!targets.Any())
        {
            // Clearing the flag keeps ReadyToAction false until the next UpdateAction refreshes
            // it.
            _isActionRange = false;
            yield break;
        }

        // 가이드 공격: 1대만 공격하도록 한다
        var target = targets.First();

        var targetDist = 0f;
        // Gap along z between the monster's near edge and the target's far edge. Example: monster
        // at z 20 with depth 2 and target at z 10 with depth 4 give 19 − 12 = 7; an overlapping
        // target clamps to 0.
        var diff = (Transform.position.z - _target.CollisionSize.y * 0.5f) - (target.transform.position.z + target.CollisionSize.y * 0.5f);
        if (diff <= 0f)
        {
            targetDist = 0f;
        }
        else
        {
            targetDist = Mathf.Abs(diff);
        }
        _coolDownTimer.Start(_desc.AttackCoolDown);


        Monster.OnAttackEvent();

        // 전진
        yield return Monster.StartCoroutine(ProcessDash(10f, 0.5f / _desc.AttackSpeed, EaseType.EaseInCubic));

        if (!Monster.CanAction())
            yield break;

        // 후진
        yield return Monster.StartCoroutine(ProcessDash(-(targetDist + 10f), 0.5f / _desc.AttackSpeed, EaseType.Linear));

        if (!Monster.CanAction())
            yield break;

        // 공격
        target.OnHit(Go, new HitInfo
        {
            Monster = Monster,
            Damage = _desc.AttackDamage * Monster.DamageMultiplier,
            Element = Monster.Element,
        });

        Monster.OnAttackedEvent();
        yield return Monster.StartCoroutine(ProcessDash(targetDist, 1f / _desc.AttackSpeed, EaseType.Linear));
    }

    IEnumerator ProcessDash(float velocity, float duration, EaseType ease)
    {
        // The tween runs from 0 to velocity. Each fixed step moves the monster by the change in
        // the tweened value since the last step, so the movement follows the ease curve.
        var tweenvar = new TweenVar(0f, velocity, duration, ease);
        var prevVar = tweenvar.value;
        while (tweenvar.elapsed < tweenvar.duration)
        {
            var value = tweenvar.Update(Time.fixedDeltaTime);
            Monster.Position = Monster.Position + Vector3.forward * (value - prevVar);
            prevVar = value;

            yield return CoroutineUtil.WaitForFixedUpdate;

            if (!Monster.CanAction())
                yield break;
        }
    }
}
