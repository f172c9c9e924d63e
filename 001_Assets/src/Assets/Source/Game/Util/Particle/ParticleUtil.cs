using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;

public static class ParticleUtil
{
    public static int SpawnFlag = byte.MaxValue; // 0b11111111

    public static float GetMaxEmitDuration(this ParticleSystem particle)
    {
        var particles = particle.GetComponentsInChildren<ParticleSystem>(true);
        var duration = 0.0f;
        for (var i = 0; i < particles.Length; ++i)
        {
            var ps = particles[i];

            var emitDuration = ps.duration;
            if (emitDuration > duration)
                duration = emitDuration;
        }

        return duration;
    }

    public static float GetMaxLifeDuration(this ParticleSystem particle)
    {
        var particles = particle.GetComponentsInChildren<ParticleSystem>(true);
        var duration = 0.0f;
        for (var i = 0; i < particles.Length; ++i)
        {
            var ps = particles[i];
            if (!ps.enableEmission)
                continue;
            var lifeDuration = ps.duration + ps.startDelay + ps.startLifetime;
            if (lifeDuration > duration)
                duration = lifeDuration;
        }

        return duration;
    }

    public static IEnumerator ProcessEveryEmitDuration(this ParticleSystem particle, float totalDuration,
        System.Func<ParticleSystem> action)
    {
        var emitDuration = particle.GetMaxEmitDuration();
        var totalTimer = new ActiveTimer(TimerUpdateType.Update, totalDuration);
        var emitTimer = new ActiveTimer(TimerUpdateType.Update);

        ParticleSystem instance = null;
        while (totalTimer.Active)
        {
            if (emitTimer.Active == false)
            {
                emitTimer.Start(emitDuration);
                instance = action();
            }

            yield return null;
        }

        if (instance == null)
            yield break;

        if (emitTimer.Active == false)
            yield break;

        instance.Stop(true);
    }

    public static IEnumerator ProcessEveryEmitDuration(this ParticleSystem particle, System.Func<bool> conditionFunc,
        System.Func<ParticleSystem> action)
    {
        var emitDuration = particle.GetMaxEmitDuration();
        var emitTimer = new ActiveTimer(TimerUpdateType.Update);

        ParticleSystem instance = null;
        while (conditionFunc())
        {
            if (emitTimer.Active == false)
            {
                emitTimer.Start(emitDuration);
                instance = action();
            }

            yield return null;
        }

        if (instance == null)
            yield break;

        if (emitTimer.Active == false)
            yield break;

        instance.Stop(true);
    }

    public static IEnumerator ProcessEveryEmitDuration(this ParticleSystem particle, float totalDuration, IEnumerable<Transform> targets,
        System.Func<Transform, ParticleSystem> action)
    {
        var ts = targets.ToArray();
        var emitDuration = particle.GetMaxEmitDuration();
        var totalTimer = new ActiveTimer(TimerUpdateType.Update, totalDuration);
        var emitTimer = new ActiveTimer(TimerUpdateType.Update);

        ParticleSystem[] instances = null;
        while (totalTimer.Active)
        {
            if (emitTimer.Active == false)
            {
                emitTimer.Start(emitDuration);
                instances = ts.Select(action).ToArray();
            }

            yield return null;
        }

        if (instances == null || instances.Length <= 0)
            yield break;

        if (emitTimer.Active == false)
            yield break;

        foreach (var instance in instances)
            instance.Stop(true);
    }

    public static IEnumerator ProcessEveryEmitDuration(this ParticleSystem particle, ActiveTimer durationTimer,
        IEnumerable<Transform> targets, System.Func<Transform, ParticleSystem> action)
    {
        var ts = targets.ToArray();
        var emitDuration = particle.GetMaxEmitDuration();
        var emitTimer = new ActiveTimer(TimerUpdateType.Update);

        ParticleSystem[] instances = null;
        while (durationTimer.Active)
        {
            if (emitTimer.Active == false)
            {
                emitTimer.Start(emitDuration);
                instances = ts.Select(action).ToArray();
            }

            yield return null;
        }

        if (instances == null || instances.Length <= 0)
            yield break;

        if (emitTimer.Active == false)
            yield break;

        foreach (var instance in instances)
            instance.Stop(true);
    }

    public static void SetSizeScale(this ParticleSystem particle, string prefabname, float scale)
    {
        var pool = PoolManager.Pools["Particle"];
        var prefab = pool.prefabs[prefabname].GetComponent<ParticleSystem>();
        particle.SetSizeScale(prefab, scale);
    }

