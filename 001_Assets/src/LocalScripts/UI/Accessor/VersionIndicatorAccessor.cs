/*
 * Holds a single UILabel reference and no behavior; the field stays null until it is assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class VersionIndicatorAccessor : MonoBehaviour
{
    public UILabel VersionLabel;
}
