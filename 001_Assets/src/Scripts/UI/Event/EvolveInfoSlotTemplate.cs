/*
 * Renders one stage of the evolution dialog. Assigning Character fills the standee and the
 * element/class label. When a next stage exists, it also shows the arrow and the material slots.
 * Clicking the standee hides any open character detail dialog and the evolution dialog, then opens
 * the detail dialog for that stage. Start points this slot's drag forwarder at the enclosing
 * scroll view.
 */
using UnityEngine;
using GameCommon.Data;
using TemplateTable;

public class EvolveInfoSlotTemplate : MonoBehaviour {
    public GameObject EvolveMaterialBox;
    public PrefabInstance CharacterStandee;
    public EvolveMaterialSlotTemplate[] EvolveMaterialSlots;
    public UILabel ElementAndClassLabel;
    public GameObject RightArrow;

    /// <summary>
    /// The property is write-only; setting it rebuilds the slot's contents.
    /// </summary>
    public Character Character
    {
        set
        {
            this.SetCharacter(value);
        }
    }

    public void Start()
    {
        UIDragForwarder forwarder = base.GetComponent<UIDragForwarder>();
        UIGridScrollView scrollView = this.GetComponentInParent<UIGridScrollView>();
        forwarder.Target = scrollView;
    }

    void SetCharacter(Character character)
    {
        var standee = this.CharacterStandee.GetInstance().GetComponent<CharacterStandeeTemplate>();
        standee.gameObject.SetActive(true);
        standee.Accessor.NameLabel.width = 300; // 이름이 길어도 무조건 한줄이 되도록 special 처리
        standee.SetCharacterSimple(character.Id, 10);
        // The character id is bound to the standee and read back in ShowDetailDialog through
        // GetBoundParameter.
        Utility.BindOnClick(standee, this.ShowDetailDialog, character.Id);

        this.ElementAndClassLabel.text = character.Element.ToColoredLocaleString() + " " + character.GetClassString();
        
        if(character.EvolutionTarget != null)
        {
            this.EvolveMaterialBox.SetActive(true);
            // Materials fill slots by index, so there must be at least as many slots as materials.
            // Slots past the material count keep whatever they showed before.
            this.SetEvolutionMaterials(character.EvolutionMaterialIds);
            this.RightArrow.SetActive(true);
        }
        else
        {
            this.EvolveMaterialBox.SetActive(false);
            this.RightArrow.SetActive(false);
        }
    }

    void SetEvolutionMaterials(CharacterAndCount[] materials)
    {
        for (int i = 0; i < materials.Length; ++i)
        {
            this.EvolveMaterialSlots[i].SetEvolveMaterial(materials[i].Id, materials[i].Count);
        }
    }

    public void ShowDetailDialog(GameObject sender)
    {
        int characterId = Utility.GetBoundParameter<int>(sender);
        // Any open detail dialog is hidden first, so only one is shown at a time.
        var previousDialogHandle = G.UiManager.GetModalHandle<CharacterDetailDialog>();
        if (previousDialogHandle != null)
            previousDialogHandle.Dialog.Hide(null);

        // The evolution dialog is also hidden before the detail dialog opens on its own.
        var dest = G.UiManager.GetModalHandle<EvolveInfoDialog>();
        if (dest != null)
        {
            dest.Dialog.Hide(null);
        }

        previousDialogHandle = G.UiManager.ShowModalRoot<CharacterDetailDialog>(null, UiManager.ShowModalOption.BlackCurtain);
        var dialog = (CharacterDetailDialog)previousDialogHandle.Dialog;
        dialog.SetCardBook(characterId, 1, 0, 0); // originalId인데 입력없이 쓰임
    }
}
