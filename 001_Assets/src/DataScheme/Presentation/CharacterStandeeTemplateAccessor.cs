/*
 * Holds Inspector-assigned references for a character standee. These include the portrait and
 * shadow, an info group with background and power labels, friend and leader effect groups, a skill
 * icon and name, friend and leader marks, and level, stars and name. The fields form a flat list
 * with no methods, so callers must toggle and fill each group and widget themselves.
 */
using UnityEngine;

public class CharacterStandeeTemplateAccessor : MonoBehaviour
{
    public UnityEngine.GameObject Character;
    public CharacterPortrait CharacterPortrait;
    public UISprite Shadow;
    public UnityEngine.GameObject Info;
    public UnityEngine.GameObject DetailGroup;
    public UISprite Background;
    public UILabel BuffPowerLabel;
    public UILabel FriendEffectDescription;
    public UnityEngine.GameObject FriendEffectGroup;
    public UISprite FriendEffectGroup_Background;
    public UILabel FriendEffectGroup_Label;
    public UILabel LeaderEffectDescription;
    public UnityEngine.GameObject LeaderEffectGroup;
    public UISprite LeaderEffectGroup_Background;
    public UILabel LeaderEffectGroup_Label;
    public UILabel PowerLabel;
    public UnityEngine.GameObject Skill;
    /// <summary>
    /// This is a UITexture rather than a UISprite, so it takes a texture instead of a sprite name.
    /// </summary>
    public UITexture Skill_Icon;
    public UILabel Skill_Name;
    public UISprite FriendMark;
    public UISprite LeaderMark;
    public UnityEngine.GameObject LevelAndStar;
    public UILabel LevelLabel;
    public UISprite StarSprite;
    public UnityEngine.GameObject StarsRoot;
    public UILabel NameLabel;
}
