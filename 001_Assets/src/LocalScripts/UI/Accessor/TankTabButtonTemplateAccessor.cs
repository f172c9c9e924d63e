/*
 * Holds four references, two sprites, a label and a GameObject, and defines no behavior.
 */
using System;
using UnityEngine;

[Serializable]
public class TankTabButtonTemplateAccessor : MonoBehaviour
{
    public UISprite Background;
    public UISprite LockIcon;
    public UILabel NameLabel;
    public GameObject Notice;
}
