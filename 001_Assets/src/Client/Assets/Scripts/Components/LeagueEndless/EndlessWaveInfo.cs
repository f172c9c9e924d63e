/*
 * Updates the wave HUD labels: monster count, distance and remaining time. The distance font
 * shrinks as the number of digits grows. The remaining time switches between a normal and a
 * warning style at G.GameSettings.EndlessWaveWarningSecond. Awake builds a looping HOTween
 * sequence that pulses the time label's font size. UpdateRemainTime restarts the pulse in the
 * warning state and pauses it otherwise.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class EndlessWaveInfo : MonoBehaviour
{
    public UILabel MonsterCountLabel;
    public UILabel DistanceLabel;
    public UILabel RemainTimeLabel;
    public UILabel RemainTimeSecLabel;
    public UISprite RemainTimeEffect;
    public UISprite NextWaveBackground;

    /// <summary>
    /// Indexed by digit count minus one; longer numbers use the last entry.
    /// </summary>
    public readonly int[] DistanceFontSizes = new[] {70, 60, 50, 45, 40};

    private Sequence _remainTimeScaleTweener;

    private void Awake()
    {
        // In HOTween, loops = -1 repeats the sequence indefinitely.
        _remainTimeScaleTweener = new Sequence {loops = -1};
        
        // The time label grows to 90 in 0.4s, holds for 0.6s, then shrinks to 28 in 1s, so one
        // cycle lasts 2 seconds. autoKill false keeps the tweens alive so that Restart can replay
        // them.
        _remainTimeScaleTweener.Append(TweenUtility.TweenTo(
            RemainTimeLabel,
            "fontSize",
            90,
            0.4f,
            autoKill: false,
            easeType: EaseType.EaseOutExpo));
            
        _remainTimeScaleTweener.AppendInterval(0.6f);
        
        _remainTimeScaleTweener.Append(TweenUtility.TweenTo(
            RemainTimeLabel,
            "fontSize",
            28,
            1f,
            autoKill: false,
            easeType: EaseType.EaseInExpo));
    }
    
    public void UpdateMonsterCount(int monsterCount)
    {
        MonsterCountLabel.text = monsterCount.ToString();
    }

    public void UpdateDistance(int distance)
    {
        DistanceLabel.text = distance.ToString();

        // For example, 7 gives index 0 (size 70) and 12345 gives index 4 (size 40). 1234567 is
        // clamped to index 4, and -5 has length 2, giving 60.
        var fontSize = DistanceFontSizes[Math.Min(distance.ToString().Length - 1, DistanceFontSizes.Length - 1)];
        DistanceLabel.fontSize = fontSize;
    }

    public void UpdateRemainTime(int remainTime)
    {
        RemainTimeLabel.text = remainTime.ToString();

        if (remainTime <= G.GameSettings.EndlessWaveWarningSecond)
        {
            NextWaveBackground.spriteName = "Bg_5sec";
            RemainTimeLabel.transform.SetLocalPositionX(-212f);
            RemainTimeLabel.applyGradient = true;
            RemainTimeLabel.effectStyle = UILabel.Effect.Outline8;
            RemainTimeEffect.gameObject.SetActive(true);
            RemainTimeSecLabel.gameObject.SetActive(false);

            // Each call in the warning range replays the pulse from its start.
            _remainTimeScaleTweener.Restart();
        }
        else
        {
            NextWaveBackground.spriteName = "Bg_30sec";
            RemainTimeLabel.transform.SetLocalPositionX(-232f);
            RemainTimeLabel.applyGradient = false;
            RemainTimeLabel.effectStyle = UILabel.Effect.None;
            // Pausing leaves the font size wherever the tween stopped, so it is reset to the
            // normal 28.
            RemainTimeLabel.fontSize = 28;
            RemainTimeEffect.gameObject.SetActive(false);
            RemainTimeSecLabel.gameObject.SetActive(true);

            _remainTimeScaleTweener.Pause();
        }
    }
}
