/*
 * Holds Inspector-assigned references to an awakening skill slot's description, grade frame, grade
 * label, icon and value label; it is the type of CharacterAwakenResultDialogAccessor.SlotTemplate.
 */
using UnityEngine;

public class CharacterAwakeningSkillSlotAccessor : MonoBehaviour
{
    public UILabel Description;
    public UISprite GradeFrame;
    public UILabel GradeLabel;
    public UISprite Icon;
    public UILabel ValueLabel;
}
