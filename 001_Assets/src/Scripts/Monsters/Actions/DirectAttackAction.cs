/*
 * Drives one monster attack that runs a list of timed hit boxes. OnExecute arms delay timers for
 * an optional animation, effect and area effect, and starts the sequence timer with the first
 * entry's delay. It also registers one evasion box per entry when players are targeted. Each
 * OnUpdate fires any timer that has run out, resolves every sequence entry whose delay has passed,
 * and moves the evasion boxes with the monster. OnStop and OnDespawned despawn the spawned
 * particles and remove the evasion boxes, so a later OnExecute starts from an empty list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using PathologicalGames;

public class DirectAttackActionBehaviour : MonsterActionBehaviour
{
    private readonly DirectAttackAction _desc;
    /// <summary>
    /// Layers the normal hit query searches, converted once from the descriptor's target strings.
    /// </summary>
    private readonly CollisionLayer[] _targetLayers;
    /// <summary>
    /// Keyed by sequence index, and holds only entries that define Snared, so lookups are made only
    /// for those entries.
    /// </summary>
    private readonly Dictionary<int, CollisionLayer[]> _snaredLayers = new Dictionary<int, CollisionLayer[]>();
    /// <summary>
    /// Counts down the delay before the next sequence entry fires. It is reused across executions
    /// and restarted in OnExecute.
    /// </summary>
    private readonly ActiveTimer _sequenceTimer = new ActiveTimer(TimerUpdateType.FixedUpdate);
    /// <summary>
    /// Entry i belongs to Sequence[i]. OnUpdate pairs them by index, so this list must be cleared
    /// before OnExecute adds again.
    /// </summary>
    private readonly List<KeyValuePair<long, EvasionInstance>> _evasionInstances = new List<KeyValuePair<long, EvasionInstance>>();
    /// <summary>
    /// Each of these three timers is null when its feature is unused or has already fired. A
    /// non-null, inactive timer means it should fire now.
    /// </summary>
    private ActiveTimer _animationTimer;
    private ActiveTimer _effectTimer;
    private ActiveTimer _areaEffectTimer;
    private ParticleSystem _effectInst;
    private ParticleSystem _areaEffect;
    /// <summary>
    /// Index of the next sequence entry to resolve. When the sequence does not loop, it equals
    /// Sequence.Length once every entry has fired.
    /// </summary>
    private int _sequenceIdx = 0;

    public DirectAttackActionBehaviour(GameMonster monster, DirectAttackAction desc) : base(monster)
    {
        _desc = desc;
        _targetLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Targets);

        // Sequence may be null here. OnExecute, however, indexes Sequence[0], so executing needs
        // at least one entry.
        if (_desc.Sequence != null) {
            for (var i = 0; i < _desc.Sequence.Length; ++i) {
                if (_desc.Sequence[i].Snared != null) {
                    _snaredLayers.Add(i, PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Sequence[i].Snared.Targets));
                }
            }
        }
    }

    public override void OnExecute()
    {
        // A timer is created only when the matching name is non-empty. The Check methods treat a
        // null timer as nothing to do.
        if (!string.IsNullOrEmpty(_desc.AreaEffect)) {
            _areaEffectTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.AreaEffectDelay);
        }
        if (!string.IsNullOrEmpty(_desc.Animation)) {
            _animationTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.AnimationDelay);
        }
        if (!string.IsNullOrEmpty(_desc.Effect)) {
            _effectTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.EffectDelay);
        }

        _effectInst = null;
        _areaEffect = null;
        _sequenceIdx = 0;
        _sequenceTimer.Start(_desc.Sequence[0].Delay);

        // Evasion boxes are only published when players are among the targets. They are built
        // before any hit fires.
        if (_targetLayers.Contains(CollisionLayer.Player)) {
            foreach (var sequence in _desc.Sequence) {
                var instanceId = Monster.Controller.WaveManager.NextInstanceId;
                _evasionInstances.Add(new KeyValuePair<long, EvasionInstance>(instanceId, new EvasionInstance()
                {
                    Id = instanceId,
                    Offset = new Vector3(sequence.Offset.X, 0f, sequence.Offset.Y),
                    Size = sequence.Range.ToVector2() * 2,
                }));
            }
        }
    }

    public override void OnUpdate()
    {
        CheckPlayAnimation();
        CheckShowEffect();
        CheckAreaEffect();
        UpdateAttackSequence();

        // Evasion boxes are not updated while the area effect is still waiting to appear. Once it
        // has spawned, or if there is none, they follow the monster every update.
        if (_areaEffectTimer == null || !_areaEffectTimer.Active) {
            for (var i = 0; i < _evasionInstances.Count; ++i) {
                var sequence = _desc.Sequence[i];
                var instance = _evasionInstances[i];
                var offset = new Vector3(sequence.Offset.X, 0f, sequence.Offset.Y);
                // The local offset is rotated by the monster's facing and added to its position,
                // giving a world-space centre.
                instance.Value.Offset = Transform.position + Quaternion.LookRotation(Transform.forward) * offset;
                Monster.Controller.WaveManager.AddOrUpdateEvasionInstance(instance.Key, instance.Value);
            }
        }
    }

    public override void OnStop()
    {
        // The effect is despawned here only when ClearEffectWhenPhaseChanged is set. Otherwise it
        // was spawned with the opposite flag in CheckShowEffect.
        if (_desc.ClearEffectWhenPhaseChanged && _effectInst != null) {
            ParticleUtil.Despawn(_effectInst);
        }
        _effectInst = null;

        if (_areaEffect != null) {
            ParticleUtil.Despawn(_areaEffect);
        }
        _areaEffect = null;

        foreach (var instance in _evasionInstances) {
            Monster.Controller.WaveManager.RemoveEvasionInstance(instance.Key);
        }
        _evasionInstances.Clear();
    }

    /// <summary>
    /// Matches OnStop, except that the area effect is not despawned here.
    /// </summary>
    public override void OnDespawned()
    {
        if (_desc.ClearEffectWhenPhaseChanged && _effectInst != null) {
            ParticleUtil.Despawn(_effectInst);
        }
        _effectInst = null;

        foreach (var instance in _evasionInstances) {
            Monster.Controller.WaveManager.RemoveEvasionInstance(instance.Key);
        }
        _evasionInstances.Clear();
    }

    private void CheckPlayAnimation()
    {
        // Fires once: the timer is dropped after playing, so later updates return early.
        if (_animationTimer == null || _animationTimer.Active) {
            return;
        }
        Animator.PlayAnimation(_desc.Animation, false);
        _animationTimer = null;
    }

    private void CheckShowEffect()
    {
        if (_effectTimer == null || _effectTimer.Active) {
            return;
        }
        _effectTimer = null;

        var prefab = PoolManager.Pools["Particle"].prefabs[_desc.Effect].GetComponent<ParticleSystem>();
        // Spawned at the monster's position plus EffectOffset and keeps the monster's rotation,
        // unlike the area and target effects, which use identity rotation.
        _effectInst = ParticleUtil.Spawn(ParticleCategory.Monster, prefab, Transform.position + _desc.EffectOffset.ToVector3(), Transform.rotation, null, !_desc.ClearEffectWhenPhaseChanged);
        ParticleUtil.SetSizeScale(_effectInst, prefab, _desc.EffectScale);
    }

    private void CheckAreaEffect()
    {
        if (_areaEffectTimer == null || _areaEffectTimer.Active) {
            return;
        }
        _areaEffectTimer = null;

        var prefab = PoolManager.Pools["Particle"].prefabs[_desc.AreaEffect].GetComponent<ParticleSystem>();
        _areaEffect = ParticleUtil.Spawn(ParticleCategory.Monster, prefab, Monster.Position, Quaternion.identity, null, false);
        // The position mixes axes: x from the monster, y from the monster plus the core's height,
        // z from the core, then AreaEffectOffset is added.
        _areaEffect.transform.position = new Vector3(Monster.Position.x, Monster.Position.y + Monster.Controller.Core.transform.position.y, Monster.Controller.Core.transform.position.z) + _desc.AreaEffectOffset.ToVector3();
        ParticleUtil.SetSizeScale(_areaEffect, prefab, _desc.AreaEffectScale);

        if (!string.IsNullOrEmpty(_desc.AreaEffectSound)) {
            CommonUtil.PlayAudio(_desc.AreaEffectSound, 1f, 0f);
        }
    }

    private void SpawnTargetEffect()
    {
        // Shown only when a core-targeting entry fires and the core is not invincible.
        if (string.IsNullOrEmpty(_desc.TargetEffect)) {
            return;
        }

        var prefab = PoolManager.Pools["Particle"].prefabs[_desc.TargetEffect].GetComponent<ParticleSystem>();
        var effect = ParticleUtil.Spawn(ParticleCategory.Monster, prefab, Monster.Position, Quaternion.identity, null, true);
        effect.transform.position = new Vector3(Monster.Position.x, Monster.Position.y + Monster.Controller.Core.transform.position.y, Monster.Controller.Core.transform.position.z) + _desc.TargetEffectOffset.ToVector3();
        ParticleUtil.SetSizeScale(effect, prefab, _desc.TargetEffectScale);
    }

    private void SpawnEffect(string effectName, float effectScale)
    {
        if (string.IsNullOrEmpty(effectName)) {
            return;
        }

        var prefab = PoolManager.Pools["Particle"].prefabs[effectName].GetComponent<ParticleSystem>();
        var effect = ParticleUtil.Spawn(ParticleCategory.Monster, prefab, Monster.Position, Quaternion.identity, null, true);
        // This uses TargetEffectOffset, not an offset tied to effectName, so snared hit effects
        // share the target effect's placement.
        effect.transform.position = new Vector3(Monster.Position.x, Monster.Position.y + Monster.Controller.Core.transform.position.y, Monster.Controller.Core.transform.position.z) + _desc.TargetEffectOffset.ToVector3();
        ParticleUtil.SetSizeScale(effect, prefab, effectScale);
    }

    private void UpdateAttackSequence()
    {
        // A while loop, so several entries whose delays have already elapsed can all resolve in
        // one update.
        while (_sequenceIdx < _desc.Sequence.Length && !_sequenceTimer.Active) {
            var current = _desc.Sequence[_sequenceIdx];
            var currentIdx = _sequenceIdx;
            // Without looping, the index passes the end and no new timer starts, which ends the
            // sequence. With three entries, firing index 2 sets it to 3 and the loop exits. With
            // SequenceLoop, 3 % 3 gives 0 and Sequence[0].Delay is started again.
            ++_sequenceIdx;
            if (_desc.SequenceLoop) {
                _sequenceIdx %= _desc.Sequence.Length;
            }
            if (_sequenceIdx < _desc.Sequence.Length) {
                var next = _desc.Sequence[_sequenceIdx];
                _sequenceTimer.Start(next.Delay);
            }

            if (_targetLayers.Contains(CollisionLayer.Core)) {
                var invincible = Monster.Controller.Core.GetCondition(CoreCondition.Invincible);
                if (!invincible.Active) {
                    SpawnTargetEffect();
                }
            }

            // An axis-aligned box: the offset is rotated by facing, but the box itself is not. At
            // the origin facing +z, Offset (0, 2) and Range (1, 0.5) give left -1, right 1, bottom
            // 1.5, top 2.5.
            var extents = current.Range.ToVector2();
            var pos = new Vector3(current.Offset.X, 0f, current.Offset.Y);
            var pos2 = Transform.position + Quaternion.LookRotation(Transform.forward) * pos;
            var left = (pos2.x - extents.x);
            var bottom = (pos2.z - extents.y);
            var right = (pos2.x + extents.x);
            var top = (pos2.z + extents.y);

            CollisionInfo[] result;
            int resultLength;
            CollisionManager.QueryByBox(_targetLayers, left, bottom, right, top, -1, CollisionPredicate.TargetablePredicate, out result, out resultLength);

            var targets = result.Take(resultLength).Select(r => r.Targetable).ToArray();
            // A snared entry changes behaviour only if the normal query found a GameCharacter.
            // Otherwise it falls through to the normal damage below.
            if (current.Snared != null) {
                var isLookingTarget = targets.Any(t => t.GetComponent<GameCharacter>() != null);
                if (isLookingTarget) {
                    if (_snaredLayers[currentIdx].Contains(CollisionLayer.Core)) {
                        var invincible = Monster.Controller.Core.GetCondition(CoreCondition.Invincible);
                        if (!invincible.Active) {
                            SpawnEffect(current.Snared.HitEffect, current.Snared.HitEffectScale);
                            CommonUtil.PlayAudio(current.Snared.HitSound, 1f, 0f);
                        }
                    }

                    // The same box is queried again with the snared layers. This overwrites
                    // result, so only the snared targets are hit.
                    CollisionManager.QueryByBox(_snaredLayers[currentIdx], left, bottom, right, top, -1, CollisionPredicate.TargetablePredicate, out result, out resultLength);
                    foreach (var target in result.Take(resultLength).Select(r => r.Targetable)) {
                        target.OnHit(Go, new HitInfo()
                        {
                            Monster = Monster,
                            Damage = current.Snared.Damage * Monster.DamageMultiplier,
                            FaintDuration = current.FaintDuration,
                            InvincibleDuration = (current.Snared.Damage > 0f ? G.GameSettings.PlayerDamageFreeTime : 0f),
                            Element = Monster.Element,
                            WeaponSoundType = Monster.Descriptor.WeaponSoundType,
                        });
                    }
                    // Skips the normal damage pass, so a snared hit never also applies
                    // current.Damage.
                    continue;
                }
            }

            // Each targetable in the box gets one hit, with damage scaled by the monster's
            // multiplier. Zero damage grants no invincibility time.
            foreach (var target in result.Take(resultLength).Select(r => r.Targetable)) {
                target.OnHit(Go, new HitInfo()
                {
                    Monster = Monster,
                    Damage = current.Damage * Monster.DamageMultiplier,
                    FaintDuration = current.FaintDuration,
                    InvincibleDuration = (current.Damage > 0f ? G.GameSettings.PlayerDamageFreeTime : 0f),
                    Element = Monster.Element,
                    WeaponSoundType = Monster.Descriptor.WeaponSoundType,
                });
            }
        }
    }
}
