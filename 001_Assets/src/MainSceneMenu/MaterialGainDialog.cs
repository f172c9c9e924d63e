/*
 * Asks whether to jump to the stage where a character can be obtained. OnShow builds the message
 * with the character name in red and [region-stage] in blue using NGUI colour tags, and sets the
 * icon. OK closes the dialog with true and cancel closes it with null.
 */
using System;
using Core.Utility;
using GameCommon.Data;
using TemplateTable;

public class MaterialGainDialog : UiDialog
{
    public class Argument
    {
        public int CharacterId;
        public int StageId;
    }

    public CharacterSlot CharacterIcon;
    public UILabel MessageLabel;

    public override void OnShow(object param)
    {
        var arg = (Argument)param;

        var stage = Stage.Table.TryGet(arg.StageId);
        var characterName = Character.Table[arg.CharacterId].Name;

        var region = stage.ParentRegion.Name;
        var stageName = stage.Name;

        MessageLabel.text =
            Nls.Format("{0}을 얻기 위해\n{1} 스테이지로\n바로 이동하시겠습니까?",
            String.Format("[ff0000]{0}[-]", characterName), String.Format("[0000ff][{0}-{1}][-]", region, stageName));

        CharacterIcon.CharacterId = arg.CharacterId;
    }

    public void OnButtonOkClick()
    {
        Hide(true);
    }

    public void OnButtonCancelClick()
    {
        Hide(null);
    }

}
