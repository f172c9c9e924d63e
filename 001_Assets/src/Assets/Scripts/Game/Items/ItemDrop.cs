/*
 * Base for pooled pickups. On spawn it registers a disabled item collision box and an effect; on
 * despawn it releases them. Each fixed step either homes toward a target set by SetTarget or runs
 * the subclass's ProcessNormalMovement, then queries the player layer. The first character hit
 * takes the item: OnTaken spawns the taken effect and returns the object to the InGameObject pool.
 * Subclasses extend OnAwakeEvent, OnDespawnedEvent, ProcessNormalMovement and OnTaken.
 */
using System;
using Holoville.HOTween;
using PathologicalGames;
using UnityEngine;

[AddComponentMenu("Scripts/Game/ItemDrop")]
public class ItemDrop : GameControlObject
{
    public Vector2 CollisionSize;
    public ParticleSystem ItemEffect;
    public ParticleSystem TakenEffect;
    public string Sound;

    private GameObject _go;
    private Transform _target;
    private float _targetSpeed;
    /// <summary>
    /// Homing ramp going from 0 to 1 over 1.5 s with EaseInExpo; its value scales both turn limit
    /// and speed.
    /// </summary>
    private readonly TweenVar _targetTweenVar = new TweenVar(0, 1, 1.5f, EaseType.EaseInExpo);
    private ParticleSystem _effect;
    protected Transform Tf;
    protected Targetable Targetable;

    private CameraFacingBillboard _billboard;

    protected CollisionInstance Collision;

    protected void Awake()
    {
        _go = gameObject;
        Tf = transform;

        CommonUtil.SetLayerInChildren(_go, LayerMask.NameToLayer("VeryNear"));

        Targetable = _go.AddComponent<Targetable>();
        Targetable.CollisionSize = CollisionSize;

        _billboard = GetComponentInChildren<CameraFacingBillboard>();

        OnAwakeEvent();
    }

    protected void OnSpawned()
    {
        // 충돌체 갱신.
        Collision = CollisionManager.CreateInstance(CollisionLayer.Item, _go, Tf.position.x, Tf.position.z, CollisionSize.x, CollisionSize.y, Targetable);
        // Collision starts disabled, so a fresh drop cannot be taken until a subclass or SetTarget
        // enables it.
        Collision.SetEnable(false);

        // Effects.
        if (ItemEffect != null)
            _effect = ParticleUtil.Spawn(ParticleCategory.Item, ItemEffect, Tf, "VeryNear", true, false);

        Tf.rotation = Quaternion.LookRotation(Vector3.back);

        _targetTweenVar.Update(0f);

        if (_billboard != null)
            _billboard.RotationOffset = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-45f, 45f));
    }

    protected void OnDespawned()
    {
        _target = null;
        // The homing speed returns to 1 so the next spawn does not inherit a boosted value.
        _targetSpeed = 1;

        CollisionManager.DeleteInstance(Collision);
        Collision = null;

        if (_effect != null)
        {
            ParticleUtil.Despawn(_effect);
            _effect = null;
        }

        OnDespawnedEvent();
    }


    protected virtual void OnAwakeEvent() { }
    protected virtual void OnDespawnedEvent() { }

    protected void FixedUpdate()
    {
        if (_target != null)
        {
            var dt = Time.fixedDeltaTime * _targetSpeed;

            // Target Routine.
            var ratio = _targetTweenVar.value;
            // The turn limit scales with the ramp, so at ratio 0 the heading cannot change and
            // turning grows as the ramp rises.
            var thetaTolerance = 1570.7964f * ratio;
            var positionDiff = _target.position - Tf.position;
            // Speed goes from 80 per second at ratio 0 to 240 at ratio 1. With dt 0.02 and speed 1
            // that is 1.6 to 4.8 units per step.
            var thisTurnMoveDist = (80f + 160f * ratio) * dt; // dist per sec.
            // The move is capped at the remaining distance so the drop does not overshoot the
            // target.
            thisTurnMoveDist = Mathf.Min(positionDiff.magnitude, thisTurnMoveDist);

            // 회전.
            var forward = Vector3.RotateTowards(Tf.forward, positionDiff, thetaTolerance, 0);
            forward.Normalize();
            Tf.rotation = Quaternion.LookRotation(forward);

            // 이동.
            Tf.position += forward * thisTurnMoveDist;

            // 충돌체 갱신.
            CollisionManager.SetPosition(Collision, Tf.position);

            // dt already includes _targetSpeed, so a faster homing drop also ramps up sooner.
            _targetTweenVar.Update(dt, true);
        }
        else
        {
            ProcessNormalMovement();
        }

        ProcessCollision();
    }

    protected virtual void ProcessNormalMovement()
    {
    }

    private void ProcessCollision()
    {
        // Despawned on leaving the collision world (GameControlObject.OnHitBoundary) while it moved.
        if (Collision == null || !Collision.IsEnable())
            return;

        CollisionInfo[] hits;
        int hitCount;

        // At most one hit is requested, filtered by the character predicate, and only the first is
        // used.
        CollisionManager.QueryByBox(CollisionLayer.Player, Collision.Bounds, 1, CollisionPredicate.CharacterPredicate, out hits, out hitCount);
        if (hitCount <= 0)
            return;

        var takenObject = hits[0].Go;
        OnTaken(takenObject.transform);
    }

    protected virtual void OnTaken(Transform character)
    {
        // Taken effect.
        ParticleUtil.Spawn(ParticleCategory.Item, TakenEffect, character, "Near", false, true);

        // Despawn.
        SpawnPoolUtil.Despawn("InGameObject", Tf);
    }

    public void SetTarget(Transform target, float speed = 1f)
    {
        // The first target wins; later calls are ignored until OnDespawned clears _target.
        if (_target != null)
            return;

        _target = target;
        _targetSpeed = speed;
        // A homing drop becomes takeable on contact even if it was still bouncing.
        Collision.SetEnable(true);
    }
}
