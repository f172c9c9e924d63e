/*
 * Holds Inspector-assigned references for an awaken result dialog. These include widgets for the
 * acquired awakening, a slot container with a slot template, the character's portrait, name, stars
 * and level-up image, and a close button. The class has no methods, so other code reads and drives
 * every field. Any field left unassigned in the Inspector stays null. Unity stores each assignment
 * by field name, so renaming a field loses its reference in saved scenes and prefabs.
 */
using UnityEngine;

public class CharacterAwakenResultDialogAccessor : MonoBehaviour
{
    public UnityEngine.GameObject Awakening;
    public UnityEngine.GameObject AcquiredAwakening;
    public UILabel AcquiredAwakening_DescriptionLabel;
    public UISprite AcquiredAwakening_Effect;
    public UISprite AcquiredAwakening_Glow;
    public UILabel AcquiredAwakening_GradeLabel;
    public UISprite AcquiredAwakening_Icon;
    public UILabel AcquiredAwakening_NameLabel;
    public UnityEngine.GameObject Slots;
    /// <summary>
    /// Typed as the CharacterAwakeningSkillSlotAccessor defined below, so the template's own widget
    /// references come with it.
    /// </summary>
    public CharacterAwakeningSkillSlotAccessor SlotTemplate;
    public UnityEngine.GameObject Character;
    public UISprite Character_LevelUpImage;
    public UILabel Character_NameLabel;
    public UISpine Character_Portrait;
    public UISprite Character_Shadow;
    public UISprite Character_StarImageTemplate;
    public UnityEngine.GameObject Character_StarsRoot;
    public UIButton CloseButton;
}
