/*
 * OnShow fills the dialog from the before and after items. The name, stars, experience bar and
 * portrait come from the after item, and SetStats fills one stat panel for each side. The level-up
 * image and arrows light only when the after value is higher than the before one. A missing after
 * item falls back to the before one, and a missing before item shows the after stats on both
 * sides.
 */
using System.Collections;
using Core.Utility;
using GameCommon.Data;
using GameCommon.Model;
using UnityEngine;

// The result of raising a character: its level, experience and attack power before and after, and whether the
// lucky bonus hit.
public class CharacterRaiseResultDialog : UiDialog
{
    public class Argument
    {
        public UserItem ItemBefore;
        public UserItem ItemAfter;
        public float LuckyBonus;
    }

    public CharacterRaiseResultDialogAccessor Accessor;

    public override void OnShow(object param)
    {
        var arg = (Argument)param;
        var before = arg.ItemBefore;
        var after = arg.ItemAfter ?? arg.ItemBefore;
        var character = after.Character;

        Accessor.Character_NameLabel.text = character != null ? character.Name : string.Empty;
        if (character != null)
        {
            UiUtility.SetStarGradeInfoCenter(Accessor.Character_StarsRoot, Accessor.Character_StarImageTemplate.gameObject, character.Grade, 30f);
            UiUtility.SetItemExpInfo(after, Accessor.ExpBar, Accessor.ExpBar_ExpLabel);
            // The portrait loads in its own coroutine, so OnShow finishes and the dialog is usable
            // before the model appears.
            StartCoroutine(ProcessLoadPortrait(character.Id));
        }

        // With no before item nothing counts as raised, so the level-up image and both arrows stay
        // hidden.
        var levelUp = before != null && after.Level > before.Level;
        Accessor.Character_LevelUpImage.gameObject.SetActive(levelUp);
        // Only whether LuckyBonus is above zero is used; its amount is not displayed.
        Accessor.LuckyBonus.SetActive(arg.LuckyBonus > 0f);

        SetStats(Accessor.StatsBefore, before ?? after);
        SetStats(Accessor.StatsAfter, after);

        var powerUp = before != null && GameRule.Data.GetBaseAttackPower(after) > GameRule.Data.GetBaseAttackPower(before);
        Accessor.StatsChanged_LevelArrow.SetActive(levelUp);
        Accessor.StatsChanged_AttackPowerArrow.SetActive(powerUp);

        Utility.BindOnClick(Accessor.CloseButton, go => Hide(null));
    }

    private static void SetStats(RaiseDialogStatsAccessor stats, UserItem item)
    {
        stats.LevelLabel.text = string.Format("Lv.{0}", item.Level);
        stats.MaxLevelLabel.text = string.Format("/{0}", item.MaxLevel);
        // The format groups thousands and keeps at least one digit, e.g. 12345 gives 12,345 and 0
        // gives 0.
        stats.AttackPowerValue.text = string.Format("{0:#,###0}", GameRule.Data.GetBaseAttackPower(item));
    }

    private IEnumerator ProcessLoadPortrait(int characterId)
    {
        yield return StartCoroutine(G.ResourceManager.ProcessLoadSpineModelAndSet(Accessor.Character_Portrait, characterId.ToString(), true));
        // The loop and idle animation are set only after the Spine model has finished loading into
        // the portrait.
        Accessor.Character_Portrait.loop = true;
        Accessor.Character_Portrait.animationName = "Idle";
    }
}
