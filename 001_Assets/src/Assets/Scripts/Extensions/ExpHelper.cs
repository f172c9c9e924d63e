/*
 * Both public methods pass GetTotal a lookup of the exp each level needs. Character levels come
 * from the character's exp table, and user levels come from the UserLevel table, which gives 0
 * when a level has no row.
 */
using System;
using GameCommon.Data;
using GameCommon.Model;

// The experience gained between two states of a character or of the user, over the levels passed in between.
public static class ExpHelper
{
    public static int GetTotalExp(UserItem before, UserItem after)
    {
        var character = before.Character;
        if (character == null)
        {
            // Without character data the result is the plain difference, floored at 0.
            return Math.Max(0, after.Exp - before.Exp);
        }
        return GetTotal(before.Exp, before.Level, after.Exp, after.Level,
            level => GameRule.Data.GetCharacterLevelExp(character.ExpTableId, level));
    }

    public static int GetTotalUserExp(int oldExp, int oldLevel, int newExp, int newLevel)
    {
        return GetTotal(oldExp, oldLevel, newExp, newLevel, level =>
        {
            var userLevel = UserLevel.Table.TryGet(EidHelper.MakeUserLevelId(level));
            return userLevel != null ? userLevel.Exp : 0;
        });
    }

    private static int GetTotal(int oldExp, int oldLevel, int newExp, int newLevel, Func<int, int> levelExp)
    {
        if (newLevel <= oldLevel)
        {
            return Math.Max(0, newExp - oldExp);
        }
        // With oldLevel 3, oldExp 40, levels 3 and 4 needing 100 and 150, newLevel 5 and newExp
        // 20, the total is 60 + 150 + 20 = 230.
        var total = levelExp(oldLevel) - oldExp;
        for (var level = oldLevel + 1; level < newLevel; level++)
        {
            total += levelExp(level);
        }
        return total + newExp;
    }
}
