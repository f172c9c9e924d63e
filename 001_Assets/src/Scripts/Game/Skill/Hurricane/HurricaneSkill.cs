using System.Collections.Generic;
using GameCommon;
using UnityEngine;

/// <summary>
/// 허리케인 스킬.
/// </summary>
[AddComponentMenu("Scripts/Game/Skill/HurricaneSkill")]
public partial class HurricaneSkill : SkillBase
{
    /// <summary>
    /// 허리케인 중심위치.
    /// </summary>
    public Vector3 Center;

    /// <summary>
    /// 공격 반지름.
    /// </summary>
    public float AttackRadius;

    /// <summary>
    /// 최저 pop(팝) 높이.
    /// </summary>
    public float MinPushPosY;

    /// <summary>
    /// 최고 pop(팝) 높이.
    /// </summary>
    public float MaxPushPosY;

    /// <summary>
    /// 상승 시간.
    /// </summary>
    public float RiseTime;

    /// <summary>
    /// 하강 시간.
    /// </summary>
    public float FallTime;
    
    /// <summary>
    /// 공격 파워.
    /// </summary>
    private float AttackDamage
    {
        get
        {
            if (Parameters.Length > 0)
                return Parameters[0] * GetAttackPower();
            
            return 0.0f;
        }
    }

    public override IEnumerable<GameResourceEntry> GetPreloadEntries()
    {
        if (UseEffect != null)
        {
            yield return new GameResourceEntry
            {
                PoolName = "Particle",
                ResourceName = UseEffect.name,
                Prefab = UseEffect.transform,
                Count = 1,
            };
        }
    }
        
    protected override void Executed()
    {
        StartCoroutine(ProcessSkill());
    }
}
