/*
 * Holds serialized references to the boss's HP slider, labels and sprites.
 */
using UnityEngine;

public class BossInfoAccessor : MonoBehaviour
{
    public UISprite HitBg;
    public UISlider HpBar;
    public UILabel HpCount;
    public UISprite Icon;
    public UILabel Name;
}
