/*
 * Holds two background sprites and a ProductSlot reference, and defines no methods.
 */
using System;
using UnityEngine;

[Serializable]
public class StageRewardSlotAccessor : MonoBehaviour
{
    public UISprite ClearRewardBackground;
    public UISprite EmptySlotBackground;
    public ProductSlot ProductSlot;
}
