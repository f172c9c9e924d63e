/*
 * Holds Inspector-assigned references to a card book slot's character slot, max level label, new
 * marker and overlay widgets.
 */
using UnityEngine;

public class CardBookSlotAccessor : MonoBehaviour
{
    public CharacterSlot CharacterSlot;
    public UILabel MaxLevelLabel;
    public UISprite New;
    public UILabel OverlayLabel;
    public UISprite Overlay;
}
