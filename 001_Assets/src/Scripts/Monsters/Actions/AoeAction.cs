/*
 * Runs a monster's area attack as a fixed-update coroutine that walks a timed sequence of strike
 * entries. Each entry picks a random x, plays a warning sound and effect, and registers an evasion
 * zone with the wave manager. It also queues an AoeActionInstance that waits HitDelay, then
 * damages whatever lies in a box Width wide and as tall as the core's collision size at that x.
 * Evasion ids are kept in a shared set, so a landed strike, the end of the coroutine or despawn
 * can each unregister them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;

/// <summary>
/// One pending strike: its hit delay timer, the chosen x, its warning sound and the evasion id it
/// registered.
/// </summary>
public class AoeActionInstance
{
    public ActiveTimer DelayTimer { get; private set; }
    public float X { get; private set; }
    public AudioObject Sound { get; private set; }
    public long InstanceId { get; private set; }

    public AoeActionInstance(float delay, float x, AudioObject sound, long id)
    {
        DelayTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, delay);
        X = x;
        Sound = sound;
        if (Sound != null) {
            // Dropping the reference once the sound has fully played keeps UpdateInstances from
            // stopping a finished sound.
            Sound.completelyPlayedDelegate = _ => Sound = null;
        }
        InstanceId = id;
    }
}

public class AoeActionBehaviour : MonsterActionBehaviour
{
    private readonly AoeAction _desc;
    private readonly CollisionLayer[] _targetLayers;
    private readonly CollisionLayer[] _snaredTargetLayers;
    private readonly HashSet<long> _evasionInstances = new HashSet<long>();

    public AoeActionBehaviour(GameMonster monster, AoeAction desc) : base(monster)
    {
        _desc = desc;
        _targetLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Targets);

        if (_desc.Snared != null) {
            _snaredTargetLayers = PhysicsUtil.CreateCollisionLayersFromStrLayers(_desc.Snared.Targets);
        }
    }

    public override void OnExecute()
    {
        Monster.StartCoroutine(StartSequence());
    }

    /// <summary>
    /// Unregisters the evasion zones of strikes that had not landed yet.
    /// </summary>
    public override void OnDespawned()
    {
        foreach (var i in _evasionInstances) {
            Monster.Controller.WaveManager.RemoveEvasionInstance(i);
        }
        _evasionInstances.Clear();
    }

    private System.Collections.IEnumerator StartSequence()
    {
        var sequenceIndex = 0;
        // Each Sequence entry is read as [delay before it fires, min x, max x], so the timer
        // starts with the first entry's delay.
        var sequenceTimer = new ActiveTimer(TimerUpdateType.FixedUpdate, _desc.Sequence[0][0]);
        var delayedInstances = new List<AoeActionInstance>();
        var core = Monster.Controller.Core;
        var loops = _desc.Loops;

        var coreTransform = core.transform;
        var coreSize = core.GetComponent<Targetable>().CollisionSize;

        var effects = new List<ParticleSystem>();
        while (CanUpdate()) {
            // Fires every entry whose wait has ended in this step. With Sequence
            // [[1,a,b],[0.5,c,d]] and Loops 2, entries fire at 1, 1.5, 2.5 and 3 seconds. After
            // that sequenceIndex stays at the length and no more strikes start.
            while (sequenceIndex < _desc.Sequence.Length && !sequenceTimer.Active) {
                var current = _desc.Sequence[sequenceIndex];
                sequenceIndex++;
                // Loops counts whole passes, and a value of 1 or less gives a single pass, because
                // the index is reset only while loops stays above zero.
                if (sequenceIndex >= _desc.Sequence.Length) {
                    --loops;
                    if (loops > 0) {
                        sequenceIndex = 0;
                    }
                }
                // Arms the timer with the delay of the entry that fires next.
                if (sequenceIndex < _desc.Sequence.Length) {
                    var next = _desc.Sequence[sequenceIndex];
                    sequenceTimer.Start(next[0]);
                }

                var x = UnityEngine.Random.Range(current[1], current[2]);
                var sound = CommonUtil.PlayAudio(_desc.AreaSound, 1f, 0f);
                var id = Monster.Controller.WaveManager.NextInstanceId;
                var instance = new AoeActionInstance(_desc.HitDelay, x, sound, id);
                delayedInstances.Add(instance);

                var effectPos = coreTransform.position;
                effectPos.x = x;
                if (!string.IsNullOrEmpty(_desc.AreaEffect)) {
                    var effect = ParticleUtil.Spawn(ParticleCategory.Monster, _desc.AreaEffect, effectPos, Quaternion.identity, "Near", false);
                    ParticleUtil.SetSizeScale(effect, _desc.AreaEffect, _desc.AreaEffectScale);
                    effects.Add(effect);
                }

                // The evasion zone matches the hit box built later in UpdateInstances.
                Monster.Controller.WaveManager.AddOrUpdateEvasionInstance(id, new EvasionInstance()
                {
                    Id = id,
                    Offset = effectPos,
                    Size = new Vector2(_desc.Width, coreSize.y),
                });
                _evasionInstances.Add(id);
            }

            UpdateInstances(delayedInstances, coreTransform, coreSize);
            UpdateEffects(effects);

            yield return CoroutineUtil.WaitForFixedUpdate;
        }

        // Reached only when CanUpdate fails, so pending strikes and effects keep updating after
        // the sequence is exhausted.
        foreach (var i in _evasionInstances) {
            Monster.Controller.WaveManager.RemoveEvasionInstance(i);
        }
        _evasionInstances.Clear();

        foreach (var e in effects) {
            ParticleUtil.Despawn(e);
        }
        effects.Clear();
    }

    /// <summary>
    /// Stops the attack when the monster is dead, or when the action is cancelable and the monster
    /// can no longer act.
    /// </summary>
    private bool CanUpdate()
    {
        if (Monster.BasicState == GameMonster.BasicStateType.Dead) {
            return false;
        }
        if (_desc.IsCancelable && !Monster.CanAction()) {
            return false;
        }
        return true;
    }

    private void UpdateInstances(List<AoeActionInstance> instances, Transform coreTransform, Vector2 coreSize)
    {
        foreach (var instance in instances) {
            // Skips strikes that are still waiting. Expired ones are resolved here and then
            // dropped by the RemoveAll at the end.
            if (instance.DelayTimer.Active) {
                continue;
            }
            if (instance.Sound != null && instance.Sound.IsPlaying()) {
                instance.Sound.Stop();
            }

            // The box spans x for width and z for height around the core. For example, x 3, Width
            // 2, core z 0 and height 4 give left 2, right 4, bottom -2 and top 2.
            var pos = coreTransform.position;
            pos.x = instance.X;
            var left = pos.x - _desc.Width * 0.5f;
            var bottom = pos.z - coreSize.y * 0.5f;
            var right = pos.x + _desc.Width * 0.5f;
            var top = pos.z + coreSize.y * 0.5f;

            CollisionInfo[] result;
            int resultLength;
            CollisionManager.QueryByBox(_targetLayers, left, bottom, right, top, -1, CollisionPredicate.TargetablePredicate, out result, out resultLength);

            var targets = result.Take(resultLength).Select(r => r.Targetable).ToArray();
            var hitSnared = false;
            if (_desc.Snared != null) {
                // If any target in the box has a GameCharacter, the strike uses the snared rules
                // instead. It re-queries the snared layers into the same result buffer, then
                // applies the snared damage with one effect and one sound.
                var isLookingTarget = targets.Any(t => t.GetComponent<GameCharacter>() != null);
                if (isLookingTarget) {
                    CollisionManager.QueryByBox(_snaredTargetLayers, left, bottom, right, top, -1, CollisionPredicate.TargetablePredicate, out result, out resultLength);
                    foreach (var target in result.Take(resultLength).Select(r => r.Targetable)) {
                        target.OnHit(Go, GetHitInfo(_desc.Snared.Damage, Monster.DamageMultiplier, pos));
                    }
                    SpawnEffect(_desc.Snared.HitEffect, _desc.Snared.HitEffectScale, pos);
                    CommonUtil.PlayAudio(_desc.Snared.HitSound, 1f, 0f);
                    hitSnared = true;
                }
            }

            // Normal hits spawn an effect and play a sound once per target.
            if (!hitSnared) {
                foreach (var target in targets) {
                    var damage = _desc.Damage;
                    target.OnHit(Go, GetHitInfo(damage, Monster.DamageMultiplier, pos));
                    SpawnEffect(_desc.HitEffect, _desc.HitEffectScale, pos);
                    CommonUtil.PlayAudio(_desc.HitSound, 1f, 0f);
                }
            }
            Monster.Controller.WaveManager.RemoveEvasionInstance(instance.InstanceId);
            _evasionInstances.Remove(instance.InstanceId);
        }

        // Removal waits until after the foreach, because changing a list while enumerating it
        // throws.
        instances.RemoveAll(i => !i.DelayTimer.Active);
    }

    private void UpdateEffects(List<ParticleSystem> effects)
    {
        // Despawns warning effects once their playback time reaches HitDelay, so each lasts as
        // long as its strike's delay.
        foreach (var effect in effects.Where(effect => effect.time >= _desc.HitDelay)) {
            ParticleUtil.Despawn(effect);
        }
        effects.RemoveAll(p => p.time >= _desc.HitDelay);
    }

    private static void SpawnEffect(string effect, float scale, Vector3 pos)
    {
        if (String.IsNullOrEmpty(effect)) {
            return;
        }
        var effectInst = ParticleUtil.Spawn(ParticleCategory.Monster, effect, pos, Quaternion.identity, "Near", true);
        ParticleUtil.SetSizeScale(effectInst, effect, scale);
    }

    /// <summary>
    /// Scales the damage by the multiplier, so 10 at 1.5 gives 15. Faint and invincibility times
    /// apply only when the base damage is positive.
    /// </summary>
    private HitInfo GetHitInfo(float damage, float damageMultiplier, Vector3 pos)
    {
        return new HitInfo()
        {
            Monster = Monster,
            HitPosition = pos,
            Damage = damage * damageMultiplier,
            FaintDuration = (damage > 0f ? G.GameSettings.PlayerFaintTime : 0f),
            InvincibleDuration = (damage > 0f ? G.GameSettings.PlayerDamageFreeTime : 0f),
        };
    }
}
