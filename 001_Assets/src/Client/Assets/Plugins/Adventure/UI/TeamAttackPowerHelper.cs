/*
 * Computes an attack power for each target item in a team: the base attack power plus bonuses from
 * the leader skills of the captain, who is team member 0. GetAttackPowers returns base powers
 * alone when no leader skill has a type other than None. Otherwise, for each leader skill it picks
 * either the harmonic or the normal bonus path. Each path builds a dictionary of bonuses keyed by
 * the same targets, and these are summed onto the base powers. The harmonic path takes requirement
 * ids from the other team members and matches them against the target's class, element or
 * active-skill type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameCommon.Data;
using GameCommon.Model;

public static class TeamAttackPowerHelper
{
    public static Dictionary<UserItem, int> GetAttackPowers(IEnumerable<UserItem> targets, byte teamId, int slot)
    {
        // GetItem can yield null entries, so later code checks the captain and the team characters
        // for null.
        var team = G.Uc.Teams[teamId].Members
                    .Select(id => G.Uc.GetItem(id))
                    .ToArray();

        var captain = team[0];
        var leaderSkillItems = captain == null ? null : captain.LeaderSkillItems;

        // Base powers are enough when the captain is missing or none of the captain's leader
        // skills has a real type.
        if (leaderSkillItems == null || leaderSkillItems.All(p => p.LeaderSkill == null) || leaderSkillItems.All(p => p.LeaderSkill == null || p.LeaderSkill.SkillType == LeaderSkillType.None))
        {
            return GetBaseAttackPowers(targets);
        }

        // Targets are materialized once so that the base and bonus dictionaries share the same
        // keys and the sequence is not enumerated again.
        var targetArray = targets as UserItem[] ?? targets.ToArray();

        var attackPowers = GetBaseAttackPowers(targetArray);

        foreach (var leaderSkillItem in leaderSkillItems)
        {
            if (leaderSkillItem.LeaderSkill == null) continue;
            var bonuses = leaderSkillItem.LeaderSkill.IsHarmonicLeaderSkill()
                                ? GetAttackPowerBonuses_Harmonic(targetArray, leaderSkillItem, team, slot)
                                : GetAttackPowerBonuses_Normal(targetArray, leaderSkillItem);

            foreach (var bonus in bonuses)
            {
                // A duplicate target would already have made ToDictionary throw an
                // ArgumentException, so each key here exists exactly once.
                attackPowers[bonus.Key] += bonus.Value;
            }
        }

        return attackPowers;
    }

    private static Dictionary<UserItem, int> GetBaseAttackPowers(IEnumerable<UserItem> targets)
    {
        return targets.ToDictionary(target => target, target => GameRule.Data.GetBaseAttackPower(target));
    }

    private static Dictionary<UserItem, int> GetAttackPowerBonuses_Harmonic(IEnumerable<UserItem> targets, LeaderSkillItem item, UserItem[] team, int slot)
    {
        var characterArray = team.Select(i => (i == null) ? null : i.Character).ToArray();
        // Clearing the given slot means the requirements are computed from the other members only;
        // slot must be a valid team index.
        characterArray[slot] = null;

        var requrementsId = item.LeaderSkill.GetRequirements(characterArray);

        return targets.ToDictionary(target => target, target => GetAttackPowerBonus_Harmonic(target, item, requrementsId));
    }

    private static Dictionary<UserItem, int> GetAttackPowerBonuses_Normal(IEnumerable<UserItem> targets, LeaderSkillItem item)
    {
        var skill = item.LeaderSkill;
        return targets.ToDictionary(target => target, target => GetAttackPowerBonus(target, item, skill.IsNormalTarget(target.Character)));
    }

    private static int GetAttackPowerBonus_Harmonic(UserItem userItem, LeaderSkillItem leaderSkillItem, int[] requirements)
    {
        var character = userItem.Character;
        var skillType = leaderSkillItem.LeaderSkill.SkillType;

        // A null requirements array gives no bonus for any skill type.
        if (requirements == null) return 0;

        switch (skillType)
        {
            case LeaderSkillType.Class:
                {
                    bool isTarget = false;

                    // With no ids any class matches, one id matches the class or subclass, and two
                    // ids need both. For example, ids [3,5] with class 5 and subclass 3 match.
                    // Longer arrays never match.
                    switch (requirements.Length)
                    {
                        case 0:
                            isTarget = true;
                            break;
                        case 1:
                            isTarget = requirements[0] == (int)character.Class || requirements[0] == (int)character.SubClass;
                            break;
                        case 2:
                            isTarget = (character.SubClass != CharacterClass.None) &&
                                       requirements.Contains((int)character.Class) && requirements.Contains((int)character.SubClass);
                            break;
                    }

                    return GetAttackPowerBonus(userItem, leaderSkillItem, isTarget);
                }
            case LeaderSkillType.Element:
                {
                    // As with classes, an empty array matches every element, while two or more ids
                    // never match.
                    bool isTarget = (requirements.Length == 0) ||
                                    (requirements.Length < 2 && requirements[0] == (int)character.Element);

                    return GetAttackPowerBonus(userItem, leaderSkillItem, isTarget);
                }
            case LeaderSkillType.ActiveSkill:
                {
                    bool isTarget = (character.ActiveSkill != null) &&
                                    (requirements.Length == 0 || (requirements.Length < 2 && requirements[0] == (int)character.ActiveSkill.Type));

                    return GetAttackPowerBonus(userItem, leaderSkillItem, isTarget);
                }

            default:
                return 0;
        }
    }

    private static int GetAttackPowerBonus(UserItem userItem, LeaderSkillItem leaderSkillItem, bool isLeaderSkillTarget)
    {
        var attackPower = GameRule.Data.GetBaseAttackPower(userItem);

        // The product is truncated toward zero, so a base of 1001 with a factor of 0.5 gives 500.
        return isLeaderSkillTarget ? (int)(attackPower * leaderSkillItem.AttackBonusFactor) : 0;
    }
}
