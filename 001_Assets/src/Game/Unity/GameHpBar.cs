/*
 * Keeps a pooled progress bar in step with a rate supplied by the caller and reacts when an
 * attached timer runs out. Callers set GetRateFunc, Timer and OnTimeOutFunc after spawning.
 * OnSpawned clears all three so a reused instance starts with none of the previous owner's hooks.
 */
using UnityEngine;
using System;
using Holoville.HOTween.Core;
using GameCommon.Data;

public class GameHpBar : MonoBehaviour
{
    public tk2dUIProgressBar ProgressBar;
    public tk2dBaseSprite ProgressBarHighlight;

    public Func<float> GetRateFunc;
    public ActiveTimer Timer;
    public Action OnTimeOutFunc;

    public static readonly Color DefaultColor = new Color32(180, 81, 49, 255);
    public static readonly Color AllyColor = new Color32(39, 251, 102, 255);

    public static Color GetElementColor(CharacterElement element)
    {
        switch (element)
        {
            case CharacterElement.Dark: return new Color32(190, 190, 190, 255);
            case CharacterElement.Fire: return new Color32(180, 81, 49, 255);
            case CharacterElement.Water: return new Color32(41, 117, 189, 255);
            case CharacterElement.Wind: return new Color32(49, 166, 33, 255);
            default: return Color.white;
        }
    }

    protected void OnSpawned()
    {
        GetRateFunc = null;
        Timer = null;
        OnTimeOutFunc = null;
    }

    protected void Update()
    {
        if (GetRateFunc != null)
        {
            ProgressBar.Value = GetRateFunc();
        }

        // This runs on every frame in which Timer is set and inactive, so OnTimeOutFunc repeats
        // until Timer is cleared or becomes active again.
        if ((Timer != null) && (!Timer.Active))
        {
            OnTimeOutFunc();
        }
    }
}