    public static void SetSizeScale(this ParticleSystem particle, ParticleSystem prefab, float scale)
    {
        if (particle == null)
            return;

        var prefabParticles = prefab.GetComponentsInChildren<ParticleSystem>(true);
        var particles = particle.GetComponentsInChildren<ParticleSystem>(true);
        for (var i = 0; i < particles.Length; ++i)
        {
            particles[i].startSize = prefabParticles[i].startSize * scale;
        }
    }

    public static void SetStartRotation(this ParticleSystem particle, ParticleSystem prefab, float angle)
    {
        if (particle == null)
            return;

        var prefabParticles = prefab.GetComponentsInChildren<ParticleSystem>(true);
        var particles = particle.GetComponentsInChildren<ParticleSystem>(true);
        for (var i = 0; i < particles.Length; ++i)
        {
            particles[i].startRotation = prefabParticles[i].startRotation + angle;
        }
    }

    public static ParticleSystem Spawn(ParticleCategory category, string prefabName, Transform tf, string layer = null, bool isChild = true, 
        bool autoDespawn = true)
    {
        if ((SpawnFlag & (int)category) == 0)
            return null;

        var pool = PoolManager.Pools["Particle"];
        var prefab = pool.prefabs[prefabName].GetComponent<ParticleSystem>();
        return Spawn(category, prefab, tf, layer, isChild, autoDespawn);
    }

    public static ParticleSystem Spawn(ParticleCategory category, ParticleSystem prefab, Transform tf, string layer,
        bool isChild = true, bool autoDespawn = true)
    {
        if ((SpawnFlag & (int)category) == 0)
            return null;

        var pool = PoolManager.Pools["Particle"];
        var instance = pool.Spawn(prefab.transform, tf.position + prefab.transform.localPosition, tf.rotation * prefab.transform.localRotation);
        if (!string.IsNullOrEmpty(layer))
        {
            var layerMask = LayerMask.NameToLayer(layer);
            instance.gameObject.SetLayerInChildren(layerMask);
        }

        if (isChild)
        {
            instance.transform.parent = tf;
            instance.transform.localPosition = prefab.transform.localPosition;
        }

        var particle = instance.GetComponent<ParticleSystem>();
        if (autoDespawn)
            pool.StartCoroutine(WaitForEmitDespawn(particle));
        return particle;
    }

    public static ParticleSystem Spawn(ParticleCategory category, string prefabName, Vector3 pos, Quaternion rot, 
        string layer, bool autoDespawn = true)
    {
        if ((SpawnFlag & (int)category) == 0)
            return null;

        var pool = PoolManager.Pools["Particle"];
        var prefab = pool.prefabs[prefabName].GetComponent<ParticleSystem>();
        return Spawn(category, prefab, pos, rot, layer, autoDespawn);
    }

    public static ParticleSystem Spawn(ParticleCategory category, ParticleSystem prefab, Vector3 pos, Quaternion rot, string layer, 
        bool autoDespawn = true)
    {
        if ((SpawnFlag & (int)category) == 0)
            return null;

        var pool = PoolManager.Pools["Particle"];
        var instance = pool.Spawn(prefab.transform, prefab.transform.localPosition + pos, rot * prefab.transform.localRotation);
        if (!string.IsNullOrEmpty(layer))
        {
            var layerMask = LayerMask.NameToLayer(layer);
            instance.gameObject.SetLayerInChildren(layerMask);
        }

        var particle = instance.GetComponent<ParticleSystem>();
        if (autoDespawn)
            pool.StartCoroutine(WaitForEmitDespawn(particle));
        return particle;
    }

    public static void Despawn(ParticleSystem particle)
    {
        if (particle == null)
            return;

        particle.Clear(true);
        SpawnPoolUtil.Despawn("Particle", particle.transform);
    }

    static IEnumerator WaitForEmitDespawn(ParticleSystem emitter)
    {
        var go = emitter.gameObject;
        var endTime = Time.time + emitter.GetMaxLifeDuration();
        while (Time.time < endTime)
        {
            if (go.activeInHierarchy == false)
            {
                emitter.Clear(true);
                break;
            }
            yield return null;
        }

        var pool = PoolManager.Pools["Particle"];
        var emitterTf = emitter.transform;
        if (pool.IsSpawned(emitterTf))
            pool.Despawn(emitterTf);
    }
}
