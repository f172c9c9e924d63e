/*
 * Holds Inspector-assigned references for a raise stat box: an experience bar group with two
 * sliders, a label and a gain label, and before, after and arrow groups for level and power.
 */
using UnityEngine;

public class CharacterRaiseStatBoxAccessor : MonoBehaviour
{
    public UnityEngine.GameObject ExpBar;
    /// <summary>
    /// ExpBar_ExpBar and ExpBar_ExpBarIncrease are two separate NGUI sliders, each with its own
    /// value from 0 to 1.
    /// </summary>
    public UISlider ExpBar_ExpBar;
    public UISlider ExpBar_ExpBarIncrease;
    public UILabel ExpBar_ExpBarLabel;
    public UILabel ExpGainLabel;
    public UnityEngine.GameObject StatAfter;
    public UILabel StatAfter_LevelLabel;
    public UILabel StatAfter_PowerLabel;
    public UnityEngine.GameObject StatArrow;
    public UISprite StatArrow_LevelArrow;
    public UISprite StatArrow_PowerArrow;
    public UnityEngine.GameObject StatBefore;
    public UILabel StatBefore_LevelLabel;
    public UILabel StatBefore_PowerLabel;
}
