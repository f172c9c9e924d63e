/*
 * Declares a push skill's tunables: a box given by Center and Size, a push target PushPos with a
 * criteria value per axis, stun, timing, effect position and a monster effect. OnInit reads the
 * stun duration from Parameters, and Executed only starts the ProcessSkill coroutine, so the push
 * happens over later frames. GetPreloadEntries reserves one use effect and ten monster effects in
 * the "Particle" pool.
 */
using GameCommon.Data;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/PushSkill")]
public partial class PushSkill : SkillBase
{
    public enum PushCriteria
    {
        PushCriteriaInput,
        PushCriteriaCharacter,
        PushCriteriaIgnore
    }
    
    public Vector3 Center;
    
    public Vector2 Size;

    public Vector3 PushPos;

    /// <summary>
    /// Each axis of the push is chosen independently from the three PushCriteria values.
    /// </summary>
    public PushCriteria PushXCriteria;

    public PushCriteria PushYCriteria;

    public PushCriteria PushZCriteria;
    
    public bool IsStun = true;

    public float PushDuration;

    public Vector3 EffectPosition;

    public float MoveDelay;

    public ParticleSystem MonsterEffect;

    private float _stunDuration;

    public override System.Collections.Generic.IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1
            };
        }
        
        if (MonsterEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = MonsterEffect.name,
                Prefab = MonsterEffect.transform,
                Count = 10
            };
        }
    }
    
    protected override void OnInit()
    {
        if (Parameters.Length > 0)
        {
            // _stunDuration stays 0 when no parameter is supplied.
            _stunDuration = Parameters[0];
        }
    }

    protected override void Executed()
    {
        StartCoroutine(ProcessSkill());
    }
}
