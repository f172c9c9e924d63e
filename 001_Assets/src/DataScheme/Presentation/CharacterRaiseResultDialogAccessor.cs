/*
 * Holds Inspector-assigned references for a raise result dialog. These cover the character
 * portrait, name, stars and level-up image, a close button, and an experience bar with its sprites
 * and label. They also cover lucky bonus and frame objects, and before, after and changed stat
 * accessors with level and attack power arrows.
 */
using UnityEngine;

public class CharacterRaiseResultDialogAccessor : MonoBehaviour
{
    public UnityEngine.GameObject Character;
    public UISprite Character_LevelUpImage;
    public UILabel Character_NameLabel;
    public UISpine Character_Portrait;
    public UISprite Character_Shadow;
    public UISprite Character_StarImageTemplate;
    public UnityEngine.GameObject Character_StarsRoot;
    public UIButton CloseButton;
    /// <summary>
    /// This is an NGUI UISlider, whose value runs from 0 to 1, so whatever sets it must scale
    /// experience into that range.
    /// </summary>
    public UISlider ExpBar;
    public UISprite ExpBar_Background;
    public UISprite ExpBar_BaseExpBar;
    public UILabel ExpBar_ExpLabel;
    public UISprite ExpBar_Foreground;
    public UISprite ExpBar_Glow;
    public UnityEngine.GameObject Frame;
    public UnityEngine.GameObject LuckyBonus;
    public UILabel SkipDesciption;
    public UnityEngine.GameObject Stats;
    public RaiseDialogStatsAccessor StatsAfter;
    public RaiseDialogStatsAccessor StatsBefore;
    public RaiseResultDialogStatsChangedAccessor StatsChanged;
    public UnityEngine.GameObject StatsChanged_AttackPowerArrow;
    public UnityEngine.GameObject StatsChanged_LevelArrow;
}
