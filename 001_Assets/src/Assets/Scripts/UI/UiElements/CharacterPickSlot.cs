/*
 * Wraps a CharacterSlot inside the pick grid. Setting CharacterId looks the id up in
 * Character.Table. A known id shows the character, routes clicks to OnSlotSelected and binds
 * long-press to the detail dialog. An unknown id, including the -1 that CharacterPickPage uses for
 * padding, empties the slot and removes its click and long-press handlers. Selected only toggles
 * the highlight; the owner keeps track of which slot is chosen.
 */
using System.Linq;
using GameCommon.Data;
using UnityEngine;

public class CharacterPickSlot : MonoBehaviour
{
    public System.Action<CharacterPickSlot> OnSlotSelected;
    public CharacterPickSlotAccessor Accessor;

    public bool Selected
    {
        set
        {
            Accessor.Selected.gameObject.SetActive(value);
        }
    }
    
    public int CharacterId
    {
        get { return Accessor.CharacterSlot.CharacterId; }
        set
        {
            var c = Character.Table.TryGet(value);
            if (c != null)
            {
                Accessor.CharacterSlot.CharacterId = value;
                Accessor.CharacterSlot.Clicked = OnCharacterSlotClicked;
                Accessor.CharacterSlot.BindLongPressToDetailDialog(true);
                // The New label shows only when no owned item carries this character id.
                Accessor.NewLabel.SetActive(G.Uc.Items.Values.All(p => p.CharacterId != value));
            }
            else
            {
                Accessor.CharacterSlot.CharacterId = -1;
                Accessor.CharacterSlot.Clicked = null;
                Accessor.CharacterSlot.LongPressed = null;
            }
        }
    }

    public void OnCharacterSlotClicked(CharacterSlot slot)
    {
        if (!ReferenceEquals(OnSlotSelected, null))
            OnSlotSelected(this);
    }
}
