/*
 * Exposes eight UILabel references and no methods, so every value shown through them is set by
 * other code.
 */
using System;
using UnityEngine;

[Serializable]
public class VipAdvantageSlotAccessor : MonoBehaviour
{
    public UILabel VipLevel;
    public UILabel TotalPoint;
    public UILabel RubyBonus;
    public UILabel QuickPlayTicket;
    public UILabel QuickPlayChargeCount;
    public UILabel GroupGiftSlotCount;
    public UILabel GroupFriendCount;
    public UILabel Advantage;
}
