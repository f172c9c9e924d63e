/*
 * Asks the player to confirm a quick play. It shows the stamina cost, message and description from
 * an Argument, picks the stamina icon by region type, and hides with true on confirm or false on
 * cancel.
 */
using System;
using Common.Logging;
using GameCommon;
using GameCommon.Data;
using GameCommon.Message;
using UnityEngine;
using TemplateTable;

public class QuickPlayDialog : UiDialog
{
    public UILabel MessageLabel;
    public UILabel DescriptionLabel;
    public UILabel StaminaLabel;
    public UISprite StaminaIcon;

    public override void OnShow(object param)
    {
        // The param must be an Argument; any other type makes this cast throw.
        var argument = (Argument)param;

        StaminaLabel.text = argument.Stamina.ToString();
        MessageLabel.text = argument.Message;
        DescriptionLabel.text = argument.Description;

        var stage = Stage.Table[argument.StageId];
        // Stages whose parent region is Elite use a different stamina icon sprite.
        StaminaIcon.spriteName = stage.ParentRegion.Type == RegionType.Elite
                                                    ? "Icon_Resource_07"
                                                    : "Icon_Resource_04";
    }

    public void OnButtonQuickPlayClick()
    {
        Hide(true);
    }

    public void OnButtonCancelClick()
    {
        Hide(false);
    }

    public class Argument
    {
        public int StageId;
        public int Stamina;
        public string Message;
        public string Description;
    }
}
