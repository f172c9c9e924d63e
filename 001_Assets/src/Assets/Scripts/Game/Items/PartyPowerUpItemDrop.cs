/*
 * Buff pickup that raises the party power-up count by Count after base pickup handling.
 */
using GameCommon.Data;
using UnityEngine;

public class PartyPowerUpItemDrop : BuffItemDrop
{
    public int Count;

    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);
        Controller.Party.IncreasePartyPowerUpCount(Count);
    }
}
