/*
 * Exposes six references, with CharacterSlotPrefabInstance typed as a plain GameObject, so any
 * component on it must be fetched separately.
 */
using System;
using UnityEngine;

[Serializable]
public class TranscendMaterialInfoSlotTemplateAccessor : MonoBehaviour
{
    public UIButton Button;
    public UISprite Button_Background;
    public UILabel Button_Label;
    public GameObject Icon;
    public GameObject CharacterSlotPrefabInstance;
    public UILabel Label;
}
