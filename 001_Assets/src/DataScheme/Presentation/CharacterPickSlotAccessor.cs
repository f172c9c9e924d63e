/*
 * Holds Inspector-assigned references for a pickable character slot: the character slot, a
 * new-label object, and the selected object with its check, glow and glow ring sprites.
 */
using UnityEngine;

public class CharacterPickSlotAccessor : MonoBehaviour
{
    public CharacterSlot CharacterSlot;
    public UnityEngine.GameObject NewLabel;
    public UnityEngine.GameObject Selected;
    public UISprite Selected_Check;
    public UISprite Selected_Glow;
    public UISprite Selected_GlowRing;
}
