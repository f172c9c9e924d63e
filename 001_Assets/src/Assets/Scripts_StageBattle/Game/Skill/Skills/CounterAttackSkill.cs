/*
 * Spawns one FriendlyWarrior from the InGameObject pool per Spawns entry. Each warrior gets the
 * controller, a damage value from the first skill parameter and the caster's element.
 */
using UnityEngine;
using PathologicalGames;

[AddComponentMenu("Scripts/Game/Skill/CounterAttackSkill")]
public class CounterAttackSkill : SkillBase
{
    public Transform WarriorPrefab;
    public Vector3[] Spawns;

    private float _attackDamage;

    protected override void OnInit()
    {
        if (Parameters.Length > 0)
            _attackDamage = Parameters[0];
    }

    protected override void Executed()
    {
        var pool = PoolManager.Pools["InGameObject"];

        foreach (var pos in Spawns)
        {
            // The prefab's own position is added, so Spawns entries are offsets from where the
            // prefab was authored. The rotation is copied from the prefab.
            var warriorGo = pool.Spawn(WarriorPrefab, pos + WarriorPrefab.position, WarriorPrefab.rotation);
            var warrior = warriorGo.GetComponent<FriendlyWarrior>();
            var friendlyWarrior = warrior.GetComponent<FriendlyWarrior>();
            friendlyWarrior.SetController(Controller);
            friendlyWarrior.Init(_attackDamage, Character.Element);
        }
    }
}
