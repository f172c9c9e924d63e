/*
 * Exposes nine references for one stat row, including a ChangeSignArrow, with no methods; each
 * field stays null until it is assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class TankRaiseResultDialogStatTemplateAccessor : MonoBehaviour
{
    public GameObject After;
    public UISprite After_Background;
    public UILabel After_Label;
    public GameObject Before;
    public UISprite Before_Background;
    public UILabel Before_Label;
    public ChangeSignArrow ChangeSignArrow;
    public UISprite Line;
    public UILabel Name;
}
