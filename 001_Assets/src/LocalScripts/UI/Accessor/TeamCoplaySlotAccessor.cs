/*
 * Exposes sixteen serialized references, including three UIButton fields, and holds no state or
 * methods beyond them.
 */
using System;
using UnityEngine;

[Serializable]
public class TeamCoplaySlotAccessor : MonoBehaviour
{
    public GameObject Offset;
    public GameObject Adventurer;
    public UISprite Background;
    public GameObject Bonus;
    public CharacterSlot CharacterSlot;
    public UILabel Fame;
    public UILabel LeaderEffect;
    public UILabel Name;
    /// <summary>
    /// SelectButton, SelectedButton and WaitButton are separate fields, so each button must be
    /// assigned on its own; a missing one stays null.
    /// </summary>
    public UIButton SelectButton;
    public UISprite SelectedBackground;
    public UIButton SelectedButton;
    public GameObject Skill;
    public ActiveSkillIcon Skill_ActiveSkillIcon;
    public UILabel Skill_Name;
    public UIButton WaitButton;
    public UILabel WaitButton_Label;
}
