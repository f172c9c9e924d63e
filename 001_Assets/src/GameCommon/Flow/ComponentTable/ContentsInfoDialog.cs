/*
 * Fills the caption, title, description and tip labels from a non-null Argument, then loads a
 * fixed character portrait that plays its Idle animation once loaded.
 */
using UnityEngine;

public class ContentsInfoDialog : UiDialog
{
    public ContentsInfoDialogAccessor Accessor;

    public class Argument
    {
        public string Caption;
        public string DescTitle;
        public string Desc;
        public string Tip;
    }

    public override void OnShow(object param)
    {
        var arg = (Argument)param;

        Accessor.CaptionLabel.text = arg.Caption;
        Accessor.Contents_TitleLabel.text = arg.DescTitle;
        Accessor.Contents_DescLabel.text = arg.Desc;
        Accessor.Tip_DescLabel.text = arg.Tip;

        Accessor.CharacterPortrait.SetCharacterAsync(10003431,
            character => character.PlayAnimation("Idle"));
    }
}
