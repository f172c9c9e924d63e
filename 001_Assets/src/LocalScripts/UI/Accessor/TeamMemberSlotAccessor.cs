/*
 * Holds seven references; ActiveSkillIcon here is a UISprite, not the ActiveSkillIcon component
 * type used in TeamCoplaySlotAccessor.
 */
using System;
using UnityEngine;

[Serializable]
public class TeamMemberSlotAccessor : MonoBehaviour
{
    public UISprite ActiveSkillIcon;
    public CharacterSlot CharacterSlot;
    public UILabel EmptyLabel;
    public UISprite LeaderEffect;
    public UILabel LeaderEffect_Label;
    public SlotCursor SlotCursor;
    public GameObject TeamSelectHighlight;
}
