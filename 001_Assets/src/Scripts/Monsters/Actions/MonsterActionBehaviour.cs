/*
 * Base class for monster actions, with hooks that do nothing by default. The constructor caches
 * the monster's GameObject, Transform and MonsterAnimator for subclasses to use.
 */
using UnityEngine;

public class MonsterActionBehaviour
{
    protected GameMonster Monster;
    protected GameObject Go;
    protected Transform Transform;
    protected MonsterAnimator Animator;

    public MonsterActionBehaviour(GameMonster monster)
    {
        Monster = monster;
        Go = monster.gameObject;
        Transform = monster.transform;
        Animator = monster.GetComponent<MonsterAnimator>();
    }

    public virtual void OnExecute() {}
    public virtual void OnUpdate() {}
    public virtual void OnStop() {}
    public virtual void OnDespawned() {}

    /// <summary>
    /// Returns false unless a subclass overrides it.
    /// </summary>
    public virtual bool IsCancelState()
    {
        return false;
    }

    public virtual void OnPhaseChanged() {}
}
