/*
 * Holds five references, among them SlotTemplate, which is typed as the stat template accessor so
 * its fields are reachable directly.
 */
using System;
using UnityEngine;

[Serializable]
public class TankRaiseResultDialogAccessor : MonoBehaviour
{
    public UILabel CaptionLabel;
    public UISprite Contents;
    public UILabel Label;
    public GameObject Slots;
    public TankRaiseResultDialogStatTemplateAccessor SlotTemplate;
}
