/*
 * Holds serialized references to the dialog's widgets: a Current and a Change group, each with a
 * character slot and a name label.
 */
using UnityEngine;

public class AuthConfirmDialogAccessor : MonoBehaviour
{
    public GameObject Change;
    public CharacterSlot Change_CharacterSlot;
    public UILabel Change_NameLabel;
    public GameObject Current;
    public CharacterSlot Current_CharacterSlot;
    public UILabel Current_NameLabel;
    public UILabel DescLabel;
    public UILabel WarningLabel;
    public UILabel YesButton_Label;
}
