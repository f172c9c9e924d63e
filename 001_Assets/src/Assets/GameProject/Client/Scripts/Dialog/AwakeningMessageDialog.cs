/*
 * Shows a confirmation for one awakening: the caption, message, warning and gold cost come from
 * the argument. The icon, name, effect text and grade are looked up in Awakening.Table by
 * AwakeningId. OK and Cancel close it with UiMessageBox.QuestionResult values.
 */
using GameCommon.Data;

public class AwakeningMessageDialog : UiDialog
{
    public class Argument
    {
        public string Caption;
        public string Message;
        public string WarningMessage;
        public int AwakeningId;
        public int GoldCost;
    }

    public UILabel CaptionLabel;

    public UILabel WarningMessageLabel;

    public UILabel MessageLabel;

    public UILabel CostLabel;

    public UISprite AwakeningSkillIcon;

    public UILabel AwakeningSkillNameLabel;

    public UILabel AwakeningSkillDescription;

    public UILabel AwakeningSkillGradeLabel;

    public override void OnShow(object param)
    {
        var arg = (Argument) param;
        var awakening = Awakening.Table.TryGet(arg.AwakeningId);
        // An unknown id returns before any label is set, so the labels keep whatever text they
        // already had.
        if (awakening == null)
            return;

        CaptionLabel.text = arg.Caption;
        MessageLabel.text = arg.Message;
        WarningMessageLabel.text = arg.WarningMessage;
        CostLabel.text = arg.GoldCost.ToString();

        // The sprite name is built from the id, e.g. id 12 gives "AwakeningSkill_Icon_12", so the
        // atlas must hold a sprite with that name.
        AwakeningSkillIcon.spriteName = string.Format("AwakeningSkill_Icon_{0}", awakening.Id);
        AwakeningSkillNameLabel.text = awakening.Name;
        AwakeningSkillDescription.text = awakening.GetEffectString(true);
        AwakeningSkillGradeLabel.text = awakening.Grade.ToColoredLocaleString();
    }

    public void OnButtonOkClick()
    {
        Hide(UiMessageBox.QuestionResult.Ok);
    }

    public void OnButtonCancelClick()
    {
        Hide(UiMessageBox.QuestionResult.Cancel);
    }
}
