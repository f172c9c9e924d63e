/*
 * Holds Inspector-assigned references for an endless distance notice: next and overtaking image
 * objects, average, distance and name labels, a message label and a profile texture.
 */
using UnityEngine;

public class EndlessDistanceNoticeAccessor : MonoBehaviour
{
    public UnityEngine.GameObject ImageNext;
    public UnityEngine.GameObject ImageOvertaking;
    public UnityEngine.GameObject Labels;
    public UILabel Labels_AverageLabel;
    public UILabel Labels_DistanceLabel;
    public UILabel Labels_NameLabel;
    public UILabel MessageLabel;
    public UnityEngine.GameObject Profile;
    public UITexture Profile_ProfileTexture;
}
