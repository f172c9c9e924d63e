/*
 * Fills the cut-scene info panel for a character id: name, stars, class and element, base attack
 * power at the given level and the power bonus. It also shows leader skills and either the active
 * skill or the description. The coroutine yields only while loading the active-skill icon. An
 * unknown id logs an error and leaves the panel untouched.
 */
using System.Collections;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

public class CutSceneCharacterInfo : MonoBehaviour
{
    public CutSceneCharacterInfoAccessor Accessor;

    private LeaderSkillInfo _leaderSkillInfo;
    /// <summary>
    /// Instantiated from the prefab on first access and switched to the cut-scene layer once. Later
    /// reads reuse the same instance.
    /// </summary>
    public LeaderSkillInfo LeaderSkillInfo
    {
        get
        {
            if (_leaderSkillInfo == null)
            {
                var prefab = Accessor.LeaderSkill_LeaderSkillInfoPrefabInstance;

                _leaderSkillInfo = prefab.GetComponent<PrefabInstance>().GetInstance().GetComponent<LeaderSkillInfo>();
                _leaderSkillInfo.SetCutSceneLayer();
            }

            return _leaderSkillInfo;
        }
    }

    public IEnumerator ProcessSetCharacterInfo(int characterId, short characterLevel, int powerLevel, int awakeningData)
    {
        var cd = Character.Table.TryGet(characterId);
        if (cd == null)
        {
            G.Logger.ErrorFormat("could not find character {0}", characterId);
            yield break;
        }

        // An ActiveSkillId of 0 means the character has no active skill.
        var sd = cd.ActiveSkillId == 0 ? null : ActiveSkill.Table[cd.ActiveSkillId];

        Accessor.NameLabel.text = cd.Name;
        UiUtility.SetStarGradeInfoCenter(Accessor.StarsRoot, Accessor.StarImage.gameObject, cd.Grade, 42f);
        Accessor.ClassInfo_Name_ClassElementLabel.text = cd.Element.ToColoredLocaleString() + " " + cd.GetClassString();
        if (Accessor.ClassInfo_Name_LevelLabel != null)
            Accessor.ClassInfo_Name_LevelLabel.text = "(" + Nls.Format("직업Lv.{0}", cd.ShootingLevel) + ")";

        var rule = GameRule.Data;
        var level = characterLevel;
        // Power is computed from a temporary UserItem that carries only the character id and
        // level, with every other field zero or default.
        var power = rule.GetBaseAttackPower(new UserItem(Clock.ServiceNow, cd.Id, default(byte), level, 0, 0, default(byte), 0, 0));
        Accessor.PowerInfo_AttackPowerLabel.text = power.ToInvariantString();

        // A powerLevel of 3 shows "(+3)"; 0 or less shows nothing.
        Accessor.PowerInfo_PowerPlusLabel.text = powerLevel > 0 ? string.Format("(+{0})", powerLevel) : string.Empty;

        var leaderSkillItems = cd.GetLeaderSkillItems(awakeningData);
        LeaderSkillInfo.SetLeaderSkillItems(leaderSkillItems, true);

        var hasActiveSkill = sd != null;
        // The description is shown only when there is no active skill and it is not null, so the
        // three branches below are exclusive.
        var hasDescription = sd == null && cd.Description != null;

        Accessor.ActiveSkill.gameObject.SetActive(hasActiveSkill);
        Accessor.Description.gameObject.SetActive(hasDescription);

        if (hasActiveSkill)
        {
            // The icon load is started on G.ApplicationComponent rather than on this component.
            yield return G.ApplicationComponent.StartCoroutine(
                G.ResourceManager.ProcessLoadTexture2DAndSet(
                    Accessor.ActiveSkill_SkillIcon, string.Format("SkillIcon/{0}", sd.Id), true));

            Accessor.ActiveSkill_NameLabel.text = sd.Name;
            Accessor.ActiveSkill_DescLabel.text = sd.GetColoredParameterDescription();
        }
        else if (hasDescription)
        {
            Accessor.Description_Label.text = cd.Description;
        }
        else
        {
            // When there is neither a skill nor a description, the skill block stays hidden but
            // its icon, name and text are cleared to a placeholder.
            Accessor.ActiveSkill_SkillIcon.mainTexture = null;
            Accessor.ActiveSkill_NameLabel.text = Nls.Str("없음");
            Accessor.ActiveSkill_DescLabel.text = string.Empty;
        }
    }
}
