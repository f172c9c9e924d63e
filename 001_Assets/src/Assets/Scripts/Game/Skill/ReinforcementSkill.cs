/*
 * Spawns one pooled friendly archer per Spawns offset, added to the prefab's position. Each archer
 * is bound to the controller, given the caster's element, and then has its attack power set.
 */
using PathologicalGames;
using UnityEngine;

[AddComponentMenu("Scripts/Game/Skill/ReinforcementSkill")]
public class ReinforcementSkill : SkillBase
{
    public Transform ArcherPrefab;

    public Vector3[] Spawns;

    private float _attackDamage;

    protected override void OnInit()
    {
        // 소환할 아처 캐릭터의 공격력 설정
        if (Parameters.Length > 0)
        {
            _attackDamage = Parameters[0];
        }
    }

    protected override void Executed()
    {
        var pool = PoolManager.Pools["InGameObject"];

        foreach (var pos in Spawns)
        {
            var go = pool.Spawn(ArcherPrefab, pos + ArcherPrefab.transform.position, ArcherPrefab.rotation);
            
            var archer = go.GetComponent<FriendlyArcher>();
            archer.SetController(Controller);
            archer.Init(Character.Element);
            // Assigned after Init; this is 0 when Parameters is empty.
            archer.AttackPower = _attackDamage;
        }
    }
}
