/*
 * Holds serialized references to the boss cut scene's widgets, including a UISpine model and an
 * icon template sprite.
 */
using UnityEngine;

public class BossCutSceneAccessor : MonoBehaviour
{
    public UISprite Bg;
    public UISprite EffectBg;
    public GameObject IconRoot;
    public UISprite IconTemplate;
    public UISpine Model;
    public UILabel Name1Label;
    public UILabel Name2Label;
    public GameObject NameBg;
    public GameObject TextRoot;
    public GameObject Warning;
}
