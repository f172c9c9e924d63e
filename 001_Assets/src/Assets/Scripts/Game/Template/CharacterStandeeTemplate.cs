/*
 * Fills a character standee through its Accessor: name, level label, star row, leader and friend
 * marks, and an animated portrait with a shadow. There are three entry points of growing detail.
 * SetCharacterDetail calls SetCharacter and then fills the detail group. SetCharacter and
 * SetCharacterSimple both end in SetCharacter_Common, which rebuilds the stars and loads the
 * portrait. All character data is read from Character.Table by id.
 */
using System.Linq;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;

public class CharacterStandeeTemplate : UnityEngine.MonoBehaviour
{
    public CharacterStandeeTemplateAccessor Accessor;

    /// <summary>
    /// StarsRoot is emptied, then StarSprite is cloned once per grade at 18-unit spacing, centred
    /// on zero. For example, grade 3 gives startX = -18, so the stars sit at -18, 0 and 18, and
    /// grade 4 gives -27, -9, 9 and 27. Each clone is activated explicitly because the template
    /// ends up hidden.
    /// </summary>
    private void SetCharacter_Common(int characterId, string aniName = "Victory")
    {
        var character = Character.Table[characterId];

        // 별 등급 Set 만들기
        Utility.DestroyChildAll(Accessor.StarsRoot);
        int count = character.Grade;
        float startX = -(count - 1) / 2f * 18;
        for (int i = 0; i < count; i++)
        {
            var star = NGUITools.AddChild(Accessor.StarsRoot, Accessor.StarSprite.gameObject);
            Utility.SetLocalPositionX(star.transform, startX + i * 18);
            star.SetActive(true);
        }
        Accessor.StarSprite.gameObject.SetActive(false);

        // The portrait loads asynchronously. Its callback loops aniName and sets the shadow to 80%
        // of the Spine bounds width, e.g. 200 becomes 160.
        Accessor.CharacterPortrait.SetCharacterAsync(characterId, (portrait) => {
            portrait.PlayAnimation(aniName, true, false);
            float w = portrait.Spine.GetBounds().size.x;
            Accessor.Shadow.width = (int)(w * 0.8);
        });
    }

    /// <summary>
    /// Shows the full name with no level, centred horizontally. The name sits at -36 and the stars
    /// at -11, both lowered by the shift, e.g. a shift of 10 gives -46 and -21. The portrait plays
    /// Idle.
    /// </summary>
    public void SetCharacterSimple(int characterId, int characterInfoDownShiftAmount = 0 /* 조금만 낮춘다. */)
    {
        Accessor.NameLabel.text = Character.Table[characterId].Name;

        Utility.SetLocalPositionX(Accessor.NameLabel.transform, 0);

        Accessor.LevelLabel.text = string.Empty;

        Utility.SetLocalPositionY(Accessor.NameLabel.transform, -characterInfoDownShiftAmount - 36);
        Utility.SetLocalPositionXY(Accessor.StarsRoot.transform, 0, -characterInfoDownShiftAmount - 11);

        SetCharacter_Common(characterId, "Idle");
    }

    /// <summary>
    /// levelOffset (15 + 17 per star) stands for the star row width. The stars go at half the label
    /// width and the label is pulled left, so the two are centred together. For example, grade 3
    /// and a label width of 40 give an offset of 66, stars at 20 and the label at -53. Both marks
    /// sit 25 units left of the label, so they overlap if both are set. They are only switched on
    /// here, never off.
    /// </summary>
    public void SetCharacter(int characterId, short level, bool isLeader, bool isFriend = false)
    {
        var character = Character.Table[characterId];
        Accessor.LevelAndStar.SetActive(true);
        Accessor.LevelLabel.text = string.Format("Lv.{0}", level);
        Accessor.NameLabel.text = character.ShortName;

        float levelOffset = 15+ (character.Grade * 17);

        Utility.SetLocalPositionX(Accessor.StarsRoot.transform, Accessor.LevelLabel.width * 0.5f);
        Utility.SetLocalPositionX(Accessor.LevelLabel.transform, (levelOffset + Accessor.LevelLabel.width) * -0.5f);

        float levelOffsetX = Accessor.LevelLabel.transform.localPosition.x;

        if (isLeader)
        {
            Accessor.LeaderMark.gameObject.SetActive(true);
            Utility.SetLocalPositionX(Accessor.LeaderMark.transform, levelOffsetX - 25);
        }

        if (isFriend)
        {
            Accessor.FriendMark.gameObject.SetActive(true);
            Utility.SetLocalPositionX(Accessor.FriendMark.transform, levelOffsetX - 25);
        }

        SetCharacter_Common(characterId, "Victory");
    }

    /// <summary>
    /// Effect groups are recoloured when their flag is set. A description is shown only if the
    /// matching leader or friend flag is also set and skill items are present.
    /// </summary>
    public void SetCharacterDetail(int characterId, 
        short level, 
        bool isLeader, 
        bool isFriend, 
        bool isLeaderEffect, 
        bool isFriendEffect, 
        LeaderSkillItem[] leaderSkillItems, 
        LeaderSkillItem[] friendSkillItems,
        GameRule.AttackPowerItem attackPowerItem)
    {
        SetCharacter(characterId, level, isLeader, isFriend);

        Accessor.DetailGroup.SetActive(true);

        if (isLeaderEffect)
        {
            Accessor.LeaderEffectGroup_Background.color = new UnityEngine.Color32(207, 167, 230, 255);
            Accessor.LeaderEffectGroup_Label.color = new UnityEngine.Color32(255, 255, 255, 255);

            if (isLeader && leaderSkillItems != null && leaderSkillItems.Any())
            {
                Accessor.LeaderEffectDescription.gameObject.SetActive(true);
                Accessor.LeaderEffectDescription.text = leaderSkillItems.GetTargetEffectString(false, false, withLineFeed: true);
            }
        }

        if (isFriendEffect)
        {
            Accessor.FriendEffectGroup_Background.color = new UnityEngine.Color32(169, 235, 221, 255);
            Accessor.FriendEffectGroup_Label.color = new UnityEngine.Color32(255, 255, 255, 255);

            if (isFriend && friendSkillItems != null && friendSkillItems.Any())
            {
                Accessor.FriendEffectDescription.gameObject.SetActive(true);
                Accessor.FriendEffectDescription.text = friendSkillItems.GetTargetEffectString(false, false, withLineFeed: true);
            }
        }

        // The buff is AttackPower minus BaseAttackPower and is shown only when positive. For
        // example, base 1200 and total 1500 give "1,200" and "+300".
        Accessor.PowerLabel.text = attackPowerItem.BaseAttackPower.ToString("#,###0");
        int buffPower = attackPowerItem.AttackPower - attackPowerItem.BaseAttackPower;
        Accessor.BuffPowerLabel.text = buffPower > 0 ? string.Format("+{0:#,###0}", buffPower) : string.Empty;

        var descriptor = Character.Table[characterId];
        // An ActiveSkillId of zero hides the skill icon and name. Otherwise the icon loads from
        // SkillIcon/{id}.
        if (descriptor.ActiveSkillId != 0)
        {
            StartCoroutine(G.ResourceManager.ProcessLoadTexture2DAndSet(Accessor.Skill_Icon, string.Format("SkillIcon/{0}", descriptor.ActiveSkill.Id), true));
            Accessor.Skill_Name.text = descriptor.ActiveSkill.Name;
        }
        else
        {
            Accessor.Skill_Icon.gameObject.SetActive(false);
            Accessor.Skill_Name.gameObject.SetActive(false);
        }
    }
}
