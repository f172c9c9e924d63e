/*
 * Flies a bullet to a fixed TargetPosition using the same one-second arc sequence as the curved
 * type. The arc is stretched to last dist/Speed. Collision is turned off for the whole flight and
 * turned back on just before the explosion, so only the landing can hit. There is no height
 * correction, so the bullet ends level with its launch height.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/TargetCurvedBulletMoveType")]
public class TargetCurvedBulletMoveType : BulletMoveTypeBase
{
    public float UpRange;

    private TweenObject<Vector3> _tweenObject;
    private IHOTweenComponent _arcTweener;

    protected override void Awake()
    {
        base.Awake();

        _tweenObject = new TweenObject<Vector3> {Value = Vector3.zero};

        var seq = new Sequence(new SequenceParms().AutoKill(false).UpdateType(UpdateType.FixedUpdate));
        seq.Append(_tweenObject.TweenTo("Value", Vector3.up * UpRange, 0.5f, true, 0f, 1, LoopType.Restart, true, EaseType.EaseOutCubic));
        seq.Append(_tweenObject.TweenTo("Value", -Vector3.up * UpRange, 0.5f, true, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic));
        _arcTweener = seq;
    }

    protected void OnInit()
    {
        if (BulletBase.Property.TargetPosition == null)
        {
            // With no target position the bullet is despawned at once.
            BulletBase.Despawn(true);
        }
        else
        {
            BulletBase.Collision.SetEnable(false);

            _tweenObject.Value = Vector3.zero;
            var dist = Vector3.Distance(BulletBase.Property.TargetPosition.Value, Tf.position);

            // As with the other arc, a one-second sequence scaled by Speed/dist finishes exactly
            // at arrival.
            _arcTweener.timeScale = BulletBase.Speed / dist;
            _arcTweener.Restart();
            StartCoroutine(ProcessMove(dist));
        }
    }

    private IEnumerator ProcessMove(float dist)
    {
        var startPos = Tf.position;
        // The bullet travels along its forward direction for the target distance, so it lands on
        // the target only when it was fired facing it.
        var moveVector = Tf.forward * dist;
        var startTime = Time.fixedTime;
        var duration = dist / BulletBase.Speed;

        while(Time.fixedTime - startTime <= duration)
        {
            var tr = (Time.fixedTime - startTime) / duration;
            Vector3 pos = _tweenObject.Value + startPos + moveVector * tr;

            Tf.position = pos;
            CollisionManager.SetPosition(BulletBase.Collision, pos);
            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        // Collision is re-enabled before ProcessExplosion so the explosion can register hits.
        BulletBase.Collision.SetEnable(true);
        ProcessExplosion();
    }

    protected void OnDespawned()
    {
        // Stops the reused arc while the bullet is pooled.
        _arcTweener.Complete();
    }
}
