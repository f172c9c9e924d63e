/*
 * Holds a message slot's label and a CharacterSlotPrefab GameObject, both assigned in the
 * Inspector.
 */
using UnityEngine;

public class CharacterMessageDialogSlotAccessor : MonoBehaviour
{
    public UnityEngine.GameObject CharacterSlotPrefab;
    public UILabel SlotMessage;
}
