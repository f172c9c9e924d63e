/*
 * Moves a bullet toward its single target along a straight line with a vertical arc added on top.
 * Awake builds a reusable two-step sequence that is updated in FixedUpdate. OnInit measures the
 * travel distance and scales the sequence's timeScale so the arc lasts exactly as long as the
 * straight travel. It then starts ProcessMove, which on each fixed step adds the arc offset to a
 * linear interpolation. An optional area particle is spawned at the predicted landing point a set
 * time before arrival. OnDespawned stops the arc and returns that particle to its pool.
 */
using System.Collections;
using System.Linq;
using Holoville.HOTween;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Bullet/CurvedBulletMoveType")]
public class CurvedBulletMoveType : BulletMoveTypeBase
{
    public float UpRange;
    public ParticleSystem AreaEffect;
    public float AreaTimeBeforeHit;
    public float AreaScale = 1f;

    private TweenObject<Vector3> _tweenObject;
    private IHOTweenComponent _arcTweener;
    private ParticleSystem _areaEffectInst;
    private ActiveTimer _areaEffectTimer;
    private Vector3 _areaEffectPos;

    protected override void Awake()
    {
        base.Awake();

        _tweenObject = new TweenObject<Vector3> {Value = Vector3.zero};

        // AutoKill(false) keeps the sequence alive so OnInit can restart it for every spawn. Its
        // two 0.5 s steps make one second of tween time, which the timeScale calculation in OnInit
        // relies on.
        var seq = new Sequence(new SequenceParms().AutoKill(false).UpdateType(UpdateType.FixedUpdate));
        seq.Append(_tweenObject.TweenTo("Value", Vector3.up * UpRange, 0.5f, true, 0f, 1, LoopType.Restart, true, EaseType.EaseOutCubic));
        seq.Append(_tweenObject.TweenTo("Value", -Vector3.up * UpRange, 0.5f, true, 0f, 1, LoopType.Restart, true, EaseType.EaseInCubic));
        _arcTweener = seq;
    }

    protected void OnInit()
    {
        if (BulletBase.Property.SingleTarget == null)
        {
            BulletBase.Despawn(true);
        }
        else
        {
            Transform target = BulletBase.Property.SingleTarget.transform;
            // The plane's normal is world Z and it passes through the target. dist is how far the
            // bullet's forward ray travels before it crosses that plane.
            var floor = new Plane(Vector3.forward, target.position);
            var ray = new Ray(Tf.position, Tf.forward);
            float dist;
            bool hit = floor.Raycast(ray, out dist);
            if (!hit)
            {
                // If the forward ray never reaches the plane, the straight-line distance to the
                // target is used instead.
                dist = Vector3.Distance(target.position, Tf.position);
            }

            _tweenObject.Value = Vector3.zero;
            // The sequence lasts one second at timeScale 1, so this makes it last dist/Speed
            // seconds. For example, dist 20 and Speed 10 give timeScale 0.5, a 2 s arc, which
            // matches the duration in ProcessMove.
            _arcTweener.timeScale = BulletBase.Speed/dist;
            _arcTweener.Restart();
            StartCoroutine(ProcessMove(dist));

            if (AreaEffect != null)
            {
                // The timer fires AreaTimeBeforeHit seconds before arrival. For example, a 2 s
                // flight with a value of 0.5 fires at 1.5 s; a negative result would come from a
                // very short flight.
                _areaEffectTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, dist/BulletBase.Speed - AreaTimeBeforeHit);
                // The ray hit point is shifted down by the bullet's current height.
                _areaEffectPos = hit ? (ray.GetPoint(dist) + new Vector3(0, -Tf.position.y, 0)) : target.position;
            }
        }
    }

    private IEnumerator ProcessMove(float dist)
    {
        CollisionLayer[] saveTargetLayers = BulletBase.Property.TargetLayers;
        // The Core layer is removed from the targets for the whole flight and restored just before
        // the explosion.
        BulletBase.Property.TargetLayers = saveTargetLayers.Where(p => p != CollisionLayer.Core).ToArray();

        var startPos = Tf.position;
        var moveVector = Tf.forward * dist;
        var startTime = Time.fixedTime;
        var duration = dist/BulletBase.Speed;

        Vector3 heightFix = Vector3.zero;
        // This is a per-step descent applied only during the second half of the flight. There are
        // about duration/2/fixedDeltaTime such steps, and timeScale equals 1/duration, so the
        // total adds up to -startY. The bullet ends level with y = 0.
        var heightFixDelta = new Vector3(0, -Tf.position.y, 0)*Time.fixedDeltaTime* _arcTweener.timeScale*2f;

        while (Time.fixedTime - startTime <= duration)
        {
            // tr runs from 0 at launch to 1 at arrival.
            var tr = (Time.fixedTime - startTime) / duration;

            if (Time.fixedTime - startTime >= duration*0.5f)
            {
                heightFix += heightFixDelta;
            }

            Vector3 pos = _tweenObject.Value + startPos + moveVector * tr + heightFix;
            Tf.position = pos;
            CollisionManager.SetPosition(BulletBase.Collision, pos);

            if (_areaEffectTimer != null && !_areaEffectTimer.Active)
            {
                // Clearing the timer makes the area effect spawn only once.
                _areaEffectTimer = null;

                _areaEffectInst = ParticleUtil.Spawn(ParticleCategory.Bullet, AreaEffect, _areaEffectPos, Quaternion.identity, "Near", false);
                ParticleUtil.SetSizeScale(_areaEffectInst, AreaEffect, AreaScale);
            }

            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        // The original target layers are restored before the explosion, so Core can be affected by
        // it.
        BulletBase.Property.TargetLayers = saveTargetLayers;
        ProcessExplosion();
    }

    protected void OnDespawned()
    {
        // This stops the shared arc sequence while the bullet is pooled; OnInit restarts it.
        _arcTweener.Complete();

        if (AreaEffect != null)
        {
            if (_areaEffectInst != null)
            {
                _areaEffectInst.Clear();
                var particlePool = PathologicalGames.PoolManager.Pools["Particle"];
                Transform inst = _areaEffectInst.transform;
                // The instance is only despawned when the Particle pool still lists it as spawned.
                if (particlePool.IsSpawned(inst))
                    particlePool.Despawn(inst);
                _areaEffectInst = null;
            }
            _areaEffectTimer = null;
            _areaEffectPos = Vector3.zero;
        }
    }
}
