/*
 * Shows a character's full evolution chain in a grid scroll view, one slot per stage. The chain
 * starts at the base character and follows EvolutionTarget until it is null. After the slots are
 * built, the scroll limits are set from the stage count and the view jumps to the requested
 * character's stage. OnHide clears the slots and resets the parent offset changed during OnShow.
 */
using System.Linq;
using GameCommon.Data;
using UnityEngine;
using TemplateTable;

public class EvolveInfoDialog : UiDialog
{
    public UIGridScrollView GridScrollView;
    public GameObject EvolveInfoSlotTemplate;
    public UISprite ElementBackground1;
    public UISprite ElementBackground2;

    public override void OnShow(object param)
    {
        Argument arg = (Argument)param;
        // A null argument closes the dialog at once.
        if (arg == null)
        {
            Hide(null);
            return;
        }

        UISprite background = this.ElementBackground1;
        
        var character = Character.Table[arg.CharacterId];
        // The sprite name is "ElementBackground" followed by the element's integer value. Both
        // background sprites use it.
        string sn = string.Format("ElementBackground{0}", (int)character.Element);

        this.ElementBackground2.spriteName = sn;
        background.spriteName = sn;
        
        GridScrollView.Clear();

        int order = 0;
        
        // 진화 리스트를 구함.
        Character baseCharacter = Character.Table[arg.CharacterId].BaseCharacter;
        for (Character evolveCharacter = baseCharacter; evolveCharacter != null; evolveCharacter = evolveCharacter.EvolutionTarget)
        {
            GameObject obj = NGUITools.AddChild(GridScrollView.gameObject, EvolveInfoSlotTemplate);
            obj.SetActive(true);
            obj.GetComponent<EvolveInfoSlotTemplate>().Character = evolveCharacter;

            // Drags on the slot and on every child with a forwarder are passed to the scroll view,
            // so dragging a slot scrolls the list.
            obj.GetComponent<UIDragForwarder>().Target = GridScrollView;
            foreach (var drag in obj.GetComponentsInChildren<UIDragForwarder>())
            {
                drag.Target = GridScrollView;
            }

            ++order;
        }

        // Zero stages means the base character was null. This is logged and the dialog closes.
        if (order == 0)
        {
            Debug.LogError("No evolution information found in cid: " + arg.CharacterId);
            Hide(null);
            return;
        }

        if (order == 2)
        {
            // With exactly two stages, the parent moves left by half an item width. OnHide sets X
            // back to 0.
            Utility.SetLocalPositionX(GridScrollView.transform.parent, GridScrollView.ItemSize.x / -2);
        }

        // For example, 1 or 2 stages give Min 0 and Max 0, 3 stages give 1 and 1, and 4 stages
        // give 1 and 2.
        this.GridScrollView.MinIndex = Mathf.Clamp(order - 2, 0, 1);
        this.GridScrollView.MaxIndex = Mathf.Max(order - 2, 0);
        this.GridScrollView.Reposition();
        // The scroll index is the id offset from the base character, e.g. base 100 and requested
        // 102 give index 2. This relies on chain ids rising by one per stage.
        this.GridScrollView.SetIndex(arg.CharacterId - baseCharacter.Id);
    }

    public override void OnHide()
    {
        GridScrollView.Clear();
        Utility.SetLocalPositionX(GridScrollView.transform.parent, 0);
    }

    public class Argument
    {
        public int CharacterId;
    }
}
