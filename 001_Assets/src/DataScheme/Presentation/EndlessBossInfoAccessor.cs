/*
 * Holds Inspector-assigned references for an endless boss info display: distance, an
 * EndlessWaveInfo, a hit background, an HP slider and count, and a next wave group with remaining
 * time.
 */
using UnityEngine;

public class EndlessBossInfoAccessor : MonoBehaviour
{
    public UnityEngine.GameObject Distance;
    public UILabel Distance_DistanceLabel;
    public EndlessWaveInfo EndlessWaveInfo;
    public UISprite HitBg;
    /// <summary>
    /// This is an NGUI UISlider, so the HP ratio must be written as a value from 0 to 1.
    /// </summary>
    public UISlider HpBar;
    public UILabel HpCount;
    public UnityEngine.GameObject NextWave;
    public UISprite NextWave_Bg;
    public UILabel NextWave_RemainTime;
    public UISprite NextWave_RemainTimeEffect;
}
