using GameCommon.Data;
using PathologicalGames;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/TrapSkill")]
public class TrapSkill : SkillBase
{
    public Vector2 TrapCount;
    public Vector3 SpawnCenter;
    public Vector2 SpawnSize;
    public Vector2 TrapSize;
    public Transform TrapPrefab;

    public Vector3 EffectPosition;

    protected override void Executed()
    {
        if (UseEffect != null)
        {
            ParticleUtil.Spawn(ParticleCategory.Skill, UseEffect, EffectPosition, Quaternion.identity, NearLayerName);
        }

        var trapObjs = GameObject.FindObjectsOfType<TrapObjectBase>();
        var pool = PoolManager.Pools["InGameObject"];
        foreach (var trap in trapObjs)
        {
            SpawnPoolUtil.Despawn(pool, trap.transform);
        }

        for (int i = 0; i < TrapCount.x; i++)
        {
            for (int j = 0; j < TrapCount.y; j++)
            {
                var offset = Vector3.zero;

                if (TrapCount.x > 1)
                {
                    offset.x = -SpawnSize.x * 0.5f + (SpawnSize.x / (TrapCount.x - 1)) * i;
                }

                if (TrapCount.y > 1)
                {
                    offset.z = -SpawnSize.y * 0.5f + (SpawnSize.y / (TrapCount.y - 1)) * j;
                }

                var trapObj = ExplosionTrapObject.Spawn(
                    TrapPrefab,
                    SpawnCenter + offset,
                    TrapSize,
                    Parameters.Length > 0 ? Parameters[0] : 0,
                    Character.Element);

                CommonUtil.SetLayerInChildren(trapObj.gameObject, LayerMask.NameToLayer(MidLayerName));
            }
        }
    }
}
