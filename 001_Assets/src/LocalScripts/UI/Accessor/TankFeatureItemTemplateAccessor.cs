/*
 * Exposes seven serialized label and sprite references with no logic; Unity saves public
 * MonoBehaviour fields like these and shows them in the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class TankFeatureItemTemplateAccessor : MonoBehaviour
{
    public UILabel CurrentStatLabel;
    public UISprite CurrentStatLine;
    public UISprite Icon;
    public UILabel IconLabel;
    public UISprite IconLine;
    public UILabel NextStatLabel;
    public UISprite NextStatLine;
}
