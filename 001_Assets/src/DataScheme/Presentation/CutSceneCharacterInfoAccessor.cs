/*
 * Holds Inspector-assigned references for the character info panel used in cut scenes. These
 * include active skill name, description and icon, class, element and level labels, a leader skill
 * object, attack power labels, a description, and the name and stars. Both
 * CutSceneCharacterAcquiredAccessor and CutSceneEvolveAccessor hold it in their CharacterInfo
 * field, so changing its fields affects both.
 */
using UnityEngine;

public class CutSceneCharacterInfoAccessor : MonoBehaviour
{
    public UnityEngine.GameObject InfoPanel;
    public UnityEngine.GameObject ActiveSkill;
    public UnityEngine.GameObject ActiveSkill_Labels;
    public UILabel ActiveSkill_DescLabel;
    public UILabel ActiveSkill_NameLabel;
    public UITexture ActiveSkill_SkillIcon;
    public UnityEngine.GameObject ClassPowerLeaderInfo;
    public UnityEngine.GameObject ClassInfo;
    public UnityEngine.GameObject ClassInfo_Name;
    public UILabel ClassInfo_Name_ClassElementLabel;
    public UILabel ClassInfo_Name_LevelLabel;
    public UnityEngine.GameObject LeaderSkill;
    /// <summary>
    /// Typed only as GameObject, so callers must fetch any component on it themselves.
    /// </summary>
    public UnityEngine.GameObject LeaderSkill_LeaderSkillInfoPrefabInstance;
    public UnityEngine.GameObject PowerInfo;
    public UnityEngine.GameObject PowerInfo_Values;
    public UILabel PowerInfo_AttackPowerLabel;
    public UILabel PowerInfo_PowerPlusLabel;
    public UnityEngine.GameObject Description;
    public UILabel Description_Label;
    public UnityEngine.GameObject NameAndStar;
    public UILabel NameLabel;
    public UISprite StarImage;
    public UnityEngine.GameObject StarsRoot;
}
