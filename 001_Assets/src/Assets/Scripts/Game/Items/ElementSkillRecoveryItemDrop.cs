/*
 * Buff pickup that refills the active skill of the first party character with the matching Element
 * whose skill has no uses left, reports that recovery, and stops; at most one character is
 * recovered per pickup.
 */
using System;
using System.Linq;
using GameCommon.Data;
using UnityEngine;

public class ElementSkillRecoveryItemDrop : BuffItemDrop
{
    public CharacterElement Element;

    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);

        foreach (var gc in Controller.Party.GetCharacters())
        {
            if (gc.Element != Element)
                continue;

            if (gc.ActiveSkill == null) continue;
            if (gc.ActiveSkill.RemainCount > 0) continue;

            gc.ActiveSkill.Reinit(true);

            Controller.OnSkillRecovery(gc.Index, transform.position);
            break;
        }
    }
}
