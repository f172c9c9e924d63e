/*
 * Holds serialized references to the widgets, dialogs and feature-item template of a tank page, so
 * other code can reach them directly instead of searching the object hierarchy. It has no
 * behaviour of its own, and each field stays null until it is assigned, for example in the Unity
 * inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class TankPageAccessor : MonoBehaviour
{
    public UILabel DescriptionLabel;
    /// <summary>
    /// Dialogs is only a plain GameObject, while the two dialog fields below are typed components
    /// that can be called directly.
    /// </summary>
    public GameObject Dialogs;
    public TankConfirmDialog TankConfirmDialog;
    public TankRaiseResultDialog TankRaiseResultDialog;
    public GameObject InfoPanel;
    public UIButton InfoPanel_Button;
    public UISprite InfoPanel_Button_Background;
    public UILabel InfoPanel_Button_ButtonLabel;
    public UISprite InfoPanel_Button_Lock;
    public UISprite InfoPanel_Button_PriceIcon;
    public UILabel InfoPanel_Button_PriceLabel;
    public GameObject InfoPanel_Description;
    public UILabel InfoPanel_Description_MainLabel;
    public UILabel InfoPanel_Description_SubLabel;
    public GameObject InfoPanel_Feature;
    public GameObject InfoPanel_Feature_CurrentLevel;
    public UILabel InfoPanel_Feature_CurrentLevel_Label;
    public GameObject InfoPanel_Feature_NextLevel;
    public UILabel InfoPanel_Feature_NextLevel_Label;
    public GameObject InfoPanel_Feature_TankFeatureItems;
    public TankFeatureItemTemplateAccessor InfoPanel_Feature_TankFeatureItemTemplate;
    public GameObject InfoPanel_Name;
    public UILabel InfoPanel_Name_Label;
    public UISprite LockIcon;
    public GameObject Tag;
    public UILabel Tag_Description;
    public UILabel Tag_LevelLabel;
    public UILabel Tag_UseLabel;
    public UITexture TankImage;
}
