using UnityEngine;

/// <summary>
/// Holds references for one hall-of-fame row; the tank and profile images are UITextures, each
/// paired with a backing sprite.
/// </summary>
public class EventHallOfFameSlotTemplateAccessor : MonoBehaviour
{
    public GameObject Offset;
    public GameObject CharacterPlace;
    public UITexture Tank;
    public UISprite TankBack;
    public UILabel Name;
    public UISprite Profile;
    public UITexture Profile_Texture;
    public UILabel Ranking;
    public UILabel Score;
    public UILabel TeamATK;
}
