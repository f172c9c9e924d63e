using GameCommon.Data;
using PathologicalGames;
using UnityEngine;

public class StunTrapObject : TrapObjectBase
{
    private float _stunDuration;

    public static StunTrapObject Spawn(Transform prefab, Vector3 pos, Vector2 size, float stunDuration)
    {
        var pool = PoolManager.Pools["InGameObject"];
        var obj = pool.Spawn(prefab, pos + prefab.localPosition, prefab.localRotation);

        var trap = obj.GetComponent<StunTrapObject>();
        trap.Init(size);
        trap._stunDuration = stunDuration;

        return trap;
    }

    protected override void ProcessCollision()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (!Collision.IsEnable())
        {
            return;
        }

        CollisionInfo[] results;
        int resultCount;
        CollisionManager.QueryByBox(CollisionLayer.Enemy, Collision.Bounds, -1, null, out results, out resultCount);

        for (int i = 0; i < resultCount; i++)
        {
            if (results[i].Go == null)
            {
                continue;
            }

            var monster = results[i].Go.GetComponent<GameMonster>();
            if (monster == null)
            {
                continue;
            }

            if (monster.GetCondition(MonsterCondition.Stun).Active)
            {
                continue;
            }

            if (!monster.IsImmuneSkill())
            {
                monster.SetStun(_stunDuration, true);
            }
            else
            {
                monster.SpawnImmuneEffect();
            }

            SpawnPoolUtil.Despawn("InGameObject", transform);

            return;
        }
    }
}
