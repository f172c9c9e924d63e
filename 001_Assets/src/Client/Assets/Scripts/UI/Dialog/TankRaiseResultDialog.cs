/*
 * Builds the stat comparison shown after a tank upgrade succeeds. OnShow reads the tank's stat
 * tables for the previous and the new level, keeps only entries with non-negative values, and
 * clones one slot per stat under Slots, stacking them downward by SlotHeight. Each slot shows the
 * before and after value, and only changed stats get the highlighted frame and the arrow
 * animation. OnHide destroys the cloned slots so the next OnShow starts from an empty list.
 */
using System.Linq;
using Core.Utility;
using UnityEngine;
using GameCommon.Data;

public class TankRaiseResultDialog : UiDialog
{
    public TankRaiseResultDialogAccessor Accessor;
    private const int SlotHeight = 44;

    public class Argument
    {
        public int TankId;
        public int TargetValue;
    }

    public override void OnShow(object param)
    {
        var arg = (Argument)param;

        var tank = GameCommon.Data.Tank.Table[arg.TankId];
        // TargetValue is the new level, so index TargetValue - 1 is the level before the upgrade;
        // for example, TargetValue 3 compares StatTables[2] with StatTables[3], and TargetValue
        // must be at least 1.
        var tankStatValues = tank.StatTables[arg.TargetValue - 1].Where(p => p.Value >= 0f).ToArray();
        var tankStatValueNexts = tank.StatTables[arg.TargetValue].Where(p => p.Value >= 0f).ToArray();
        // The count comes from the next-level table, and the loop reads tankStatValues at the same
        // index i, so the two filtered arrays are paired by position.
        var count = tankStatValueNexts.Length;
        Accessor.CaptionLabel.text = Nls.Str("강화 성공");
        Accessor.Label.text = Nls.Str("강화에 성공하여 다음 스탯이 상승하였습니다.");
        // For example, 3 stats give a height of 6 + 44 * 3 = 138.
        Accessor.Contents.height = 6 + (SlotHeight * count);
        
        for (var i = 0; i < count; i++)
        {
            var key = tankStatValueNexts[i].Key;
            var statValue = tankStatValues[i].Value;
            var statValueNext = tankStatValueNexts[i].Value;
            // A small tolerance keeps float noise from counting as a change.
            var isChanged = Mathf.Abs(statValue - statValueNext) > 0.0001;
            var go = NGUITools.AddChild(Accessor.Slots, Accessor.SlotTemplate.gameObject);
            go.SetActive(true);
            go.transform.SetLocalPositionY(i * -SlotHeight);
            var template = go.GetComponent<TankRaiseResultDialogStatTemplateAccessor>();
            if (tank.Skill != null && key == TankStatType.Skill)
            {
                template.Name.text = tank.Skill.GetRaiseString();
            }
            else
            {
                template.Name.text = key.ToLocaleString();
            }
            // The separator line is hidden on the last slot only.
            template.Line.gameObject.SetActive(i != (count - 1));
            template.Before_Background.spriteName = "Tank_Stat_Frame";
            template.Before_Label.text = key.GetValueString(statValue, tank);
            template.After_Background.spriteName = isChanged ? "Tank_Stat_Frame_01" : "Tank_Stat_Frame";
            template.After_Label.text = key.GetValueString(statValueNext, tank);
            if (isChanged)
                template.ChangeSignArrow.Play();
            else
                template.ChangeSignArrow.Initialize();
        }
    }

    public override void OnHide()
    {
        base.OnHide();
        Utility.DestroyChildAll(Accessor.Slots);
    }
}
