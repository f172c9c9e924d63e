/*
 * Groups nine serialized references, GameObjects and labels, as plain public fields; the class has
 * no methods, so any text or visibility change happens outside it.
 */
using System;
using UnityEngine;

[Serializable]
public class TankConfirmDialogAccessor : MonoBehaviour
{
    public GameObject Contents;
    public GameObject Cost;
    public UILabel Cost_AfterBuyLabel;
    public UILabel Cost_BeforeBuyLabel;
    public UILabel Cost_CaptionLabel;
    public UILabel Cost_Message;
    public GameObject Top;
    public UILabel CaptionLabel;
    public UILabel MessageLabel;
}
