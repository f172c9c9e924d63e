/*
 * Shows one evolution material as a character slot with its required count. Clicking it opens the
 * character detail dialog for that material. Unlike the stage slot, it opens the new detail dialog
 * before hiding the evolution info dialog.
 */
using UnityEngine;
using GameCommon.Data;
using TemplateTable;

public class EvolveMaterialSlotTemplate : MonoBehaviour
{
    public PrefabInstance CharacterSlot;
    public UILabel CountLabel;

    public void SetEvolveMaterial(int characterId, int totalCount)
    {
        var slot = this.CharacterSlot.GetInstance().GetComponent<CharacterSlot>();
        slot.CharacterId = characterId;

        // The material's id is stored on the slot and retrieved from the sender in
        // ShowDetailDialog.
        Utility.BindOnClick(slot, this.ShowDetailDialog, characterId);

        this.CountLabel.text = totalCount.ToString();
    }

    public void ShowDetailDialog(GameObject sender)
    {
        int characterId = Utility.GetBoundParameter<int>(sender);
        var previousDialogHandle = G.UiManager.GetModalHandle<CharacterDetailDialog>();
        if (previousDialogHandle != null)
            previousDialogHandle.Dialog.Hide(null);

        previousDialogHandle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        var dialog = (CharacterDetailDialog)previousDialogHandle.Dialog;
        dialog.SetCardBook(characterId, 1, 0, 0);

        // The evolution dialog is hidden only after the detail dialog has been shown.
        var dest = G.UiManager.GetModalHandle<EvolveInfoDialog>();
        if (dest != null)
        {
            dest.Dialog.Hide(null);
        }
    }
}
