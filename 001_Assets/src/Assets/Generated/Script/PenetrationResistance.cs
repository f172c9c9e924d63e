/*
 * Holds a taken-damage rate and an Enabled flag reset on spawn.
 */
using UnityEngine;

public class PenetrationResistance : MonoBehaviour
{
    public float TakenDamageRate;
    public bool Enabled { get; set; }

    protected void OnSpawned()
    {
        Enabled = true;
    }
}
