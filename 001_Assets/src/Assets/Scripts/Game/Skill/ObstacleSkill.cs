/*
 * Summons friendly obstacles when the skill fires. Each Spawns entry is an offset added to the
 * prefab's own position. At each point the optional use effect plays and a pooled obstacle is
 * spawned. The obstacle is bound to the owning controller and initialised with the caster's
 * element, ObstacleCollisionSize, SpawnHpPercent, and the health and damage that OnInit reads from
 * Parameters.
 */
using GameCommon.Data;
using PathologicalGames;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/ObstacleSkill")]
public class ObstacleSkill : SkillBase
{
    public Transform ObstaclePrefab;

    public Vector2 ObstacleCollisionSize;

    public Vector3[] Spawns;

    public float SpawnHpPercent;

    private float _maxHp;

    private float _attackDamage;

    /// <summary>
    /// A missing parameter leaves _maxHp or _attackDamage at 0.
    /// </summary>
    protected override void OnInit()
    {
        // 소환할 장해물의 최대 체력 및 공격력 설정
        if (Parameters.Length > 0)
        {
            _maxHp = Parameters[0];
        }
        
        if (Parameters.Length > 1)
        {
            _attackDamage = Parameters[1];
        }
    }
    
    protected override void Executed()
    {
        var pool = PoolManager.Pools["InGameObject"];

        foreach (var pos in Spawns)
        {
            if (UseEffect != null)
            {
                ParticleUtil.Spawn(
                    ParticleCategory.Skill, UseEffect,
                    pos + ObstaclePrefab.position,
                    ObstaclePrefab.rotation, "Mid", true);
            }
            
            // Example: a spawn entry (2,0,0) with the prefab at (0,0,5) puts the obstacle and its
            // effect at (2,0,5).
            var go = pool.Spawn(ObstaclePrefab, pos + ObstaclePrefab.position, ObstaclePrefab.rotation);
            
            var obstacle = go.GetComponent<FriendlyObstacle>();
            obstacle.SetController(Controller);
            obstacle.Init(Character.Element, ObstacleCollisionSize, _maxHp, SpawnHpPercent, _attackDamage);
        }
    }
}
