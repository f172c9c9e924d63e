/*
 * Buff pickup that heals the core by HealPercent of body HP and notifies the controller.
 */
using GameCommon.Data;
using UnityEngine;

public class CoreHealItemDrop : BuffItemDrop
{
    public float HealPercent;

    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);

        Controller.Core.HealByBodyHpPercent(HealPercent);
        Controller.OnCoreHealBuffActivated(HealPercent);
    }
}
