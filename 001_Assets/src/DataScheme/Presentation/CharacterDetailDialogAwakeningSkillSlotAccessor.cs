/*
 * Holds Inspector-assigned references to an awakening skill icon in the character detail dialog,
 * plus its tooltip object, background and label.
 */
using UnityEngine;

public class CharacterDetailDialogAwakeningSkillSlotAccessor : MonoBehaviour
{
    public UISprite Icon;
    public UnityEngine.GameObject ToolTip;
    public UISprite ToolTip_Background;
    public UILabel ToolTip_Label;
}
