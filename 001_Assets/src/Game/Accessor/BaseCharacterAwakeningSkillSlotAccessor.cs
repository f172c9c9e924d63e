/*
 * Holds serialized references to an awakening skill slot's sprites and labels.
 */
using UnityEngine;

public class BaseCharacterAwakeningSkillSlotAccessor : MonoBehaviour
{
    public UILabel Description;
    public UISprite Glow;
    public UISprite Icon;
    public UILabel ValueLabel;
}
