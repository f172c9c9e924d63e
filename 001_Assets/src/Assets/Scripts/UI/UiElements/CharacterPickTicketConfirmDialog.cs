/*
 * A modal that shows the chosen character and hides with Result.Ok from the confirm button or
 * Result.Cancel from the close button. PickCharacter waits on this dialog and goes on only after
 * Ok.
 */
using Core.Utility;
using UnityEngine;

public class CharacterPickTicketConfirmDialog : UiDialog
{
    public enum Result
    {
        Ok,
        Cancel,
    }
    public class Argument
    {
        public int CharacterId;
    }

    public CharacterSlot CharacterSlot;

    public override void OnShow(object param)
    {
        var arg = (Argument) param;
        CharacterSlot.CharacterId = arg.CharacterId;
    }

    public void OnConfirmButtonClick()
    {
        Hide(Result.Ok);
    }

    public void OnCloseButtonClick()
    {
        Hide(Result.Cancel);
    }
}
