/*
 * On pickup, reinitializes the active skill of the first party character whose skill has no uses
 * left, then reports that character's index and this drop's position.
 */
using System;
using System.Linq;
using GameCommon.Data;
using UnityEngine;

public class SkillRecoveryItemDrop : BuffItemDrop
{
    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);

        // Party 에서 가장 먼저 쓸 수 있는 Skill Recovery.
        foreach (var gc in Controller.Party.GetCharacters())
        {
            if (gc.ActiveSkill == null)
                continue;
            if (gc.ActiveSkill.RemainCount > 0)
                continue;

            gc.ActiveSkill.Reinit(true);

            Controller.OnSkillRecovery(gc.Index, transform.position);
            // Stopping here recovers at most one character; if none qualifies, only the base
            // handling runs.
            break;
        }
    }
}
