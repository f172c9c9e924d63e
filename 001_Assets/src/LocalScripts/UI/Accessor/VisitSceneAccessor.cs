/*
 * Exposes fourteen serialized references for one scene, including three UITexture backgrounds and
 * page control components, and defines no methods.
 */
using System;
using UnityEngine;

[Serializable]
public class VisitSceneAccessor : MonoBehaviour
{
    public UIButton GroupFriendRequestButton;
    public GameObject ProfileCard;
    /// <summary>
    /// Team and Teams are separate GameObject fields; no code here links them, so each must be
    /// assigned on its own.
    /// </summary>
    public GameObject Team;
    public GameObject Background;
    public UITexture Background_Fixed;
    public UITexture Background_Tank;
    public UITexture Background_Village;
    public CharacterStandeeTemplate CharacterStandeeTemplate;
    public PageControl PageControl;
    public PageIndicatorControl PageIndicatorControl;
    public UISprite TeamLeftArrow;
    public UISprite TeamRightArrow;
    public GameObject Teams;
    public GameObject TeamTemplate;
}
