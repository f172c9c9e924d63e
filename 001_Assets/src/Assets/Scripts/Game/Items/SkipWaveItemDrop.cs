/*
 * Buff pickup that skips Count waves and shows the wave-skip splash for its configured duration.
 */
using UnityEngine;

public class SkipWaveItemDrop : BuffItemDrop
{
    public int Count;
	
    protected override void OnTaken(Transform character)
    {
        base.OnTaken(character);

        Controller.WaveManager.SkipWave(Count);
        Controller.OnShowWaveSkipSplash(G.GameSettings.WaveSkipEffectDuration);
    }
}
