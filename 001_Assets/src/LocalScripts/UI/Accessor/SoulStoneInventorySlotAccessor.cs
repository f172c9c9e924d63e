/*
 * Exposes eleven serialized references, a SoulStoneSlot plus labels, sprites and GameObjects, with
 * no behavior of its own.
 */
using System;
using UnityEngine;

[Serializable]
public class SoulStoneInventorySlotAccessor : MonoBehaviour
{
    public UILabel BottomNumber;
    public UISprite Glow;
    public UISprite Overlay;
    public UISprite OverlayBottom;
    /// <summary>
    /// Unity serializes this public field, so a reference left unassigned in the Inspector stays
    /// null.
    /// </summary>
    public SoulStoneSlot SoulStoneSlot;
    public GameObject State;
    public GameObject State_Label;
    public UILabel State_Label_Back;
    public UILabel State_Label_Front;
    public UISprite State_Label_Glow;
    public UISprite Toggle;
}
