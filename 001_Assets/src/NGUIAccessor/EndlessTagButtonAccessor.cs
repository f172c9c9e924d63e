using UnityEngine;

/// <summary>
/// Holds the sprites, labels and texture for one tag button; CharacterIcon is a UITexture while the
/// other images are sprites.
/// </summary>
public class EndlessTagButtonAccessor : MonoBehaviour
{
    public UISprite Active;
    public UISprite Background;
    public UITexture CharacterIcon;
    public UISprite CoolDownGauge;
    public UILabel CoolDownLabel;
    public UISprite Frame;
    public UISprite Recommendation;
    public UILabel TeamNumber;
    public UISprite Use;
}
