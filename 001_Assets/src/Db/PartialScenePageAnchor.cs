/*
 * Holds a list of sub-page names set in the Unity editor and has no behaviour of its own.
 */
using UnityEngine;

public class PartialScenePageAnchor : MonoBehaviour {
    public string[] SubPages;
}
