/*
 * Holds Inspector-assigned references for a character creation frame. These include a portrait
 * group with aura effect objects, a background and a CharacterPortrait, plus the character's
 * message, name and stars. It also holds class, element and attack type widgets and a skill icon
 * and name. Like every accessor here it has no methods, so its fields only carry references that
 * other code reads.
 */
using UnityEngine;

public class CharacterCreateFrameAccessor : MonoBehaviour
{
    public UnityEngine.GameObject Portrait;
    public UnityEngine.GameObject Portrait_AuraFxs;
    public UnityEngine.GameObject Portrait_AuraFxs_Element2;
    public UnityEngine.GameObject Portrait_AuraFxs_Element3;
    public UnityEngine.GameObject Portrait_AuraFxs_Element4;
    public UISprite Portrait_Background;
    public CharacterPortrait Portrait_CharacterPortrait;
    public UnityEngine.GameObject Character;
    public UILabel Character_Message;
    public UILabel Character_Name;
    public UnityEngine.GameObject Character_Stars;
    public UISprite Character_StarTemplate;
    public UnityEngine.GameObject ClassAndElement;
    public UILabel AttackTypeLabel;
    public UISprite AttackTypeSprite;
    public ClassElementIcon ClassElementIcon;
    public UILabel ElementClassLabel;
    public UnityEngine.GameObject Skill;
    public UISprite Skill_Icon;
    public UILabel Skill_Name;
}
