/*
 * Filters for collision results, exposed as static delegate fields so callers reuse one delegate
 * per filter instead of converting a method group on each call. Every filter rejects a missing or
 * inactive GameObject. They differ in whether they need a Targetable, which components they look
 * for, and whether an active SkillImmune condition on a GameMonster excludes the hit.
 */
using System;

public static class CollisionPredicate
{
    public static Func<CollisionInfo, bool> TargetablePredicate = TargetablePredicateFunc;

    public static Func<CollisionInfo, bool> CharacterPredicate = CharacterPredicateFunc;

    public static Func<CollisionInfo, bool> MonsterPredicate = MonsterPredicateFunc;

    public static Func<CollisionInfo, bool> MonsterWithSkillImmuneCheckPredicate = MonsterWithSkillImmuneCheckPredicateFunc;

    public static Func<CollisionInfo, bool> TargetableWithSkillImmuneCheckPredicate = TargetableWithSkillImmuneCheckPredicateFunc;

    private static bool TargetablePredicateFunc(CollisionInfo info)
    {
        return ((info.Go != null) && info.Go.activeSelf && (info.Targetable != null));
    }

    private static bool CharacterPredicateFunc(CollisionInfo info)
    {
        // Accepts either character component and, unlike the filters that check Targetable, does
        // not require one.
        return ((info.Go != null) && (info.Go.activeSelf) &&
                ((info.Go.GetComponent<GameCharacter>() != null) || (info.Go.GetComponent<GameCharacterController>() != null)));
    }

    private static bool MonsterPredicateFunc(CollisionInfo info)
    {
        // A monster check with no Targetable or immunity tests.
        return ((info.Go != null) && (info.Go.activeSelf) && (info.Go.GetComponent<GameMonster>() != null));
    }

    /// <summary>
    /// Passes only targetable monsters whose SkillImmune condition is not active.
    /// </summary>
    private static bool MonsterWithSkillImmuneCheckPredicateFunc(CollisionInfo info)
    {
        if (info.Go == null)
        {
            return false;
        }

        if (!info.Go.activeSelf)
        {
            return false;
        }

        if (info.Targetable == null)
        {
            return false;
        }

        var monster = info.Go.GetComponent<GameMonster>();
        if (monster == null)
        {
            return false;
        }

        if (monster.GetCondition(MonsterCondition.SkillImmune).Active)
        {
            return false;
        }

        return true;
    }

    private static bool TargetableWithSkillImmuneCheckPredicateFunc(CollisionInfo info)
    {
        if (info.Go == null)
        {
            return false;
        }

        if (!info.Go.activeSelf)
        {
            return false;
        }

        if (info.Targetable == null)
        {
            return false;
        }

        // Non-monsters pass once they are targetable; a monster is excluded only while SkillImmune
        // is active.
        var monster = info.Go.GetComponent<GameMonster>();
        if (monster != null)
        {
            if (monster.GetCondition(MonsterCondition.SkillImmune).Active)
            {
                return false;
            }
        }

        return true;
    }
}
