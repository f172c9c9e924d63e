using System.Collections;
using UnityEngine;

// The base of a monster's attack pattern (GameMonster makes "<Pattern type>Behaviour" for Monster.Pattern):
// it runs as a coroutine of the monster from its spawn.
public class MonsterPatternBehaviour
{
	protected GameMonster Monster;
	protected GameObject Go;
	protected Transform Transform;
	protected MonsterAnimator Animator;

	public MonsterPatternBehaviour(GameMonster monster)
	{
		Monster = monster;
		Go = monster.gameObject;
		Transform = monster.transform;
		Animator = monster.GetComponent<MonsterAnimator>();
	}

	public virtual void OnSpawned()
	{
	}

	public virtual void OnDespawned()
	{
	}

	public virtual IEnumerator Process()
	{
		yield break;
	}
}
