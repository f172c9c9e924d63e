/*
 * Moves a bullet forward over Range along an eased curve. The TweenVar runs from 0 to Range over a
 * normalized duration of 1. Each fixed step advances it by the fraction of Range covered at the
 * current speed, then moves the bullet by the change in the eased value. The bullet explodes once
 * the tween's elapsed time reaches its duration.
 */
using Holoville.HOTween;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/StraightBulletMoveType")]
public class StraightBulletMoveType : BulletMoveTypeBase
{
    public float Range;
    public EaseType Ease;

    private TweenVar _tweenRange;
    private float _prevRange;

    protected override void Awake()
    {
        base.Awake();

        _tweenRange = new TweenVar(
            0,
            Range,
            1,
            Ease
        );
    }

    protected void OnSpawned()
    {
        // Records the eased value at the start, so the first step's movement is measured from the
        // beginning of the curve.
        _prevRange = _tweenRange.Update(0);
    }

    protected void FixedUpdate()
    {
        if (_tweenRange.elapsed >= _tweenRange.duration)
        {
            ProcessExplosion();
        }
        else
        {
            //값이 잘못된 경우가 있어서 clamp로 범위 수정
            float range = _tweenRange.Update(Time.fixedDeltaTime * BulletBase.CurrentSpeed / Range, true);
            // Speed 10, Range 20 and a fixed step of 0.02 advance the tween by 0.01 per step,
            // about 100 steps in all. Moving by the difference between eased values keeps the
            // total travel at Range, whatever the ease or changes in CurrentSpeed.
            Vector3 pos = Tf.position + Tf.forward * (range - _prevRange);

            Tf.position = pos;
            CollisionManager.SetPosition(BulletBase.Collision, pos);
            _prevRange = range;
        }
    }
}
