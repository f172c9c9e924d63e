/*
 * Holds serialized references to a boss balloon's background and label.
 */
using UnityEngine;

public class BossBalloonAccessor : MonoBehaviour
{
    public UISprite Bg;
    public UILabel Label;
}
