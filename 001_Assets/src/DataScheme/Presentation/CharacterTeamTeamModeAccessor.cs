/*
 * Holds Inspector-assigned references to a team change button, its label and an UnlockToolTip.
 */
using UnityEngine;

public class CharacterTeamTeamModeAccessor : MonoBehaviour
{
    public UIButton TeamChangeButton;
    public UILabel TeamChangeButton_Label;
    public UnlockToolTip UnlockToolTip;
}
