/*
 * Holds four serialized UI references, two sprites, a label and a UISpine, with no logic.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillUseAccessor : MonoBehaviour
{
    public UISprite Bg;
    public UISpine Character;
    public UILabel Comment;
    public UISprite Comment_Bg;
}
