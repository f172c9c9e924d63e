/*
 * Show checks the id before opening, so OnShow can index the table directly. OnShow lists the base
 * characters that are sure materials or share the target's active skill, sure ones first and then
 * by id. It adds one grid slot per material, and each slot's button opens MaterialInfoDialog for
 * that material. An empty list shows NothingLabel instead, and OnHide destroys the slots.
 */
using System.Linq;
using Core.Utility;
using GameCommon.Data;

// The characters that can transcend a character: the same character (a sure success, marked with Icon), the
// transcend-only characters, and those with the same active skill. A slot's button shows where to get it.
public class TranscendMaterialInfoDialog : UiDialog
{
    public class Argument
    {
        public int CharacterId;
    }

    public UIScrollView ScrollView;
    public UIGrid Grid;
    public UnityEngine.GameObject SlotTemplate;
    public UILabel NothingLabel;

    public static UiDialogHandle Show(int characterId)
    {
        if (Character.Table.TryGet(characterId) == null)
        {
            UiMessageBox.ShowMessageBox(Nls.Str("해당 캐릭터를 찾을 수 없습니다."), Nls.Str("경고"), null);
            return null;
        }
        return G.UiManager.ShowModalRoot<TranscendMaterialInfoDialog>(new Argument { CharacterId = characterId }, UiManager.ShowModalOption.BlackCurtain);
    }

    public override void OnShow(object param)
    {
        var target = Character.Table[((Argument)param).CharacterId];
        var materials = Character.Table.Values
            .Where(c => c.IsBaseCharacter)
            .Where(c => IsSureMaterial(target, c) || (c.ActiveSkillId != 0 && c.ActiveSkillId == target.ActiveSkillId))
            .OrderByDescending(c => IsSureMaterial(target, c))
            .ThenBy(c => c.Id)
            .ToList();

        foreach (var material in materials)
        {
            var go = NGUITools.AddChild(Grid.gameObject, SlotTemplate);
            go.SetActive(true);
            var slot = go.GetComponent<TranscendMaterialInfoSlotTemplateAccessor>();
            var characterSlot = slot.CharacterSlotPrefabInstance.GetComponent<PrefabInstance>().GetInstance().GetComponent<CharacterSlot>();
            characterSlot.CharacterId = material.Id;
            // The icon uses the same test as the sort, so every marked slot comes before every
            // unmarked one.
            slot.Icon.SetActive(IsSureMaterial(target, material));
            slot.Label.text = material.Name;
            slot.Button_Label.text = Nls.Str("획득처");
            var materialId = material.Id;
            Utility.BindOnClick(slot.Button, sender => MaterialInfoDialog.Show(materialId));
        }

        NothingLabel.gameObject.SetActive(materials.Count == 0);
        // Reposition lays out the newly added slots, and ResetPosition scrolls back to the start
        // of the list.
        Grid.Reposition();
        ScrollView.ResetPosition();
    }

    private static bool IsSureMaterial(Character target, Character material)
    {
        // Any transcend-class character counts as sure for every target, as does any character
        // with the target's base character, including the target itself.
        return material.Class == CharacterClass.Transcend || material.BaseCharacter == target.BaseCharacter;
    }

    public override void OnHide()
    {
        Utility.DestroyChildAll(Grid.gameObject);
        // Reposition after destroying leaves the grid without stale layout for the next show.
        Grid.Reposition();
    }
}
