/*
 * Runs a pooled projectile through its whole life. Spawn takes an instance from the InGameObject
 * pool, gives it a controller, an instance id and a BulletProperty, and then calls Init. Init
 * registers a collision instance, picks the effects for the bullet's element, starts any move
 * sequence and reports the bullet to the wave manager. Each FixedUpdate checks the lifetime and
 * the forward border, then steps the move sequence, which loops through speed and yaw blends.
 * Despawn can play a disappear effect and fire fragment bullets through Spawn before the bullet
 * goes back to the pool, where OnDespawned releases its effects and collision.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using PathologicalGames;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[AddComponentMenu("Scripts/Game/Bullet/BulletBase")]
public class BulletBase : GameControlObject
{
    public Vector2 CollisionSize;

    public float Speed;
    public float AttackDamage;
    public bool AttackFreezeOnHit;
    public float AttackFreezeDuration;
    public int HitCount = 1;
    public bool KnockBackOnHit;
    public float KnockBackChance = 1;
    public float KnockBackDuration;
    public float KnockBackDistance;
    public bool KnockBackDirectionOrient;
    public bool SlowOnHit;
    public float SlowPercent;
    public float SlowDuration;
    public float FaintDuration;
    public float SilenceDuration;
    public float InvincibleDuration;

    public string FireSound;
    public string HitSound;

    public BulletShadow Shadow;
    public Vector2 ShadowScale = Vector2.one;

    /// <summary>
    /// One slot per element value except the first: the slot for element value n is n - 1. An empty
    /// slot falls back to slot 0, so filling only slot 0 gives every element the same effect.
    /// </summary>
    public ParticleSystem[] MuzzleFlashEffect = new ParticleSystem[Enum.GetValues(typeof(CharacterElement)).Length - 1];
    public ParticleSystem[] BulletEffect = new ParticleSystem[Enum.GetValues(typeof(CharacterElement)).Length - 1];
    public ParticleSystem[] TailEffect = new ParticleSystem[Enum.GetValues(typeof(CharacterElement)).Length - 1];
    public ParticleSystem[] HitEffect = new ParticleSystem[Enum.GetValues(typeof(CharacterElement)).Length - 1];
    public ParticleSystem[] CrashEffect = new ParticleSystem[Enum.GetValues(typeof(CharacterElement)).Length - 1];
    public ParticleSystem[] DisappearEffect = new ParticleSystem[Enum.GetValues(typeof(CharacterElement)).Length - 1];

    /// <summary>
    /// 子弹唯一id
    /// </summary>
    public long InstanceId { get; private set; }

    /// <summary>
    /// 子弹属性
    /// </summary>
    public BulletProperty Property { get; private set; }

    /// <summary>
    /// 碰撞实例
    /// </summary>
    public CollisionInstance Collision { get; private set; }

    /// <summary>
    /// 本次生命周期中的当前速度
    /// </summary>
    public float CurrentSpeed { get; private set; }

    /// <summary>
    /// 最终计算后, 能输出的伤害
    /// </summary>
    public float FinalDamage
    {
        get { return AttackDamage * Property.DamageMultiplier; }
    }

    private ParticleSystem _muzzleFlashEffect;
    private ParticleSystem _bulletEffect;
    private ParticleSystem _tailEffect;
    private ParticleSystem _hitEffect;
    private ParticleSystem _crashEffect;
    private ParticleSystem _disappearEffect;

    /// <summary>
    /// Live effect instances parented to this bullet; OnDespawned releases them, the bullet one at
    /// once and the tail one after a delay so it can fade out.
    /// </summary>
    private ParticleSystem _bulletEffectInst;
    private ParticleSystem _tailEffectInst;

    private TrailRenderer _tailTrailRenderer;

    private GameObject _go;
    private Transform _tf;
    private BulletTargetableType _targetableType;
    /// <summary>
    /// Move-sequence state: the timer first counts an item's Delay (_sequencePlaying false) and
    /// then its Duration (_sequencePlaying true), and the start/end values hold the blend endpoints
    /// for the current item.
    /// </summary>
    private ActiveTimer _sequenceTimer;
    private bool _sequencePlaying;
    private int _sequenceIdx;
    private float _sequenceSpeedStartVal;
    private float _sequenceSpeedEndVal;
    private float _sequenceYawStartVal;
    private float _sequenceYawEndVal;
    /// <summary>
    /// Only set when Property.LifeTime has a value; when it is null the bullet has no time limit
    /// and leaves only through Despawn or the forward-border check.
    /// </summary>
    private ActiveTimer _lifeTimer;

    public static BulletBase Spawn(GameController controller, Transform prefab, Vector3 pos, Quaternion rot, BulletProperty property)
    {
        // Pool position and rotation are combined with the prefab's local offsets, so a prefab
        // authored with an offset keeps it relative to the firing point.
        Transform inst = PoolManager.Pools["InGameObject"].Spawn(prefab,
            pos + prefab.localPosition,
            rot * prefab.localRotation);

        BulletBase comp = inst.GetComponent<BulletBase>();

        comp.SetController(controller);
        // Property must be assigned before Init, because Init and nearly every later method read
        // it.
        comp.InstanceId = controller.WaveManager.NextInstanceId;
        comp.Property = property;
        comp.Init();

        return comp;
    }

    public IEnumerable<GameResourceEntry> GetPreloadEntries(CharacterElement element)
    {
        // Uses the same slot-or-slot-0 fallback as Init, so the entries preloaded here match the
        // effects Init will later spawn; it yields at most six entries, one for each effect that
        // resolves to a non-null prefab.
        int elementIdx = (int)element - 1;
        var muzzleFlashEff = MuzzleFlashEffect[elementIdx] ?? MuzzleFlashEffect[0];
        if (muzzleFlashEff != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = muzzleFlashEff.name,
                Prefab = muzzleFlashEff.transform,
                Count = 1,
            };
        }

        var bulletEff = BulletEffect[elementIdx] ?? BulletEffect[0];
        if (bulletEff != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = bulletEff.name,
                Prefab = bulletEff.transform,
                Count = 1,
            };
        }

        var tailEff = TailEffect[elementIdx] ?? TailEffect[0];
        if (tailEff != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = tailEff.name,
                Prefab = tailEff.transform,
                Count = 1,
            };
        }

        var hitEff = HitEffect[elementIdx] ?? HitEffect[0];
        if (hitEff != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = hitEff.name,
                Prefab = hitEff.transform,
                Count = 1,
            };
        }

        var crashEff = CrashEffect[elementIdx] ?? CrashEffect[0];
        if (crashEff != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = crashEff.name,
                Prefab = crashEff.transform,
                Count = 1,
            };
        }

        var disappearEff = DisappearEffect[elementIdx] ?? DisappearEffect[0];
        if (disappearEff != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = disappearEff.name,
                Prefab = disappearEff.transform,
                Count = 1,
            };
        }
    }

    public Vector2 GetCurrentCollisionSize()
    {
        // Example: a CollisionSize of (2, 4) with Property.Scale 1.5 gives (3, 6); Init passes the
        // same scaled values to CollisionManager.
        return CollisionSize * Property.Scale;
    }

    protected void Awake()
    {
        _go = gameObject;
        _tf = transform;

        // Every child object is moved to the Near layer once per pooled object, because Awake runs
        // only when the instance is first created and not on reuse.
        CommonUtil.SetLayerInChildren(_go, LayerMask.NameToLayer("Near"));

        _targetableType = GetComponent<BulletTargetableType>();

        // 阴影
        if (Shadow != BulletShadow.None)
        {
            var prefab = Resources.Load<Transform>("Bullet_Shadow");
            if (prefab != null)
            {
                var inst = Object.Instantiate(prefab);
                // The sprite name is built from the enum value's name, e.g. "Shadow_Bullet_"
                // followed by the Shadow value.
                inst.GetComponent<tk2dSprite>().SetSprite("Shadow_Bullet_" + Shadow);

                inst.name = "Shadow";
                inst.localScale = ShadowScale;
                inst.parent = _tf;
                inst.localRotation = prefab.localRotation;
                inst.localPosition = Vector3.zero;
            }
        }

        _sequenceTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    }

    public void Init()
    {
        // A new life timer is built on each Init because OnSpawned clears it; it is created
        // already running for LifeTime seconds.
        if (Property.LifeTime != null)
        {
            _lifeTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, Property.LifeTime.Value);
        }

        Collision = CollisionManager.CreateInstance(Property.Layer, _go,
            _tf.position.x, _tf.position.z, CollisionSize.x * Property.Scale, CollisionSize.y * Property.Scale,
            _targetableType != null ? _targetableType.Targetable : null);

        // 这种情况一般是给英雄bullet用的
        if (CollisionSize == Vector2.zero)
        {
            // The collision instance is still created and later deleted in OnDespawned; it is only
            // turned off, so bullets with no size never register hits through CollisionManager.
            Collision.SetEnable(false);
        }

        // 发射时有效
        var elementIdx = (int)Property.Element - 1;
        _muzzleFlashEffect = MuzzleFlashEffect[elementIdx] ?? MuzzleFlashEffect[0];
        _bulletEffect = BulletEffect[elementIdx] ?? BulletEffect[0];
        _tailEffect = TailEffect[elementIdx] ?? TailEffect[0];
        _hitEffect = HitEffect[elementIdx] ?? HitEffect[0];
        _crashEffect = CrashEffect[elementIdx] ?? CrashEffect[0];
        _disappearEffect = DisappearEffect[elementIdx] ?? DisappearEffect[0];

        // 子弹效果, 子弹消失时一起消失
        if (_bulletEffect != null)
        {
            // The bullet effect is attached to this transform so it moves with the bullet.
            _bulletEffectInst = ParticleUtil.Spawn(ParticleCategory.Bullet, _bulletEffect, _tf,
                GetEffectLayer(), true, false);
            if (_bulletEffectInst != null)
            {
                var expectSizeInc = _bulletEffect.startSize * Property.BulletEffectScale * Property.Scale;
                // Rescaling only happens when the spawned particle's size differs from the prefab
                // size × BulletEffectScale × Scale. For example, a start size of 1 with scales 2
                // and 1.5 expects 3, and an instance already at 3 is left untouched.
                if (Mathf.Abs(_bulletEffectInst.startSize - expectSizeInc) > Mathf.Epsilon)
                {
                    ParticleUtil.SetSizeScale(_bulletEffectInst, _bulletEffect, Property.BulletEffectScale * Property.Scale);
                }
            }
        }

        // 子弹残留效果, 子弹消失后尾巴残留
        if (_tailEffect != null)
        {
            _tailEffectInst = ParticleUtil.Spawn(ParticleCategory.Bullet, _tailEffect, _tf,
                GetEffectLayer(), true, false);
            if (_tailEffectInst != null)
            {
                var expectSizeInc = _tailEffect.startSize * Property.BulletEffectScale * Property.Scale;
                if (Mathf.Abs(_tailEffectInst.startSize - expectSizeInc) > Mathf.Epsilon)
                {
                    // Only particle size uses Property.Scale here; the trail widths copied below
                    // are multiplied by BulletEffectScale alone.
                    ParticleUtil.SetSizeScale(_tailEffectInst, _tailEffect, Property.BulletEffectScale * Property.Scale);
                }

                var srcEffectTrailRenderers = _tailEffect.GetComponentsInChildren<TrailRenderer>(true);
                var instEffectTrailRenderers = _tailEffectInst.GetComponentsInChildren<TrailRenderer>(true);

                // Only the first non-null trail on the instance is configured and remembered. It
                // is matched to the prefab trail at the same index, which relies on both lists
                // having the same order.
                for (var i = 0; i < instEffectTrailRenderers.Length; ++i)
                {
                    var instTrailRenderer = instEffectTrailRenderers[i];
                    if (instTrailRenderer == null)
                    {
                        continue;
                    }

                    var srcTrailRenderer = srcEffectTrailRenderers[i];

                    instTrailRenderer.time = srcTrailRenderer.time;
                    instTrailRenderer.startWidth = srcTrailRenderer.startWidth*Property.BulletEffectScale;
                    instTrailRenderer.endWidth = srcTrailRenderer.endWidth*Property.BulletEffectScale;

                    _tailTrailRenderer = instTrailRenderer;
                    break;
                }
            }
        }

        // The move sequence later blends from this value. For example, Speed 10 with
        // SpeedMultiplier 1.5 starts the bullet at 15.
        CurrentSpeed = Speed*Property.SpeedMultiplier;

        var moveSequence = Property.MoveSequence;
        if (moveSequence != null && moveSequence.Length > 0)
        {
            _sequenceIdx = 0;
            // The first item waits its Delay before UpdateMoveSequence begins blending.
            _sequenceTimer.Start(moveSequence[_sequenceIdx].Delay);
            _sequencePlaying = false;
            _sequenceSpeedStartVal = 0;
            _sequenceSpeedEndVal = 0;
            _sequenceYawStartVal = 0;
            _sequenceYawEndVal = 0;
        }

        // Lets other components on the bullet, such as move types, set themselves up once
        // Property, Collision and the effects are ready.
        SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);

        Controller.WaveManager.OnBulletSpawned(this);
    }

    /// <summary>
    /// Runs when the pool hands out the instance, which in Spawn happens before Property is set and
    /// Init runs. It clears the state left from the object's last life so that Init starts fresh.
    /// </summary>
    protected void OnSpawned()
    {
        _muzzleFlashEffect = null;
        _bulletEffect = null;
        _tailEffect = null;
        _hitEffect = null;
        _crashEffect = null;
        _disappearEffect = null;

        _sequenceIdx = 0;
        _sequenceTimer.Stop();
        _sequencePlaying = false;
        _sequenceSpeedStartVal = 0;
        _sequenceSpeedEndVal = 0;
        _sequenceYawStartVal = 0;
        _sequenceYawEndVal = 0;

        _lifeTimer = null;
    }

    protected void OnDespawned()
    {
        // The bullet effect is despawned at once, since it should vanish together with the bullet.
        if (_bulletEffectInst != null)
        {
            ParticleUtil.Despawn(_bulletEffectInst);
            _bulletEffectInst = null;
        }

        if (_tailEffectInst != null)
        {
            // The tail stops emitting but its existing particles and trail are left to finish.
            _tailEffectInst.Stop(true);

            var despawnDelay = ParticleUtil.GetMaxLifeDuration(_tailEffectInst);
            if (_tailTrailRenderer != null)
            {
                despawnDelay = Mathf.Max(despawnDelay, _tailTrailRenderer.time);
            }

            // The delay is the longest particle lifetime or trail time plus 0.1 s. For example,
            // particles living 0.5 s and a trail time of 0.8 s give 0.9 s.
            despawnDelay = despawnDelay + 0.1f;

            // Re-parenting keeps the tail out of the bullet's hierarchy, so it stays where the
            // bullet ended while the bullet object returns to its pool.
            _tailEffectInst.transform.parent = PoolManager.Pools["Particle"].transform;
            Controller.DespawnObject("Particle", _tailEffectInst.transform, despawnDelay);
            _tailEffectInst = null;
            _tailTrailRenderer = null;
        }

        // The collision is removed before the wave manager is told, so a despawned bullet no
        // longer takes part in collision checks.
        CollisionManager.DeleteInstance(Collision);
        Collision = null;

        Controller.WaveManager.OnBulletDespawned(this);
    }

    protected void FixedUpdate()
    {
        // 生命周期到了会直接消除
        if (_lifeTimer != null && !_lifeTimer.Active)
        {
            // An expired lifetime uses the default die trigger, so disappear effects and fragments
            // still happen.
            Despawn();
            return;
        }

        // 正向飞行的子弹超出Mid强制隐藏, 优化性能
        if (_tf.position.z > G.GameSettings.FarMidLayerBorder)
        {
            // Only bullets moving toward +z past the border are removed; bullets heading back
            // toward the near side are kept. Despawn(false) skips the disappear effect and
            // fragments.
            if (_tf.forward.z > 0)
            {
                Despawn(false);
                return;
            }
        }

        UpdateMoveSequence();
    }

    private void UpdateMoveSequence()
    {
        var moveSequence = Property.MoveSequence;
        if (moveSequence == null || moveSequence.Length == 0)
        {
            return;
        }

        // Phase 1: the Delay has run out, so capture the current speed and yaw as the start values
        // and begin the Duration blend.
        if (!_sequencePlaying && !_sequenceTimer.Active)
        {
            // 初始化当前sequence
            var item = moveSequence[_sequenceIdx];
            _sequenceSpeedStartVal = CurrentSpeed;
            _sequenceSpeedEndVal = item.Speed;
            _sequenceYawStartVal = _tf.rotation.eulerAngles.y;
            // When IsRelativeRotation is true, item.Rotation is used as the final yaw itself;
            // otherwise it is added to the current yaw. For example, a yaw of 90 with Rotation 30
            // ends at 30 in the first case and 120 in the second.
            _sequenceYawEndVal = item.IsRelativeRotation ? item.Rotation : _sequenceYawStartVal + item.Rotation;

            _sequenceTimer.Start(item.Duration);
            _sequencePlaying = true;
        }
        else if (_sequencePlaying)
        {
            if (_sequenceTimer.Active)
            {
                // 进行sequence动画
                var completion = _sequenceTimer.ElapsedTime / _sequenceTimer.DurationTime;
                CurrentSpeed = _sequenceSpeedStartVal + (_sequenceSpeedEndVal - _sequenceSpeedStartVal) * completion;

                var curYaw = _sequenceYawStartVal + (_sequenceYawEndVal - _sequenceYawStartVal) * completion;
                // Pitch and roll are reset to zero; only the yaw is kept.
                _tf.rotation = Quaternion.Euler(0, curYaw, 0);
            }
            else
            {
                // The exact end values are set so the blend does not stop short of its target on
                // the last step.
                CurrentSpeed = _sequenceSpeedEndVal;
                _tf.rotation = Quaternion.Euler(0, _sequenceYawEndVal, 0);

                // 切换下一个动作
                _sequenceIdx++;
                // The index wraps, so the sequence repeats forever. A one-item sequence reapplies
                // its change after every Delay.
                _sequenceIdx %= moveSequence.Length;

                _sequenceTimer.Start(moveSequence[_sequenceIdx].Delay);
                _sequencePlaying = false;
            }
        }
    }

    public void Despawn(bool dieTrigger = true)
    {
        // An inactive object has already been returned to the pool, so a second call does nothing
        // and never spawns fragments twice.
        if (!_go.activeSelf)
        {
            return;
        }

        if (dieTrigger)
        {
            // 附带动作
            if (_disappearEffect != null)
            {
                ParticleUtil.Spawn(ParticleCategory.Bullet, _disappearEffect, transform, GetLayer(), false, true);
            }

            // 碎片
            var fragment = Property.Fragment;
            if (fragment != null)
            {
                var spawnPool = PoolManager.Pools["InGameObject"];
                var fragmentPrefab = spawnPool.prefabs[fragment.Resource];

                // Fragments inherit a copy of this bullet's properties, with their own scale and
                // an optional single-item move sequence that sets their speed.
                var fragmentSetting = Property.Copy();
                fragmentSetting.Scale = fragment.Scale;

                if (fragment.Speed != null)
                {
                    fragmentSetting.MoveSequence = new[]
                    {
                        new BulletMoveSequenceItem {Speed = fragment.Speed.Value}
                    };
                }

                // The fan is centred on the bullet's heading. For example, Angle 60 with Count 3
                // gives -30, 0 and 30 degrees; a Count of 1 or less fires one fragment straight
                // ahead.
                var angleMin = fragment.Angle * -0.5f;
                var angleMax = fragment.Angle * 0.5f;

                float[] spawnAngles;
                if (fragment.Count <= 1)
                {
                    spawnAngles = new[] {0f};
                }
                else
                {
                    spawnAngles = new float[fragment.Count];
                    for (var i = 0; i < fragment.Count; ++i)
                    {
                        spawnAngles[i] = angleMin + (angleMax - angleMin) / (fragment.Count - 1) * i;
                    }
                }

                foreach (var info in spawnAngles)
                {
                    // Each fragment goes through the full Spawn and Init path, so it gets its own
                    // id, collision and effects.
                    Spawn(Controller, fragmentPrefab, transform.position,
                        transform.rotation * Quaternion.Euler(0, info, 0), fragmentSetting);
                }
            }
        }

        // 无论如何，子弹都是要销毁的
        SpawnPoolUtil.Despawn("InGameObject", transform);
    }

    public HitInfo GetHitInfo(Targetable target)
    {
        var hitInfo = new HitInfo
        {
            Bullet = this,
            Damage = FinalDamage,
            Element = Property.Element,
            IsKnockBack = KnockBackOnHit && Random.value <= KnockBackChance,
            KnockBackDuration = KnockBackDuration,
            KnockBackDistance = KnockBackDistance,
            SlowMoveSpeed = SlowOnHit,
            SlowMoveSpeedPercent = SlowPercent,
            SlowMoveSpeedDuration = SlowDuration,
            FaintDuration = FaintDuration,
            StunDuration = Property.StunDuration,
            SilenceDuration = SilenceDuration,
            InvincibleDuration = InvincibleDuration,
            CheckSkillImmune = Property.CheckSkillImmune,
            WeaponSoundType = Property.WeaponSoundType,
        };

        if (AttackFreezeOnHit)
        {
            hitInfo.FreezeDuration = AttackFreezeDuration;
        }

        // The knockback direction is the flat bullet-to-target direction with y dropped. Without a
        // target or the orient flag, KnockBackVector is left unset.
        if (target != null && KnockBackOnHit && KnockBackDirectionOrient)
        {
            var targetPos = target.transform.position;
            targetPos.y = 0;
            var selfPos = transform.position;
            selfPos.y = 0;
            hitInfo.KnockBackVector = (targetPos - selfPos).normalized;
        }

        return hitInfo;
    }

    /// <summary>
    /// 指定targetable命中, 处理部分类型子弹的穿透处理
    /// </summary>
    public void HitTarget(Targetable targetable)
    {
        // One HitInfo, and so one knockback roll, is shared by all HitCount applications.
        var hitInfo = GetHitInfo(targetable);

        // A HitCount of 0 or less applies no hit at all.
        for (var i = 0; i < HitCount; i++)
        {
            targetable.OnHit(_go, hitInfo);
            AddPlayerStatistics(hitInfo.Damage);
        }
    }

    /// <summary>
    /// 获得子弹最大能飞的距离
    /// </summary>
    public float GetEffectiveRange()
    {
        // 碰撞块宽度的一半, 副体伤害范围能到边缘
        var collisionHeight = CollisionSize.y * 0.5f;

        var straightMove = GetComponent<StraightBulletMoveType>();
        if (straightMove != null)
        {
            // 直线
            return straightMove.Range + collisionHeight;
        }

        var curvedMove = GetComponent<FixedDistCurvedBulletMoveType>();
        if (curvedMove != null)
        {
            // 曲线, 应该在动画参数里就保证ForwardRangeMin == ForwardRangeMax
            return curvedMove.ForwardRangeMax + collisionHeight;
        }

        // Bullets with neither move type report a range of 0.
        return 0;
    }

    /// <summary>
    /// 发射动作用的特效和音效
    /// </summary>
    public void OnFireEvent()
    {
        if (_muzzleFlashEffect != null)
        {
            var owner = Property.Owner;
            // With a live owner the flash is attached to the owner; otherwise it is placed at the
            // bullet and left detached.
            if (owner != null && owner.transform != null)
            {
                ParticleUtil.Spawn(ParticleCategory.Bullet, _muzzleFlashEffect, owner.transform, "Near", true, true);
            }
            else
            {
                ParticleUtil.Spawn(ParticleCategory.Bullet, _muzzleFlashEffect, transform, "Near", false, true);
            }
        }

        CommonUtil.PlayAudio(FireSound);
    }

    /// <summary>
    /// 子弹命中时的特效和音效
    /// </summary>
    public void OnHitEvent(bool despawn = true)
    {
        if (_hitEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Bullet, _hitEffect, _tf, GetLayer(), false, true);
        }

        if (_tailTrailRenderer != null)
        {
            // Shortening the trail time to 0.1 s makes the tail trail fade quickly once the bullet
            // is about to vanish; OnDespawned then uses that shorter time in its delay.
            if (despawn)
            {
                _tailTrailRenderer.time = 0.1f;
            }
        }

		CommonUtil.PlayAudio(HitSound);

        // Only a positive label type sends a damage label, and the damage is cut to an int, e.g.
        // 59.8 shows as 59.
        if (Property.SkillDamageLabelType > 0)
        {
            Controller.OnSkillHit(_tf.position, (int)FinalDamage, Property.SkillDamageLabelType);
        }
    }

    /// <summary>
    /// 子弹销毁时的特效
    /// </summary>
    public void OnCrashEvent()
    {
        if (_crashEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Bullet, _crashEffect, _tf, GetLayer(), false, true);
        }
    }

    public void AddPlayerStatistics(float damage)
    {
    }

    private string GetLayer()
    {
        var posZ = _tf.position.z;
        // Bullets beyond z 35 spawn their effects on Mid; all others use Near.
        return posZ > 35 ? "Mid" : "Near";
    }

    private string GetEffectLayer()
    {
        // Bullets that can hit the player draw their effects on VeryVeryNear; all others,
        // including those with no target layers, use Near.
        return Property.TargetLayers != null
                && Property.TargetLayers.Contains(CollisionLayer.Player)
            ? "VeryVeryNear"
            : "Near";
    }
}
